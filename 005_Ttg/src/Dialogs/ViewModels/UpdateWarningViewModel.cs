/*
 * Holds the warning type for an update dialog and shows a hint whenever the read-receipt box is
 * cleared.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using Jalbebex.Ttg.Data;
	using System.Runtime.CompilerServices;
	using Jalbebex.Ttg.Engine.UI;

	public class UpdateWarningViewModel : ViewModelBase
	{
		private bool isReadReceiptHintVisible;
		private bool isReadReceiptChecked;

		public UpdateWarningViewModel(UpdateWarningType warningType)
		{
			this.WarningType = warningType;
		}


		public UpdateWarningType WarningType { get; }

		public bool IsReadReceiptChecked
		{
			get { return this.isReadReceiptChecked; }
			set
			{
				// Raises no notification for itself; only the hint visibility changes. The hint
				// starts hidden and appears once this property is set to false.
				this.isReadReceiptChecked = value;
				this.IsReadReceiptHintVisible = !this.isReadReceiptChecked;
			}
		}

		public bool IsReadReceiptHintVisible
		{
			get { return this.isReadReceiptHintVisible; }
			set
			{
				if (this.isReadReceiptHintVisible != value)
				{
					this.isReadReceiptHintVisible = value;
					this.RaisePropertyChanged(nameof(this.IsReadReceiptHintVisible));
				}
			}
		}
	}
}
