// Stand-in for the DevExpress interface DevExpress.Xpf.DocumentViewer.IDocument.
using System.Collections.Generic;

namespace DevExpress.Xpf.DocumentViewer {
	public interface IDocument {
		bool IsLoaded { get; }
		IEnumerable<IPage> Pages { get; }
	}
}
