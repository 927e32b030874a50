// Stand-in for DevExpress.XtraRichEdit.API.Native.DocumentImageSource (DevExpress.RichEdit.v18.2.Core): where an inserted picture comes from.
namespace DevExpress.XtraRichEdit.API.Native
{
    public abstract class DocumentImageSource
    {
    }
}
