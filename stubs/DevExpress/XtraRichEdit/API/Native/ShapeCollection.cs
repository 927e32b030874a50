// Stand-in for DevExpress.XtraRichEdit.API.Native.ShapeCollection (DevExpress.RichEdit.v18.2.Core): the floating pictures of a document.
using System.Collections.Generic;

namespace DevExpress.XtraRichEdit.API.Native
{
    public class ShapeCollection : List<object>
    {
        public object InsertPicture(DocumentPosition position, DocumentImageSource imageSource)
        {
            Add(imageSource);
            return imageSource;
        }
    }
}
