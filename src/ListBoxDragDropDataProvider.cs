/*
 * Feeds DragHelper the list box's selected item as the dragged data; only the Data action is
 * declared, so the other members return nothing or do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Hands the selected item of a list box to a drag; it offers the data alone.
    /// </summary>
    public class ListBoxDragDropDataProvider : IDataDropObjectProvider
    {
        private ListBox _list;

        public ListBoxDragDropDataProvider(ListBox list)
        {
            _list = list;
        }

        public DragDropProviderActions SupportedActions
        {
            // DragHelper checks for this flag before it calls GetData.
            get { return DragDropProviderActions.Data; }
        }

        public object GetData()
        {
            // Null when nothing is selected, and DragHelper then starts no drag.
            return _list.SelectedItem;
        }

        public void AppendData(ref IDataObject data, MouseEventArgs e)
        {
        }

        public UIElement GetVisual(MouseEventArgs e)
        {
            return null;
        }

        public void GiveFeedback(GiveFeedbackEventArgs args)
        {
        }

        public void ContinueDrag(QueryContinueDragEventArgs args)
        {
        }

        public bool UnParent()
        {
            return false;
        }
    }
}
