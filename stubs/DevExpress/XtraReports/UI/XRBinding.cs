// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a data binding of a control property.
namespace DevExpress.XtraReports.UI
{
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
        }

        public string PropertyName { get; }

        public object DataSource { get; }

        public string DataMember { get; }
    }
}
