// Stand-in for the DevExpress class DevExpress.Mvvm.UICommand.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.Mvvm {
	public class UICommand : BindableBase {
		/// <summary>
		/// These are plain auto-properties, so unlike DevExpress, whose UICommand raises
		/// PropertyChanged on each setter, this stub never notifies bindings.
		/// </summary>
		public object Id { get; set; }
		public object Caption { get; set; }
		public ICommand Command { get; set; }
		public bool IsDefault { get; set; }
		public bool IsCancel { get; set; }
		public object Tag { get; set; }
		public static List<UICommand> GenerateFromMessageButton(MessageButton dialogButtons, IMessageButtonLocalizer buttonLocalizer, MessageResult? defaultButton = null, MessageResult? cancelButton = null) {
			var results = dialogButtons == MessageButton.OK ? new[] { MessageResult.OK }
				: dialogButtons == MessageButton.OKCancel ? new[] { MessageResult.OK, MessageResult.Cancel }
				: dialogButtons == MessageButton.YesNo ? new[] { MessageResult.Yes, MessageResult.No }
				: new[] { MessageResult.Yes, MessageResult.No, MessageResult.Cancel };
			return results.Select(x => new UICommand {
				Id = x,
				Caption = buttonLocalizer.Localize(x),
				IsDefault = x == (defaultButton ?? results[0]),
				IsCancel = x == (cancelButton ?? (results.Contains(MessageResult.Cancel) ? MessageResult.Cancel : results.Last()))
			}).ToList();
		}
	}
}
