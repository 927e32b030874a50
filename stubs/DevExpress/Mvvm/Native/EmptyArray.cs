// Stand-in for the DevExpress class DevExpress.Mvvm.Native.EmptyArray.
using System.Windows.Media.Imaging;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Mvvm.Native {
	public static class EmptyArray<T> {
		public static readonly T[] Instance = new T[0];
	}
}
