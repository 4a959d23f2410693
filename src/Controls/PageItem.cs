/*
 * Stores a page title and page text as a mutable pair. ToString returns only the title, so a list
 * displaying these items shows titles.
 */
namespace TelriTra.WorshipManager.Controls
{
    class PageItem
    {
        private string _pagetitle;
        private string _pagetext;

        public PageItem(string PageTitle, string PageText)
        {
            _pagetitle = PageTitle;
            _pagetext = PageText;
        }

        public string PageTitle
        {
            get { return _pagetitle; }
            set { _pagetitle = value; }
        }

        public string PageText
        {
            get { return _pagetext; }
            set { _pagetext = value; }
        }

        public override string ToString()
        {
            return this._pagetitle;
        }
    }
}
