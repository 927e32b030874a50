// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the styles of a report, found by name.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    public class XRControlStyleSheet : Collection<XRControlStyle>
    {
        public XRControlStyle this[string name]
        {
            get { return this.FirstOrDefault(style => style.Name == name); }
        }
    }
}
