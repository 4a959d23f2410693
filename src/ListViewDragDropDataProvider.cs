using System.Windows.Controls;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Hands the selected item of a list view to a drag, as a list box does.
    /// </summary>
    public class ListViewDragDropDataProvider : ListBoxDragDropDataProvider
    {
        public ListViewDragDropDataProvider(ListView list)
            : base(list)
        {
        }
    }
}
