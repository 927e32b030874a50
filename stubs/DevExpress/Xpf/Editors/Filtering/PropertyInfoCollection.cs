// Stand-in for the DevExpress class DevExpress.Xpf.Editors.Filtering.PropertyInfoCollection.
using System.Collections.ObjectModel;
using DevExpress.Mvvm;

namespace DevExpress.Xpf.Editors.Filtering {
	public class PropertyInfoCollection : Collection<PropertyInfo> {
	}
}
