// Stand-in for DevExpress.Xpf.Grid (DevExpress.Xpf.Grid.v18.2): gives the filter editor that was created.
using System;
using DevExpress.Xpf.Editors.Filtering;

namespace DevExpress.Xpf.Grid
{
    public delegate void FilterEditorEventHandler(object sender, FilterEditorEventArgs e);

    public class FilterEditorEventArgs : EventArgs
    {
        public FilterEditorEventArgs(FilterControl filterControl)
        {
            FilterControl = filterControl;
        }

        public FilterControl FilterControl { get; }
    }
}
