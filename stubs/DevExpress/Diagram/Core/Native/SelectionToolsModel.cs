// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.SelectionToolsModel.
using System.Collections.Generic;

namespace DevExpress.Diagram.Core.Native {
	public class SelectionToolsModel {
		readonly Dictionary<string, DiagramItemEditUnit> editUnits = new Dictionary<string, DiagramItemEditUnit>();
		public DiagramItemEditUnit this[string propertyName] {
			get {
				DiagramItemEditUnit result;
				return editUnits.TryGetValue(propertyName, out result) ? result : null;
			}
			set { editUnits[propertyName] = value; }
		}
	}
}
