using DevExpress.XtraPrinting;

namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Ein aus Vorlagen zusammengesetzter Bericht, der gedruckt, gespeichert oder angezeigt wird.
	/// </summary>
	public interface IReport
	{
		object DataSource { get; set; }

		void Print(bool showPrintDialog = true);

		void Save(string path);

		void ShowPreview();

		/// <summary>
		/// Builds the document from DataSource and returns its rendered pages.
		/// </summary>
		Page[] GetPages();
	}
}
