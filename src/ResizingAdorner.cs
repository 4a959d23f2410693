using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;

namespace TelriTra.WorshipManager{
    /// <summary>
    /// Resizes the adorned element by editing its Margin inside its container, not its Width or
    /// Height. Each of the eight thumbs moves only the margins of its own edges.
    /// </summary>
    public class ResizingAdorner:Adorner{

        public double Scale;
        public event EventHandler OnMarginChanged;
        
        VisualCollection visualChildren;

        Thumb topLeft, topRight, bottomLeft, bottomRight, top, right, bottom, left;

        FrameworkElement parentElement;

        public ResizingAdorner(UIElement adornedElement): base (adornedElement) {
            visualChildren = new VisualCollection(this);

            BuildAdorner(ref topLeft, Cursors.SizeNWSE, "CornerThumb");
            BuildAdorner(ref topRight, Cursors.SizeNESW, "CornerThumb");
            BuildAdorner(ref bottomLeft, Cursors.SizeNESW, "CornerThumb");
            BuildAdorner(ref bottomRight, Cursors.SizeNWSE, "CornerThumb");
            BuildAdorner(ref top, Cursors.SizeNS, "SideThumb");
            BuildAdorner(ref right, Cursors.SizeWE, "SideThumb");
            BuildAdorner(ref bottom, Cursors.SizeNS, "SideThumb");
            BuildAdorner(ref left, Cursors.SizeWE, "SideThumb");

            bottomLeft.DragDelta += new DragDeltaEventHandler(HandleBottomLeft);
            bottomRight.DragDelta += new DragDeltaEventHandler(HandleBottomRight);
            topLeft.DragDelta += new DragDeltaEventHandler(HandleTopLeft);
            topRight.DragDelta += new DragDeltaEventHandler(HandleTopRight);
            left.DragDelta += new DragDeltaEventHandler(HandleLeft);
            right.DragDelta += new DragDeltaEventHandler(HandleRight);
            top.DragDelta += new DragDeltaEventHandler(HandleTop);
            bottom.DragDelta += new DragDeltaEventHandler(HandleBottom);

            // The adorned element must be a FrameworkElement whose parent is also a
            // FrameworkElement. Otherwise the right and bottom handlers have no container size to
            // clamp against.
            FrameworkElement adornedHTMLViewer = adornedElement as FrameworkElement;
            FrameworkElement adornedHTMLViewerParent = adornedHTMLViewer.Parent as FrameworkElement;
            parentElement = adornedHTMLViewerParent as FrameworkElement;

            // Listens on the adorned element itself, so the handles hide and show with it.
            adornedHTMLViewer.IsVisibleChanged += new DependencyPropertyChangedEventHandler(parentElement_IsVisibleChanged);

        }

        void parentElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isVisible = (bool)e.NewValue;
            Visibility visibility = Visibility.Collapsed;
            if (isVisible) {
                visibility = Visibility.Visible;
            }

            bottomLeft.Visibility = visibility;
            bottomRight.Visibility = visibility;
            topLeft.Visibility = visibility;
            topRight.Visibility = visibility;
            left.Visibility = visibility;
            right.Visibility = visibility;
            top.Visibility = visibility;
            bottom.Visibility = visibility;
        }

