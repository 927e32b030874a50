// Stand-in for DevExpress.XtraRichEdit.API.Native.InsertOptions (DevExpress.RichEdit.v18.2.Core): how inserted text takes its formatting.
namespace DevExpress.XtraRichEdit.API.Native
{
    public enum InsertOptions
    {
        KeepSourceFormatting,
        MatchDestinationFormatting,
        KeepTextOnly
    }
}
