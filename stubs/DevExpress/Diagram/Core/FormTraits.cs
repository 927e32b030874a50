// Stand-in for the DevExpress class DevExpress.Diagram.Core.FormTraits.
using System;

namespace DevExpress.Diagram.Core {
	public class FormTraits<TControl, TWindow, THandler> {
		public FormTraits(Func<Func<bool>, THandler> createClosingHandler, Action<TWindow, THandler> subscribeClosing, Action<TWindow, THandler> unsubscribeClosing, Action<TWindow, Action> subscribeLoaded, Action<TWindow> close, Action<TWindow, IntPtr> showDialog, Func<TControl, TWindow> getWindow, Action<TWindow, TControl, string, string, Func<string, string>> bindTitle, Action<TWindow, string> clearTitleBinding, Func<TWindow, string> getTitlePropertyName) {
			CreateClosingHandler = createClosingHandler;
			SubscribeClosing = subscribeClosing;
			UnsubscribeClosing = unsubscribeClosing;
			SubscribeLoaded = subscribeLoaded;
			Close = close;
			ShowDialog = showDialog;
			GetWindow = getWindow;
			BindTitle = bindTitle;
			ClearTitleBinding = clearTitleBinding;
			GetTitlePropertyName = getTitlePropertyName;
		}
		public Func<Func<bool>, THandler> CreateClosingHandler { get; private set; }
		public Action<TWindow, THandler> SubscribeClosing { get; private set; }
		public Action<TWindow, THandler> UnsubscribeClosing { get; private set; }
		public Action<TWindow, Action> SubscribeLoaded { get; private set; }
		public Action<TWindow> Close { get; private set; }
		public Action<TWindow, IntPtr> ShowDialog { get; private set; }
		public Func<TControl, TWindow> GetWindow { get; private set; }
		public Action<TWindow, TControl, string, string, Func<string, string>> BindTitle { get; private set; }
		public Action<TWindow, string> ClearTitleBinding { get; private set; }
		public Func<TWindow, string> GetTitlePropertyName { get; private set; }
	}
}