        private void HandleTop(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            // Ignores drags when the adorned element is not a FrameworkElement or the sender is
            // not a Thumb.
            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    adornedHTMLViewerParent.Margin.Left,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Top + args.VerticalChange, adornedHTMLViewerParent.ActualHeight + adornedHTMLViewerParent.Margin.Top - 10.0f), 0),
                    adornedHTMLViewerParent.Margin.Right,
                    adornedHTMLViewerParent.Margin.Bottom);
            // Listeners receive the new margin as the sender, boxed as a Thickness, and must unbox
            // it. The event fires on every drag step, even when clamping left the margin
            // unchanged.
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    adornedHTMLViewerParent.Margin.Left,
                    adornedHTMLViewerParent.Margin.Top,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedHTMLViewerParent.Margin.Left + 10.0f))), 0),
                    adornedHTMLViewerParent.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleBottom(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    adornedHTMLViewerParent.Margin.Left,
                    adornedHTMLViewerParent.Margin.Top,
                    adornedHTMLViewerParent.Margin.Right,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedHTMLViewerParent.Margin.Top + 10.0f))), 0));
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Left + args.HorizontalChange, adornedHTMLViewerParent.ActualWidth + adornedHTMLViewerParent.Margin.Left - 10.0f), 0),
                    adornedHTMLViewerParent.Margin.Top,
                    adornedHTMLViewerParent.Margin.Right,
                    adornedHTMLViewerParent.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleBottomRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    adornedHTMLViewerParent.Margin.Left,
                    adornedHTMLViewerParent.Margin.Top,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedHTMLViewerParent.Margin.Left + 10.0f))), 0),
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedHTMLViewerParent.Margin.Top + 10.0f))), 0));
           if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);

        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Left + args.HorizontalChange, adornedHTMLViewerParent.ActualWidth + adornedHTMLViewerParent.Margin.Left - 10.0f), 0),
                    adornedHTMLViewerParent.Margin.Top,
                    adornedHTMLViewerParent.Margin.Right,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedHTMLViewerParent.Margin.Top + 10.0f))), 0));
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            if (adornedHTMLViewerParent == null || hitThumb == null) return;
            // This handler looks up the adorned element's current parent for the right-edge cap
            // instead of using the field captured in the constructor.
            FrameworkElement parentElement = adornedHTMLViewerParent.Parent as FrameworkElement;
                adornedHTMLViewerParent.Margin = new Thickness(
                    adornedHTMLViewerParent.Margin.Left,
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Top + args.VerticalChange, adornedHTMLViewerParent.ActualHeight + adornedHTMLViewerParent.Margin.Top - 10.0f), 0),
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedHTMLViewerParent.Margin.Left + 10.0f))), 0),
                     adornedHTMLViewerParent.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedHTMLViewerParent = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedHTMLViewerParent == null || hitThumb == null) return;
                adornedHTMLViewerParent.Margin = new Thickness(
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Left + args.HorizontalChange, adornedHTMLViewerParent.ActualWidth + adornedHTMLViewerParent.Margin.Left - 10.0f), 0),
                    Math.Max(Math.Min(adornedHTMLViewerParent.Margin.Top + args.VerticalChange, adornedHTMLViewerParent.ActualHeight + adornedHTMLViewerParent.Margin.Top - 10.0f), 0),
                    adornedHTMLViewerParent.Margin.Right,
                     adornedHTMLViewerParent.Margin.Bottom);
                 if( OnMarginChanged!=null)
                OnMarginChanged(adornedHTMLViewerParent.Margin,EventArgs.Empty);
        }
        protected override Size ArrangeOverride(Size finalSize) {
            // Despite their names, these hold the adorner's full desired size. Each rect is
            // shifted back by half of it, so every thumb is centred on its corner or edge
            // midpoint. With a width of 200 and a rect width w, the top-right thumb starts at x =
            // 200 - w/2.
            double halfWidth = DesiredSize.Width, halfHeight = DesiredSize.Height;

            topLeft.Arrange(new Rect(-halfWidth / 2, -halfHeight / 2, halfWidth, halfHeight));
            topRight.Arrange(new Rect(finalSize.Width - halfWidth / 2, -halfHeight / 2, halfWidth, halfHeight));
            bottomLeft.Arrange(new Rect(-halfWidth / 2, finalSize.Height - halfHeight / 2, halfWidth, halfHeight));
            bottomRight.Arrange(new Rect(finalSize.Width - halfWidth / 2, finalSize.Height - halfHeight / 2, halfWidth, halfHeight));
            top.Arrange(new Rect((finalSize.Width / 2) - halfWidth / 2, -halfHeight / 2, halfWidth, halfHeight));
            bottom.Arrange(new Rect(finalSize.Width / 2 - halfWidth / 2, finalSize.Height - halfHeight / 2, halfWidth, halfHeight));
            left.Arrange(new Rect(-halfWidth / 2, finalSize.Height / 2 - halfHeight / 2, halfWidth, halfHeight));
            right.Arrange(new Rect(finalSize.Width - halfWidth / 2, finalSize.Height / 2 - halfHeight / 2, halfWidth, halfHeight));

            return finalSize;
        }

        private void BuildAdorner(ref Thumb cornerThumb, Cursor customizedCursor, string Style) {
            // Each thumb field is created once; a second call for the same field does nothing.
            if (cornerThumb != null) return;

            cornerThumb = new Thumb();
            cornerThumb.Cursor = customizedCursor;
            cornerThumb.Height = cornerThumb.Width = 10;
            // The named style is applied only once the main window exists. FindResource throws if
            // the key cannot be found.
            if(App.mainWindow!= null){
                cornerThumb.Style = (Style)FindResource(Style);
            }
            // Thumbs must be in this collection so that VisualChildrenCount and GetVisualChild
            // expose them for rendering and hit testing.
            visualChildren.Add(cornerThumb);
        }
        protected override int VisualChildrenCount {
            get { return visualChildren.Count; } 
        }

        protected override Visual GetVisualChild(int index) {
            return visualChildren[index];
        }
    }
}
