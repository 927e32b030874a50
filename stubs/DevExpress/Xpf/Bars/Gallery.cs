// Stand-in for the DevExpress class DevExpress.Xpf.Bars.Gallery.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DevExpress.Xpf.Bars {
	public class Gallery : DependencyObject {
		public Gallery() {
			Groups = new ObservableCollection<GalleryItemGroup>();
		}
		public ObservableCollection<GalleryItemGroup> Groups { get; private set; }
		public bool IsEnabled { get; set; } = true;
		public object FirstCheckedItem { get; set; }
		/// <summary>
		/// Nothing in this stub raises ItemClick, unlike DevExpress, which raises it when an item
		/// is clicked.
		/// </summary>
		public event GalleryItemEventHandler ItemClick;
	}

	public class GalleryItemGroup {
		public GalleryItemGroup() {
			Items = new ObservableCollection<GalleryItem>();
		}
		public object Caption { get; set; }
		public ObservableCollection<GalleryItem> Items { get; private set; }
	}

	public class GalleryItem : FrameworkContentElement {
		public object Caption { get; set; }
		public GalleryItemGroup Group { get; set; }
	}

	public delegate void GalleryItemEventHandler(object sender, GalleryItemEventArgs e);

	public class GalleryItemEventArgs : EventArgs {
		public GalleryItemEventArgs(Gallery gallery, GalleryItem item) {
			Gallery = gallery;
			Item = item;
		}
		public Gallery Gallery { get; private set; }
		public GalleryItem Item { get; private set; }
	}
}
