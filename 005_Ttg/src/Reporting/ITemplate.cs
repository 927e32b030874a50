using System;
using System.IO;
using System.Windows.Media.Imaging;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Eine Vorlage (Kopf, Notenblock, Inhalt, Fuß, Liste, Etikett), die ein Bericht zusammensetzt.
	/// </summary>
	public interface ITemplate
	{
		Guid Id { get; }

		object DataSource { get; set; }

		XtraReport UnderlyingReport { get; }

		BitmapSource ThumbnailPreview { get; }

		/// <summary>
		/// With useXmlLayout the stream holds an XML layout, otherwise the default layout format.
		/// </summary>
		void LoadFromStream(Stream stream, bool useXmlLayout = false);

		Page[] GetPages();

		void ShowPreview();

		/// <summary>
		/// The callback runs once the preview is closed; null means no callback.
		/// </summary>
		void ShowColumbusPreview(Action onPreviewClosed = null);
	}
}
