namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// A combo box entry that shows Contents and carries a value in Tag.
    /// </summary>
    public class ComboBoxItem
    {
        private string _contents;
        private object _tag;

        public ComboBoxItem(string Contents, object Tag)
        {
            _contents = Contents;
            _tag = Tag;
        }

        public string Contents
        {
            get { return _contents; }
        }

        public object Tag
        {
            get { return _tag; }
        }

        public override string ToString()
        {
            return _contents;
        }
    }
}
