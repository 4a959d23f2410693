/*
 * Carries a drag payload together with its source element, a child-removal flag and a drop
 * provider.
 */
using System;
using System.Windows;
using System.Windows.Automation;

namespace TelriTra.WorshipManager
{
    public class DragDataWrapper
    {
        public DependencyObject Source;
        public Object Data;
        public Boolean AllowChildrenRemove;
        public IDataDropObjectProvider Shim;
    }
}
