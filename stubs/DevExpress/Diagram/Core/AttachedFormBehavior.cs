// Stand-in for the DevExpress class DevExpress.Diagram.Core.AttachedFormBehavior.
using System;

namespace DevExpress.Diagram.Core {
	public class AttachedFormBehavior<TControl, TWindow, THandler> where TWindow : class {
		readonly FormTraits<TControl, TWindow, THandler> traits;
		public AttachedFormBehavior(FormTraits<TControl, TWindow, THandler> traits) {
			this.traits = traits;
		}
		public void Attach(TControl control, Func<bool> canClose) {
			var window = traits.GetWindow(control);
			if(window != null)
				traits.SubscribeClosing(window, traits.CreateClosingHandler(() => !canClose()));
		}
	}
}
