// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the formatting rules of a report, found by name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    public class FormattingRuleSheet : Collection<FormattingRule>
    {
        public FormattingRule this[string name]
        {
            get { return this.FirstOrDefault(rule => rule.Name == name); }
        }
    }
}
