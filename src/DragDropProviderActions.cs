namespace TelriTra.WorshipManager
{
    /// <summary>
    /// The actions a drag and drop data provider supports
    /// </summary>
    public enum DragDropProviderActions
    {
        /// <summary>
        /// Values are distinct bits so they can be combined, e.g. Data | Visual = 3.
        /// </summary>
        None = 0,
        Data = 1,
        Visual = 2,
        Feedback = 4,
        ContinueDrag = 8,
        Clone = 16,
        MultiFormatData = 32,
        Unparent = 256
    }
}
