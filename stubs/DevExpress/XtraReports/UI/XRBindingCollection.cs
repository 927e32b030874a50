// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): the data bindings of a control.
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.UI
{
    public class XRBindingCollection : Collection<XRBinding>
    {
        public XRBinding Add(string propertyName, object dataSource, string dataMember)
        {
            var binding = new XRBinding(propertyName, dataSource, dataMember);
            Add(binding);
            return binding;
        }
    }
}
