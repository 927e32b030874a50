// Stand-in for the DevExpress class DevExpress.Xpf.Diagram.Native.DrawingContextBackgroundExtensions.
using System.Windows;
using System.Windows.Media;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;
using DevExpress.Xpf.Diagram.Themes;

namespace DevExpress.Xpf.Diagram.Native {
	static class DrawingContextBackgroundExtensions {
		public static void DrawBackground(this DrawingContext drawingContext, DiagramControl diagram, Rect bounds, DiagramControlThemeKeys themeKey) {
			drawingContext.DrawRectangle(diagram.FindResourceByThemeKey<DiagramControlThemeKeysExtension, DiagramControlThemeKeys, Brush>(themeKey), null, bounds);
		}
	}
}
