// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a control showing RTF text.
namespace DevExpress.XtraReports.UI
{
    public class XRRichText : XRLabel
    {
        public string Rtf { get; set; } = string.Empty;
    }
}
