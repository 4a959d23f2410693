/*
 * Lets the user resize a WPF element by dragging eight small thumbs placed around it, changing the
 * element's Margin rather than its Width or Height. The constructor builds the thumbs, adds them
 * to the adorner's own visual collection and wires each thumb's DragDelta to a handler for its
 * corner or side. ArrangeOverride then centres the thumbs on the element's corners and edge
 * midpoints. Each handler clamps the margin sides it moves so they stay at or above zero and leave
 * at least 10 units of element, then raises OnMarginChanged. Thumb visibility follows the adorned
 * element's IsVisible.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Input;

namespace TelriTra.WorshipManager{
    public class ResizingAdorner:Adorner{

        public double Scale;
        /// <summary>
        /// Raised after every drag step, even when clamping left the margin unchanged; the sender
        /// argument is the new Margin as a boxed Thickness, not this adorner.
        /// </summary>
        public event EventHandler OnMarginChanged;
        
        /// <summary>
        /// Holds the eight thumbs; VisualChildrenCount and GetVisualChild expose it, which is how
        /// WPF measures, arranges and renders them.
        /// </summary>
        VisualCollection visualChildren;

        Thumb topLeft, topRight, bottomLeft, bottomRight, top, right, bottom, left;

        /// <summary>
        /// Parent of the adorned element, read once in the constructor and used as the outer limit
        /// for the right and bottom margins. It is null when the parent isn't a FrameworkElement,
        /// and it does not follow a later change of parent.
        /// </summary>
        FrameworkElement parentElement;

        /// <summary>
        /// Assumes adornedElement is a FrameworkElement; otherwise the cast yields null and reading
        /// Parent throws.
        /// </summary>
        public ResizingAdorner(UIElement adornedElement): base (adornedElement) {
            visualChildren = new VisualCollection(this);

            // Build order sets drawing order: children added later are drawn above earlier ones,
            // so where thumbs overlap, side thumbs sit above corner thumbs.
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

            FrameworkElement adornedFrameworkElement = adornedElement as FrameworkElement;
            parentElement = adornedFrameworkElement.Parent as FrameworkElement;

            // Keeps the thumbs' visibility in step with the adorned element from here on.
            adornedFrameworkElement.IsVisibleChanged += new DependencyPropertyChangedEventHandler(adornedElement_IsVisibleChanged);

        }

        void adornedElement_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible; when the element is hidden, every thumb is
            // collapsed so none is left showing over empty space.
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

        /// <summary>
        /// Dragging down (positive VerticalChange) grows the top margin and so shrinks the element
        /// from above. The cap ActualHeight + Top - 10 stops the top side 10 units short of the
        /// current bottom edge: with Top 20, ActualHeight 100 and a drag of 150, Top becomes
        /// min(170, 110) = 110.
        /// </summary>
        private void HandleTop(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            // Ignores the drag when the adorned element isn't a FrameworkElement or the sender
            // isn't a Thumb.
            if (adornedElement == null || hitThumb == null) return;
                // Math.Max is applied after Math.Min, so when the cap is itself negative, as for
                // an element already shorter than 10, the margin becomes 0 rather than negative.
                adornedElement.Margin = new Thickness(
                    adornedElement.Margin.Left,
                    Math.Max(Math.Min(adornedElement.Margin.Top + args.VerticalChange, adornedElement.ActualHeight + adornedElement.Margin.Top - 10.0f), 0),
                    adornedElement.Margin.Right,
                    adornedElement.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// The right margin shrinks as the thumb moves right, so HorizontalChange is subtracted.
        /// The cap, parent width - (Left + 10), leaves at least 10 units beside the left margin:
        /// with parent width 300, Left 50, Right 20 and a drag of -300, Right becomes min(320, 240)
        /// = 240.
        /// </summary>
        private void HandleRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    adornedElement.Margin.Left,
                    adornedElement.Margin.Top,
                    Math.Max(Math.Min(adornedElement.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedElement.Margin.Left + 10.0f))), 0),
                    adornedElement.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// Same rule as HandleRight on the vertical axis: dragging down shrinks the bottom margin,
        /// capped by the parent's ActualHeight less the top margin and 10.
        /// </summary>
        private void HandleBottom(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    adornedElement.Margin.Left,
                    adornedElement.Margin.Top,
                    adornedElement.Margin.Right,
                    Math.Max(Math.Min(adornedElement.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedElement.Margin.Top + 10.0f))), 0));
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// Horizontal counterpart of HandleTop: positive HorizontalChange widens the left margin,
        /// capped at ActualWidth + Left - 10.
        /// </summary>
        private void HandleLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    Math.Max(Math.Min(adornedElement.Margin.Left + args.HorizontalChange, adornedElement.ActualWidth + adornedElement.Margin.Left - 10.0f), 0),
                    adornedElement.Margin.Top,
                    adornedElement.Margin.Right,
                    adornedElement.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// Applies the HandleRight and HandleBottom rules in one Thickness, so both new margins are
        /// computed from the values held before this drag step.
        /// </summary>
        private void HandleBottomRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    adornedElement.Margin.Left,
                    adornedElement.Margin.Top,
                    Math.Max(Math.Min(adornedElement.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedElement.Margin.Left + 10.0f))), 0),
                    Math.Max(Math.Min(adornedElement.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedElement.Margin.Top + 10.0f))), 0));
           if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);

        }

        /// <summary>
        /// The left side follows the HandleLeft rule and the bottom side the HandleBottom rule; top
        /// and right margins are kept.
        /// </summary>
        private void HandleBottomLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    Math.Max(Math.Min(adornedElement.Margin.Left + args.HorizontalChange, adornedElement.ActualWidth + adornedElement.Margin.Left - 10.0f), 0),
                    adornedElement.Margin.Top,
                    adornedElement.Margin.Right,
                    Math.Max(Math.Min(adornedElement.Margin.Bottom - args.VerticalChange, (parentElement.ActualHeight - (adornedElement.Margin.Top + 10.0f))), 0));
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// Combines the HandleTop and HandleRight rules.
        /// </summary>
        private void HandleTopRight(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;
            if (adornedElement == null || hitThumb == null) return;
            // This local shadows the cached field, so the right-margin cap here uses the element's
            // parent as it is at drag time.
            FrameworkElement parentElement = adornedElement.Parent as FrameworkElement;
                adornedElement.Margin = new Thickness(
                    adornedElement.Margin.Left,
                    Math.Max(Math.Min(adornedElement.Margin.Top + args.VerticalChange, adornedElement.ActualHeight + adornedElement.Margin.Top - 10.0f), 0),
                    Math.Max(Math.Min(adornedElement.Margin.Right - args.HorizontalChange, (parentElement.ActualWidth - (adornedElement.Margin.Left + 10.0f))), 0),
                     adornedElement.Margin.Bottom);
            if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }

        /// <summary>
        /// Moves the top and left margins together by the HandleTop and HandleLeft rules; the right
        /// and bottom margins stay fixed.
        /// </summary>
        private void HandleTopLeft(object sender, DragDeltaEventArgs args) {
            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            Thumb hitThumb = sender as Thumb;

            if (adornedElement == null || hitThumb == null) return;
                adornedElement.Margin = new Thickness(
                    Math.Max(Math.Min(adornedElement.Margin.Left + args.HorizontalChange, adornedElement.ActualWidth + adornedElement.Margin.Left - 10.0f), 0),
                    Math.Max(Math.Min(adornedElement.Margin.Top + args.VerticalChange, adornedElement.ActualHeight + adornedElement.Margin.Top - 10.0f), 0),
                    adornedElement.Margin.Right,
                     adornedElement.Margin.Bottom);
                 if( OnMarginChanged!=null)
                OnMarginChanged(adornedElement.Margin,EventArgs.Empty);
        }
        protected override Size ArrangeOverride(Size finalSize) {
            // Each rect is shifted back by half of the adorner's desired size, so every thumb is
            // centred on its corner or edge midpoint. With a width of 200 and a rect width w, the
            // top-right thumb starts at x = 200 - w/2.
            double adornerWidth = DesiredSize.Width, adornerHeight = DesiredSize.Height;

            topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            topRight.Arrange(new Rect(finalSize.Width - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            bottomLeft.Arrange(new Rect(-adornerWidth / 2, finalSize.Height - adornerHeight / 2, adornerWidth, adornerHeight));
            bottomRight.Arrange(new Rect(finalSize.Width - adornerWidth / 2, finalSize.Height - adornerHeight / 2, adornerWidth, adornerHeight));
            top.Arrange(new Rect((finalSize.Width / 2) - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
            bottom.Arrange(new Rect(finalSize.Width / 2 - adornerWidth / 2, finalSize.Height - adornerHeight / 2, adornerWidth, adornerHeight));
            left.Arrange(new Rect(-adornerWidth / 2, finalSize.Height / 2 - adornerHeight / 2, adornerWidth, adornerHeight));
            right.Arrange(new Rect(finalSize.Width - adornerWidth / 2, finalSize.Height / 2 - adornerHeight / 2, adornerWidth, adornerHeight));

            // Returning finalSize unchanged makes the adorner take exactly the area it was given.
            return finalSize;
        }

        /// <summary>
        /// Creates a 10 by 10 thumb in the ref field and adds it to visualChildren. A field that is
        /// already set is left alone, so a repeated call adds no duplicate child.
        /// </summary>
        private void BuildAdorner(ref Thumb cornerThumb, Cursor customizedCursor, string Style) {
            if (cornerThumb != null) return;

            cornerThumb = new Thumb();
            cornerThumb.Cursor = customizedCursor;
            cornerThumb.Height = cornerThumb.Width = 10;
            // The named Style is looked up only when App.mainWindow is set. FindResource throws if
            // the key isn't found, and the cast fails if the resource isn't a Style.
            if(App.mainWindow!= null){
                cornerThumb.Style = (Style)FindResource(Style);
            }
            visualChildren.Add(cornerThumb);
        }
        /// <summary>
        /// Reports the size of visualChildren, which holds the eight thumbs, so WPF visits each of
        /// them.
        /// </summary>
        protected override int VisualChildrenCount {
            get { return visualChildren.Count; } 
        }

        /// <summary>
        /// Index order is the order in which BuildAdorner added the thumbs, starting with topLeft
        /// at 0.
        /// </summary>
        protected override Visual GetVisualChild(int index) {
            return visualChildren[index];
        }
    }
}
