/*
 * An event argument with a Handled flag that handlers can set.
 */
using System;
using System.Windows;
using DevExpress.Diagram.Core;
using DevExpress.Diagram.Core.Native;

namespace DevExpress.Xpf.Diagram {
	public class HandleEventArgs : EventArgs {
		public bool Handled { get; set; }
	}
}
