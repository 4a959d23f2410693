using System.Windows;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Attached properties of the schedule's tree nodes.
    /// </summary>
    public static class TreeViewItemProps
    {
        /// <summary>
        /// "Section" for a section, the item's type name for a schedule item.
        /// </summary>
        public static readonly DependencyProperty ItemTypeProperty =
            DependencyProperty.RegisterAttached("ItemType", typeof(string), typeof(TreeViewItemProps), new PropertyMetadata(""));

        public static string GetItemType(DependencyObject obj)
        {
            return (string)obj.GetValue(ItemTypeProperty);
        }

        public static void SetItemType(DependencyObject obj, string value)
        {
            obj.SetValue(ItemTypeProperty, value);
        }
    }
}
