using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Starts a drag from a list once the mouse, pressed on one of its items, has moved far
    /// enough; the provider hands over the data, which the data object holds under its own type.
    /// </summary>
    public class DragHelper
    {
        private UIElement _dragSource;
        private IDataDropObjectProvider _provider;
        private UIElement _dragScope;
        private Point _startPoint;
        private bool _pressed = false;

        public DragHelper(UIElement dragSource, IDataDropObjectProvider provider, UIElement dragScope)
        {
            _dragSource = dragSource;
            _provider = provider;
            _dragScope = dragScope;
            _dragSource.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
            _dragSource.PreviewMouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
        }

        /// <summary>
        /// Only a press on an item counts, so dragging the list's scroll bar starts no drag.
        /// </summary>
        private void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressed = ItemsControl.ContainerFromElement(_dragSource as ItemsControl, e.OriginalSource as DependencyObject) != null;
            _startPoint = e.GetPosition(_dragScope);
        }

        private void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_pressed || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(_dragScope) - _startPoint;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _pressed = false;
            if ((_provider.SupportedActions & DragDropProviderActions.Data) != 0)
            {
                object data = _provider.GetData();
                if (data != null)
                {
                    DragDrop.DoDragDrop(_dragSource, new DataObject(data.GetType(), data), DragDropEffects.Copy);
                }
            }
        }
    }
}
