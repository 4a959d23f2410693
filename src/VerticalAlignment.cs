namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Enumerator that defines the vertical alignment of an item
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>
        /// Inside TelriTra.WorshipManager namespaces this name hides
        /// System.Windows.VerticalAlignment, even with using System.Windows.
        /// </summary>
        Top,
        Middle,
        Bottom
    }
}
