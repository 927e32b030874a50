// Stand-in for the DevExpress class DevExpress.Diagram.Core.Native.DiagramDesigner.
using System;

namespace DevExpress.Diagram.Core.Native {
	public static class DiagramDesigner {
		public static readonly string[] HiddenRibbonItems = { "ShowPrintPreviewItem" };
		public static void InitializeDesignerDiagram(IDiagramControl diagram) {
			diagram.LayoutSettings = null;
		}
		public static void RunDesignerCore<TDiagram, TControl, TWindow, THandler>(TDiagram originalDiagram, TDiagram designerDiagram, IntPtr ownerWindowHandle, Action<Action<RootDeserializationContext>> applyChanges, FormTraits<TControl, TWindow, THandler> traits, Action<CustomRibbonItemsInfo> customizeRibbon, Func<string, string> windowTitleConverter) where TDiagram : TControl {
			customizeRibbon(new CustomRibbonItemsInfo());
			var window = traits.GetWindow(designerDiagram);
			if(window == null)
				return;
			var applied = false;
			traits.SubscribeClosing(window, traits.CreateClosingHandler(() => {
				if(!applied) {
					applied = true;
					applyChanges(context => { });
				}
				return false;
			}));
			traits.ShowDialog(window, ownerWindowHandle);
		}
	}
}
