/*
 * Makes a DevExpress combo box set StaysPopupOpen to true each time its popup opens.
 */
using DevExpress.Xpf.Editors;
using System.Windows;

namespace Jalbebex.Ttg.Controls
{
	public class ComboBoxEditEx : ComboBoxEdit
	{
		#region Constructor

		public ComboBoxEditEx()
		{
			PopupOpened += (s, a) =>
			{
				StaysPopupOpen = true;
			};
		}

		#endregion
	}
}
