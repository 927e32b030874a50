/*
 * Turns a resource path from XAML into an image taken from this assembly's embedded resources.
 */
namespace DevExpress.Xpf.DataAccess.Native
{
    using System;
    using System.Windows.Markup;
    using System.Windows.Media;
    using DevExpress.Utils;
    using DevExpress.Xpf.Core.Native;

    public class DataAccessImageLoaderExtension : MarkupExtension
    {
        public string Path { get; set; }

        /// <summary>
        /// A null or empty Path yields null; any other path is resolved through Load.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if(!string.IsNullOrEmpty(Path)) {
                return Load(Path);
            }
            return null;
        }

        /// <summary>
        /// Builds a resource URI for the path inside the assembly that holds this class, then
        /// converts that URI to an ImageSource.
        /// </summary>
        public static ImageSource Load(string path)
        {
            var uri = AssemblyHelper.GetResourceUri(typeof(DataAccessImageLoaderExtension).Assembly, path);
            return ImageSourceHelper.GetImageSource(uri);
        }
    }
}
