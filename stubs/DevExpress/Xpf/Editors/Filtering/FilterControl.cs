// Stand-in for DevExpress.Xpf.Editors.Filtering (DevExpress.Xpf.Core.v18.2): a filter editor: the filter criteria as text.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors.Filtering
{
    /// <summary>
    /// A text box here, whereas DevExpress edits criteria as a clause tree.
    /// </summary>
    public class FilterControl : TextBox
    {
        public DevExpress.Data.Filtering.CriteriaOperator FilterCriteria { get; set; }

        public System.Collections.Generic.IList<FilterColumn> FilterColumns { get; } = new System.Collections.Generic.List<FilterColumn>();

        public void ApplyFilter()
        {
            FilterCriteria = DevExpress.Data.Filtering.CriteriaOperator.Parse(Text);
        }

        protected virtual string GetDefaultColumnCaption(DevExpress.Data.Filtering.Helpers.IClauseNode node)
        {
            return node.ToString();
        }
    }
}
