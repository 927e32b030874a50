/*
 * Holds one shared attached behavior linking a Control to a Window through CancelEventHandler,
 * built from DiagramDesignerUtils.WindowTraits.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram.Native;

namespace DevExpress.Xpf.Diagram {
	using System.ComponentModel;

	static class WindowBehavior {
		public static readonly AttachedFormBehavior<Control, Window, CancelEventHandler> Behavior =
			new AttachedFormBehavior<Control, Window, CancelEventHandler>(
				DiagramDesignerUtils.WindowTraits);
	}
}
