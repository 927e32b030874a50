// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): options of an RTF export.
namespace DevExpress.XtraPrinting
{
    public enum RtfExportMode
    {
        SingleFile,
        SingleFilePageByPage
    }

    public class RtfExportOptions
    {
        public RtfExportMode ExportMode { get; set; }

        public bool ExportWatermarks { get; set; }
    }
}
