// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Native.ILayer.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public interface ILayer {
		void Update(Point offset, Point location, Size viewport, double zoomFactor);
		IEnumerable<IInputElement> FindInputElements(Point displayPoint);
	}
}
