// Stand-in for the DevExpress class DevExpress.Xpf.DocumentViewer.PageWrapper.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpf.DocumentViewer {
	public class PageWrapper {
		public PageWrapper(IEnumerable<IPage> pages) {
			Pages = pages.ToArray();
		}
		public IEnumerable<IPage> Pages { get; private set; }
	}
}
