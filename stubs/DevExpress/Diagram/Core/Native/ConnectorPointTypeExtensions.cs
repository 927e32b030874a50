// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.ConnectorPointTypeExtensions.
using System;

namespace DevExpress.Diagram.Core.Native {
	public static class ConnectorPointTypeExtensions {
		public static void Match(this ConnectorPointType pointType, Action begin, Action end) {
			if(pointType == ConnectorPointType.Begin)
				begin();
			else
				end();
		}
	}
}
