/*
 * Makes a UI element accept dropped schedule items of one exact type: the constructor enables
 * dropping and hooks four drag events on the element. DragOver picks the cursor effect by
 * comparing the data's format names with a lowercased list, DragEnter and DragLeave paint and
 * restore a highlight on a direct TreeViewItem child, and Drop passes the item to the main
 * window's schedule. Enter, Leave and Drop all pull the item out of the data through
 * GetScheduleItem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelriTra.WorshipManager {
    public class DropHelper {
        private UIElement _dropTarget;
        /// <summary>
        /// The exact runtime type that Enter, Leave and Drop accept; it is compared by GetType
        /// equality, so a subclass of it does not match.
        /// </summary>
        private Type _sourcedatatype;
        /// <summary>
        /// Lowercased like the values set through AllowedDataTypes, as DragOver compares against
        /// lowercased formats.
        /// </summary>
        private string[] _datatypes = { typeof(UIElement).ToString().ToLower(), "text" };
        /// <summary>
        /// Defaults to DragDropEffects.None until AllowedEffects is set, so matching data then
        /// still shows the no-drop effect.
        /// </summary>
        private DragDropEffects _allowedEffects;
        /// <summary>
        /// A single slot shared by Highlight and DeHighlight; a second Highlight before a
        /// DeHighlight overwrites the brush saved first.
        /// </summary>
        private Brush _oldBackground;

        public string[] AllowedDataTypes {
            get { return _datatypes; }
            // The given array itself is lowercased in place, so the caller's array changes too.
            set {
                _datatypes = value;
                for (int i = 0; i < _datatypes.Length; i++) {
                    _datatypes[i] = _datatypes[i].ToLower();
                }
            }
        }

        public DropHelper(Type sourcedatatype, UIElement wrapper) {
            _dropTarget = wrapper;
            _sourcedatatype = sourcedatatype;
            _dropTarget.AllowDrop = true;
            _dropTarget.DragEnter += new DragEventHandler(_dropTarget_DragEnter);
            _dropTarget.DragOver += new DragEventHandler(DropTarget_DragOver);
            _dropTarget.Drop += new DragEventHandler(DropTarget_Drop);
            _dropTarget.DragLeave += new DragEventHandler(_dropTarget_DragLeave);
        }

        private void DropTarget_Drop(object sender, DragEventArgs e) {
            IDataObject data = e.Data;
            ScheduleItemBase submitItem = GetScheduleItem(data);
            // Drop does nothing unless the item's exact type matches and the event source is a
            // TreeViewItem; otherwise the event stays unhandled.
            if (submitItem != null && _sourcedatatype == submitItem.GetType()) {
                var scheduleTreeViewItem = e.Source as TreeViewItem;
                if (scheduleTreeViewItem != null) {
                    scheduleTreeViewItem.IsSelected = true;
                    App.mainWindow.schedule.AddScheduleItem(submitItem, false);
                    DeHighlight(sender, e);
                    e.Handled = true;
                }

            }
        }

        public DragDropEffects AllowedEffects {
            get { return _allowedEffects; }
            set { _allowedEffects = value; }
        }

        private void DropTarget_DragOver(object sender, DragEventArgs e) {
            string[] formats = e.Data.GetFormats();
            bool IsValidData = false;
            if (_datatypes == null || formats == null)
                return;
            // A format matches when its lowercased name equals an entry; e.g. formats {Text}
            // against the default list {system.windows.uielement, text} match on text. With no
            // match, Effects is left unchanged and the event stays unhandled.
            foreach (string format in formats) {
                foreach (string datatype in _datatypes) {
                    IsValidData = format.ToLower() == datatype;
                    // The flag is overwritten on every inner pass, so both breaks are needed to
                    // keep a true result.
                    if (IsValidData)
                        break;
                }
                if (IsValidData)
                    break;
            }
            if (IsValidData) {
                e.Effects = AllowedEffects;
                e.Handled = true;
            }
        }

        private void Highlight(object sender, DragEventArgs e) {
            var scheduleTreeViewItem = e.Source as TreeViewItem;
            if (scheduleTreeViewItem != null) {
                // Only items whose logical parent is the drop target itself are painted; items
                // nested deeper are skipped.
                if (scheduleTreeViewItem.Parent == _dropTarget) {
                    // The highlight is painted on Background, so that is the brush saved for
                    // restoring.
                    _oldBackground = scheduleTreeViewItem.Background;
                    scheduleTreeViewItem.Background = new SolidColorBrush(Color.FromRgb(206, 191, 94));
                }
            }
        }

        private void DeHighlight(object sender, DragEventArgs e) {
            var scheduleTreeViewItem = e.Source as TreeViewItem;
            if (scheduleTreeViewItem != null) {
                if (scheduleTreeViewItem.Parent == _dropTarget) {
                    scheduleTreeViewItem.Background = _oldBackground;
                }
            }
        }

        private void _dropTarget_DragLeave(object sender, DragEventArgs e) {
            ScheduleItemBase submitItem = GetScheduleItem(e.Data);
            if (submitItem != null && _sourcedatatype == submitItem.GetType()) {
                DeHighlight(sender, e);
                e.Handled = true;
            }
        }

        private void _dropTarget_DragEnter(object sender, DragEventArgs e) {
            ScheduleItemBase submitItem = GetScheduleItem(e.Data);
            if (submitItem != null && _sourcedatatype == submitItem.GetType()) {
                Highlight(sender, e);
                e.Handled = true;
            }
        }

        private ScheduleItemBase GetScheduleItem(IDataObject data) {
            ScheduleItemBase submitItem = null;
            // Formats are tried as Song, then Liturgy, then Background; the first non-null result
            // wins, and null comes back when none is present.
            submitItem = (ScheduleItemBase)data.GetData(typeof (Song));
            if (submitItem == null) {
                submitItem = (ScheduleItemBase)data.GetData(typeof (Liturgy));
            }
            if (submitItem == null) {
                submitItem = (ScheduleItemBase)data.GetData(typeof (Background));
            }
            return submitItem;
        }
    }
}
