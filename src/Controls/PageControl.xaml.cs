/*
 * Keeps a list of page thumbnails in lv in step with the document shown by a set of display
 * controls, and turns a selected thumbnail into a page change on all of them. SetDisplayControl
 * must be called first, and it watches only the first control's item-change events. Those events
 * attach and detach a handler on the paginator's PaginationCompleted event. That handler queues
 * RefreshThumbnails on the dispatcher, which rebuilds the list and moves every viewer to the
 * default page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace TelriTra.WorshipManager.Controls
{
    /// <summary>
    /// Interaction logic for PageControl.xaml
    /// </summary>
    public partial class PageControl : UserControl
    {
        /// <summary>
        /// Set by SetDisplayControl. Index 0 supplies the thumbnails and the default page, and
        /// every entry follows page changes.
        /// </summary>
        private List<DisplayControl> _displayControls;
        public PageControl()
        {
            InitializeComponent();
        }

        public void SetDisplayControl(List<DisplayControl> DisplayControls)
        {
            _displayControls = DisplayControls;
            _displayControls[0].OnCurrentItemChanged += new EventHandler(DisplayControl_OnCurrentItemChanged);
            _displayControls[0].OnBeforeCurrentItemChanged += new EventHandler(DisplayControl_OnBeforeCurrentItemChanged);
        }

        void DisplayControl_OnCurrentItemChanged(object sender, EventArgs e)
        {
            DisplayControl dc = (DisplayControl)sender;
            FlowDocumentPageViewer fdPageViewer = dc.pageViewer;
            DynamicDocumentPaginator ddPaginator = fdPageViewer.Document.DocumentPaginator as DynamicDocumentPaginator;
            ddPaginator.PaginationCompleted += new EventHandler(documentPaginator_PaginationCompleted);
        }

        /// <summary>
        /// Runs before the current item is replaced and detaches from the outgoing document's
        /// paginator, so that handler does not stay attached once the next document is hooked.
        /// Removing a newly built delegate works because delegates compare equal by target and
        /// method.
        /// </summary>
        void DisplayControl_OnBeforeCurrentItemChanged(object sender, EventArgs e)
        {
            DisplayControl dc = (DisplayControl)sender;
            FlowDocumentPageViewer fdPageViewer = dc.pageViewer;
            DynamicDocumentPaginator ddPaginator = fdPageViewer.Document.DocumentPaginator as DynamicDocumentPaginator;
            ddPaginator.PaginationCompleted -= new EventHandler(documentPaginator_PaginationCompleted);
        }

        void documentPaginator_PaginationCompleted(object sender, EventArgs e)
        {
            // The rebuild is queued on the dispatcher at Normal priority rather than run inside
            // the paginator's event.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new DispatcherOperationCallback(delegate {
                    RefreshThumbnails();
                    return null;
                }), null);
        }

        private void RefreshThumbnails()
        {
            FlowDocumentPageViewer fdPageViewer = _displayControls[0].pageViewer;
            DynamicDocumentPaginator ddPaginator = fdPageViewer.Document.DocumentPaginator as DynamicDocumentPaginator;

            // The handler is detached so that clearing the list and setting SelectedIndex below do
            // not trigger navigation. It is reattached only inside the block below, so when the
            // document has no blocks the list stays empty and unhooked.
            lv.SelectionChanged -= new SelectionChangedEventHandler(lstPages_SelectionChanged);
            
            lv.Items.Clear();

            FlowDocument flowDoc = (FlowDocument)ddPaginator.Source;
            TextPointer pageStart, pageEnd;
            string pageTxt = "";
            if (flowDoc.Blocks.Count > 0)
            {
                // i is the 1-based page number. Page i runs from the start of 0-based page i-1 to
                // the start of the next page, or to the document end for the last page. With 3
                // pages, i=3 spans from page 2's start to DocumentEnd.
                for (int i = 1; i < ddPaginator.PageCount + 1; i++)
                {
                    pageTxt = "";
                    pageStart = ddPaginator.GetPagePosition(ddPaginator.GetPage(i - 1)) as TextPointer;
                    if (i < ddPaginator.PageCount)
                    {
                        pageEnd = ddPaginator.GetPagePosition(ddPaginator.GetPage(i)) as TextPointer;
                    }
                    else
                    {
                        pageEnd = pageStart.DocumentEnd;
                    }

                    TextRange textRange = new TextRange(pageStart, pageEnd);
                    pageTxt = textRange.Text;
                    // Trailing line breaks are stripped in a loop, so text ending in two CRLF
                    // pairs loses both.
                    while (pageTxt.EndsWith("\r\n"))
                    {
                        pageTxt = pageTxt.Substring(0, pageTxt.Length - 2);
                    }

                    lv.Items.Add(new PageItem(i.ToString(), pageTxt));
                }

                // DefaultPage is 1-based, so page 1 selects list index 0.
                lv.SelectedIndex = _displayControls[0].DefaultPage - 1;
                lv.ScrollIntoView(lv.SelectedItem);

                for (int i = 0; i < _displayControls.Count; i++)
                {
                    if (_displayControls[i].pageViewer.CanGoToPage(_displayControls[0].DefaultPage))
                    {
                        _displayControls[i].pageViewer.GoToPage(_displayControls[0].DefaultPage);
                    }
                    else
                    {
                        MessageBox.Show("Can't go to page " + _displayControls[0].DefaultPage);
                    }
                }
                lv.SelectionChanged += new SelectionChangedEventHandler(lstPages_SelectionChanged);
            }
        }

        void lstPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which gives 0 and skips navigation.
            // Otherwise the 0-based list index becomes the 1-based page number.
            int index = lv.SelectedIndex + 1;
            if (index > 0)
            {
                foreach(DisplayControl dc in _displayControls)
                {
                    if (dc.pageViewer.CanGoToPage(index))
                    {
                        dc.pageViewer.GoToPage(index);
                    }
                    else
                    {
                        MessageBox.Show("Can't go to page " + index);
                    }
                }
            }
        }
    }
}
