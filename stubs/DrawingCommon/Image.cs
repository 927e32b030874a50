// Stand-in for System.Drawing.Image (System.Drawing.Common): the type of an image value; no image is decoded.
namespace System.Drawing
{
    public abstract class Image : IDisposable
    {
        /// <summary>
        /// Dispose does nothing here, unlike System.Drawing.Image, which frees the image.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
