/*
 * Opens the archive folder in the shell for one school term. It narrows to the term's subfolder
 * and then to a class subfolder when those exist. School year and term come from stored settings
 * when no class is given; otherwise they come from the class's last promotion and its term. When
 * the preview config flag is set to false, an options dialog is shown instead and nothing is
 * opened.
 */
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Text.Resources;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;

namespace Jalbebex.Ttg.Framework
{
	/// <summary>
	/// Provides access to the current archive folder.
	/// </summary>
	public static class Archive
	{
		#region Methods (1)

		/// <summary>
		/// Opens the archive main folder.
		/// </summary>
		public static void Open(
			string prefix,
			SchoolClass schoolClass = null)
		{
			Release.Validate<System.ArgumentNullException>(prefix != null);

			string schoolYear;
			int? term;
			if (schoolClass == null)
			{
				// Missing settings fall back to a placeholder school year text and to the term
				// from Promotion.GetCorrectTerm.
				schoolYear = (string)Setting.Get("SchoolYear") ?? "Unbekanntes Schuljahr";
				term = (int?)Setting.Get("Term") ?? Promotion.GetCorrectTerm();
			}
			else
			{
				schoolYear = schoolClass.GetLastPromotion().SchoolYear;
				term = schoolClass.GetClassTerm();
			}

			// A missing config value counts as enabled, so only an explicit false leads to the
			// options dialog.
			if (!((bool?)AppConfig.GetValue("Preview.Archive.IsEnabled") ?? true))
			{
				var viewModel = new ArchiveOptionsViewModel();
				var view = new ArchiveOptionsView();
				viewModel.Load();
				// Closing the child window saves the view model, whatever the dialog result.
				var childWindow = new ChildWindow(viewModel, view, Strings.Close, null, result => viewModel.Save());
				childWindow.ShowModal();
				return;
			}

			string archivePath = Folder.Archive;
			if (!System.IO.Directory.Exists(archivePath))
			{
				Engine.UI.Dialog.ShowInfo("Das Archiv ist leer");
				return;
			}

			string directory = archivePath;
			// Slashes in the school year become dashes so it can serve as a folder name; school
			// year A/B and term 2 give "A-B 2. Halbjahr".
			string termDirectory = System.IO.Path.Combine(archivePath, $"{schoolYear.Replace('/', '-')} {term}. Halbjahr");
			if (System.IO.Directory.Exists(termDirectory))
				directory = termDirectory;

			if (schoolClass != null)
			{
				// This path is nested under the term folder and is chosen only if it exists;
				// otherwise the term folder or the archive root is kept.
				string classDirectory = System.IO.Path.Combine(archivePath, $"{schoolYear.Replace('/', '-')} {term}. Halbjahr\\{prefix} Klasse {schoolClass.ClassName}");
				if (System.IO.Directory.Exists(classDirectory))
					directory = classDirectory;
			}
			Process.Start(directory);
		}

		#endregion Methods
	}
}
