using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Help;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Text.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche für das Anzeigen der Hilfe bereit.
	/// </summary>
	public sealed class HelpWindowViewModel : ViewModelBase, IPersistent
	{
		/// <summary>
		/// Enthält den Pfad der zuerst angezeigten Hilfedatei.
		/// </summary>
		private readonly string path;

		/// <summary>
		/// Enthält eine Liste zum Festhalten der Navigationsgeschichte.
		/// </summary>
		private readonly List<string> xamlCodes;

		/// <summary>
		/// Enthält den Navigationsindex der aktuellen Seite.
		/// </summary>
		private int currentXamlIndex;

		/// <summary>
		/// Ruft den Quelltext der aktuellen Seite ab.
		/// </summary>
		public string CurrentXaml
		{
			// The navigation commands keep currentXamlIndex within xamlCodes.
			get { return xamlCodes[currentXamlIndex]; }
		}

		/// <summary>
		/// Enthält den Vergrößerungsfaktor der Seitendarstellung.
		/// </summary>
		private double zoom;

		/// <summary>
		/// Ruft den Vergrößerungsfaktor der Seitendarstellung ab oder legt
		/// diesen fest.
		/// </summary>
		public double Zoom
		{
			get { return zoom; }
			set
			{
				if (zoom != value)
				{
					zoom = value;
					RaisePropertyChanged(nameof(Zoom));
				}
			}
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der auf die vorige Seite wechselt.
		/// </summary>
		private ICommand gotoPreviousCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der auf die vorige Seite wechselt.
		/// </summary>
		public ICommand GotoPreviousCommand
		{
			get { return gotoPreviousCommand ?? (gotoPreviousCommand = new RelayCommand(GotoPrevious, CanGotoPrevious)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der auf die nächste Seite wechselt.
		/// </summary>
		private ICommand gotoNextCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der auf die nächste Seite wechselt.
		/// </summary>
		public ICommand GotoNextCommand
		{
			get { return gotoNextCommand ?? (gotoNextCommand = new RelayCommand(GotoNext, CanGotoNext)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der einen Hyerlink aufruft.
		/// </summary>
		private ICommand navigateCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der einen Hyerlink aufruft.
		/// </summary>
		public ICommand NavigateCommand
		{
			get { return navigateCommand ?? (navigateCommand = new RelayCommand(Navigate, CanNavigate)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der den Seiteninhalt ausdruckt.
		/// </summary>
		private ICommand printCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der den Seiteninhalt ausdruckt.
		/// </summary>
		public ICommand PrintCommand
		{
			get { return printCommand ?? (printCommand = new RelayCommand(Print, CanPrint)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der die Hilfedateien zum Bearbeiten
		/// öffnet.
		/// </summary>
		private ICommand editHelpCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der die Hilfedateien zum Bearbeiten öffnet.
		/// </summary>
		public ICommand EditHelpCommand
		{
			get { return editHelpCommand ?? (editHelpCommand = new RelayCommand(EditHelp, CanEditHelp)); }
		}

		/// <summary>
		/// Stellt einen Befehl bereit, der die Hilfedateien durchsucht.
		/// </summary>
		private ICommand searchHelpCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der die Hilfedateien durchsucht.
		/// </summary>
		public ICommand SearchHelpCommand
		{
			get { return searchHelpCommand ?? (searchHelpCommand = new RelayCommand(SearchHelp, CanSearchHelp)); }
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob das Programm im
		/// Fehlersuchmodus ausgeführt wird.
		/// </summary>
		public bool IsDebugMode
		{
			get { return false; }
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="HelpWindowViewModel"/> Klasse.
		/// </summary>
		public HelpWindowViewModel(string path)
		{
			this.path = path;

			xamlCodes = new List<string>();
			// Stripping the extension twice removes both ".txt" and ".Help": "012.Help.txt" gives
			// "012".
			string helpId = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(path));
			HelpFile helpFile = new HelpFile(path);
			string xamlCode = helpFile.Xaml;
			xamlCodes.Add(xamlCode);
			currentXamlIndex = 0;
			Title = "Hilfe";
			// Default until Load restores a saved value.
			Zoom = 100;
		}

		/// <summary>
		/// Speichert die aktuellen Ansichtseinstellungen.
		/// </summary>
		public bool Save()
		{
			// A single key shared by all help windows.
			AppConfig.SetValue("HelpWindowView.Zoom", Zoom);
			return true;
		}

		/// <summary>
		/// Lädt die vorigen Ansichtseinstellungen.
		/// </summary>
		public bool Load()
		{
			// Null when no zoom has been saved.
			double? zoom = (double?)AppConfig.GetValue("HelpWindowView.Zoom");
			if (zoom != null)
				Zoom = zoom.Value;
			return true;
		}

		/// <summary>
		/// Ruft die vorige Seite auf.
		/// </summary>
		/// <param name="parameter"></param>
		private void GotoPrevious(object parameter)
		{
			// Enabled only by CanGotoPrevious, so the index never drops below 0.
			currentXamlIndex--;
			RaisePropertyChanged(nameof(CurrentXaml));
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob die vorige Seite aufgerufen
		/// werden kann.
		/// </summary>
		/// <param name="parameter"></param>
		private bool CanGotoPrevious(object parameter)
		{
			return currentXamlIndex > 0;
		}

		/// <summary>
		/// Ruft die nächste Seite auf.
		/// </summary>
		/// <param name="parameter"></param>
		private void GotoNext(object parameter)
		{
			// Enabled only by CanGotoNext, so the index never passes the last page.
			currentXamlIndex++;
			RaisePropertyChanged(nameof(CurrentXaml));
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob die nächste Seite aufgerufen
		/// werden kann.
		/// </summary>
		/// <param name="parameter"></param>
		private bool CanGotoNext(object parameter)
		{
			return currentXamlIndex < xamlCodes.Count - 1;
		}

		/// <summary>
		/// Ruft einen Hyperlink auf.
		/// </summary>
		/// <param name="parameter"></param>
		private void Navigate(object parameter)
		{
			RequestNavigateEventArgs e = (RequestNavigateEventArgs)parameter;
			// The raw link target is used as a help id: "012" opens "012.Help.txt".
			string navigateUri = e.Uri.OriginalString;
			NavigateTo(navigateUri);
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob ein Hyperlink aufgerufen
		/// werden kann.
		/// </summary>
		/// <param name="parameter"></param>
		private static bool CanNavigate(object parameter)
		{
			return parameter is RequestNavigateEventArgs;
		}

		/// <summary>
		/// Prints a copy, so the padding and column width set here do not change the document shown
		/// in the viewer.
		/// </summary>
		private static void Print(object parameter)
		{
			FlowDocumentScrollViewer documentViewer = (FlowDocumentScrollViewer)parameter;
			PrintDialog printDialog = new PrintDialog();
			FlowDocument originalFlowDocument = documentViewer.Document;
			FlowDocument newFlowDocument = new FlowDocument();
			CopyFlowDocument(originalFlowDocument, newFlowDocument);
			// Values are in device-independent units, in the order left, top, right, bottom.
			newFlowDocument.PagePadding = new Thickness(83.149594, 37.79527, 75.59054, 75.59054);
			IDocumentPaginatorSource paginatorSource = newFlowDocument;
			// A column as wide as the page prints the text in one column instead of several narrow
			// ones.
			newFlowDocument.ColumnWidth = paginatorSource.DocumentPaginator.PageSize.Width;
			bool? hideChecked = printDialog.ShowDialog();
			if (hideChecked == true)
				printDialog.PrintDocument(paginatorSource.DocumentPaginator, EntryAssembly.Product + " Hilfe");
		}

		/// <summary>
		/// Copies the content by saving it to a XamlPackage stream and loading it at the end of the
		/// target.
		/// </summary>
		private static void CopyFlowDocument(FlowDocument from, FlowDocument to)
		{
			TextRange textRange = new TextRange(from.ContentStart, from.ContentEnd);
			using (MemoryStream stream = new MemoryStream())
			{
				textRange.Save(stream, DataFormats.XamlPackage);
				// Rewinds so Load reads the package from its first byte.
				stream.Position = 0;
				TextRange textRangeTo = new TextRange(to.ContentEnd, to.ContentEnd);
				textRangeTo.Load(stream, DataFormats.XamlPackage);
			}
		}

		private static bool CanPrint(object parameter)
		{
			return parameter is FlowDocumentScrollViewer;
		}

		private void EditHelp(object parameter)
		{
			try
			{
				// Opens the first help file of this window with the program registered for it. The
				// window closes only if that start succeeded.
				Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
				RaiseRequestClose();
			}
			catch (Win32Exception exc)
			{
				Dialog.ShowError("Die Hilfedatei konnte nicht geöffnet werden", Strings.ErrorRetry, exc, true, false);
			}
		}

		private static bool CanEditHelp(object parameter)
		{
			return true;
		}

		private void SearchHelp(object parameter)
		{
			string parameterText = (string)parameter;
			// A non-breaking space also separates keywords.
			string[] keywords = parameterText.Split(new[] { ' ', '\u00a0', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

			string folderPath = Folder.Bin;

			if (folderPath == null)
				return;

			string[] helpFilePaths = Directory.GetFiles(Path.Combine(folderPath, "Help"), "*.Help.txt");
			StringBuilder xamlBuilder = new StringBuilder();
			List<string> resultHrefs = new List<string>();
			List<string> resultTitles = new List<string>();

			foreach (string helpFilePath in helpFilePaths)
			{
				string text = File.ReadAllText(helpFilePath);

				int foundKeywords = 0;
				foreach (string keyword in keywords)
				{
					if (text.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) >= 0)
						foundKeywords++;
				}
				// foundKeywords never exceeds the keyword count, so a file matches only when it
				// contains every keyword, ignoring case.
				if (foundKeywords >= keywords.Length)
				{
					string helpId = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(helpFilePath));
					// "000" is the results page itself and is never listed as a result.
					if (helpId == "000")
						continue;
					resultHrefs.Add(helpId);

					// A title is the text between the first "[T " and the next "]": "[T Drucken]"
					// gives "Drucken". A missing or empty title gets the placeholder.
					int titleIndex = text.IndexOf("[T ");
					string helpTitle = "<Kein Titel>";
					if (titleIndex >= 0)
					{
						int titleEndIndex = text.IndexOf("]", titleIndex);
						int titleStartIndex = titleIndex + 3;
						if (titleEndIndex > titleStartIndex)
						{
							int titleLength = titleEndIndex - titleStartIndex;
							helpTitle = text.Substring(titleStartIndex, titleLength);
						}
					}

					resultTitles.Add(helpTitle);
				}
			}

			// The results page uses the same markup as the help files.
			xamlBuilder.AppendLine("[T Suchergebnisse]");

			if (resultHrefs.Count > 0)
			{
				for (int resultIndex = 0; resultIndex < resultHrefs.Count; resultIndex++)
				{
					string href = resultHrefs[resultIndex];
					xamlBuilder.AppendLine();
					if (resultIndex > 0)
						xamlBuilder.AppendLine();
					// Each result becomes a link such as "[@012 1. Drucken]".
					xamlBuilder.AppendFormat("[@{0} {1}. {2}]", href, resultIndex + 1, resultTitles[resultIndex]);
				}
			}
			else
			{
				xamlBuilder.AppendLine();
				xamlBuilder.AppendLine("Die Suche brachte keine Ergebnisse.");
			}

			// Each search overwrites "000.Help.txt", which then opens through normal navigation
			// and so enters the history.
			File.WriteAllText(Path.Combine(Path.Combine(folderPath, "Help"), "000.Help.txt"), xamlBuilder.ToString());
			NavigateTo("000");
		}

		private static bool CanSearchHelp(object parameter)
		{
			return (parameter is string && !string.IsNullOrWhiteSpace((string)parameter));
		}

		/// <summary>
		/// Ruft die Hilfeseite mit der angegebenen Kennung auf.
		/// </summary>
		/// <param name="helpId"></param>
		private void NavigateTo(string helpId)
		{
			string folderPath = Folder.Bin;

			if (folderPath == null)
				return;

			string helpFileName = helpId + ".Help.txt";
			string helpPath = Path.Combine(folderPath, "Help");
			helpPath = Path.Combine(helpPath, helpFileName);

			// A missing file shows an error and leaves the history unchanged.
			if (!File.Exists(helpPath))
			{
				Dialog.ShowError("Der Hilfeeintrag konnte nicht aufgerufen werden", "Die im Hyperlink angegebene Hilfedatei existiert nicht.",
					null, true, false);
				return;
			}

			HelpFile helpFile = new HelpFile(helpPath);
			string xamlCode = helpFile.Xaml;

			// Forward pages are dropped on new navigation: with history A, B, C at index 0,
			// opening D gives A, D.
			if (currentXamlIndex < xamlCodes.Count - 1)
				xamlCodes.RemoveRange(currentXamlIndex + 1, xamlCodes.Count - (currentXamlIndex + 1));
			xamlCodes.Add(xamlCode);
			currentXamlIndex++;
			RaisePropertyChanged(nameof(CurrentXaml));
		}
	}
}
