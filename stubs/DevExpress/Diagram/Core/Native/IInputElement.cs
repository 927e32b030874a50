// Stand-in for the DevExpress interface DevExpress.Diagram.Core.Native.IInputElement.
using System.Windows;

namespace DevExpress.Diagram.Core.Native {
	public interface IInputElement {
	}
}
