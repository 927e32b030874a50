// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): options of an image export.
using System.Drawing.Imaging;

namespace DevExpress.XtraPrinting
{
    public class ImageExportOptions
    {
        public ImageExportOptions()
        {
            Format = ImageFormat.Png;
        }

        public ImageExportOptions(ImageFormat format)
        {
            Format = format;
        }

        public ImageFormat Format { get; set; }
    }
}
