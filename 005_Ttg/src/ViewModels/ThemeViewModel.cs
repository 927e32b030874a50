/*
 * Edits five theme colours that live directly in the WPF application's resource dictionary and
 * saves or loads them as named palettes. Each brush property reads its brush from
 * Application.Current.Resources under its own key. Setting one rewrites that brush together with a
 * computed foreground, a lightened variant and that variant's foreground, stores the colour
 * through AppConfig and raises change notification. The colour dialog and palette import assign
 * through these setters, so every change takes the same path. Palettes are XML files: exports and
 * deletions touch only the dynamic folder, while imports also offer the static palettes shipped
 * under MainData.
 */
using Jalbebex.Ttg.Engine.UI;

using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using Application = System.Windows.Application;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class ThemeViewModel : ViewModelBase
	{
		/// <summary>
		/// Command instances are created lazily on the first get of their property and then reused.
		/// </summary>
		private ICommand showColorDialogCommand;
		private ICommand exportPaletteCommand;
		private ICommand importPaletteCommand;
		private ICommand deletePaletteCommand;

		public ThemeViewModel()
		{
			Title = "Farbeinstellungen";
		}

		/// <summary>
		/// The resource key equals the property name, which is what lets ShowColorDialog and the
		/// palette files address each colour by name.
		/// </summary>
		public SolidColorBrush BackgroundBrush
		{
			get { return (SolidColorBrush)Application.Current.Resources["BackgroundBrush"]; }
			set
			{
				// This is a reference comparison, so a new brush with the same colour still counts
				// as a change and is rewritten and persisted.
				if (BackgroundBrush != value)
				{
					Application.Current.Resources["BackgroundBrush"] = value;
					// Four keys change per assignment; for this property they are BackgroundBrush,
					// BackgroundBrushForeground, LightBackgroundBrush and
					// LightBackgroundBrushForeground.
					Application.Current.Resources["BackgroundBrushForeground"] = JalbebexApplication.GetForegroundColor(value);

					// The lightened brush is derived from the new value before its own foreground
					// is computed from it, so the order of these lines matters.
					var lightBrush = JalbebexApplication.GetLightColor(value);
					Application.Current.Resources["LightBackgroundBrush"] = lightBrush;
					Application.Current.Resources["LightBackgroundBrushForeground"] = JalbebexApplication.GetForegroundColor(lightBrush);

					// Only the Color is stored, not the brush object.
					AppConfig.SetValue("BackgroundBrush", value.Color);
					RaisePropertyChanged("BackgroundBrush");
				}
			}
		}

		/// <summary>
		/// Same cascade as BackgroundBrush, writing the ForegroundBrush and LightForegroundBrush
		/// keys.
		/// </summary>
		public SolidColorBrush ForegroundBrush
		{
			get { return (SolidColorBrush)Application.Current.Resources["ForegroundBrush"]; }
			set
			{
				if (ForegroundBrush != value)
				{
					Application.Current.Resources["ForegroundBrush"] = value;
					Application.Current.Resources["ForegroundBrushForeground"] = JalbebexApplication.GetForegroundColor(value);

					var lightBrush = JalbebexApplication.GetLightColor(value);
					Application.Current.Resources["LightForegroundBrush"] = lightBrush;
					Application.Current.Resources["LightForegroundBrushForeground"] = JalbebexApplication.GetForegroundColor(lightBrush);

					AppConfig.SetValue("ForegroundBrush", value.Color);
					RaisePropertyChanged("ForegroundBrush");
				}
			}
		}

		/// <summary>
		/// Same cascade; the lightened variant of this brush is stored under LightLightBrush.
		/// </summary>
		public SolidColorBrush LightBrush
		{
			get { return (SolidColorBrush)Application.Current.Resources["LightBrush"]; }
			set
			{
				if (LightBrush != value)
				{
					Application.Current.Resources["LightBrush"] = value;
					Application.Current.Resources["LightBrushForeground"] = JalbebexApplication.GetForegroundColor(value);

					var lightBrush = JalbebexApplication.GetLightColor(value);
					Application.Current.Resources["LightLightBrush"] = lightBrush;
					Application.Current.Resources["LightLightBrushForeground"] = JalbebexApplication.GetForegroundColor(lightBrush);

					AppConfig.SetValue("LightBrush", value.Color);
					RaisePropertyChanged("LightBrush");
				}
			}
		}

		/// <summary>
		/// Same cascade, writing the DarkBrush and LightDarkBrush keys.
		/// </summary>
		public SolidColorBrush DarkBrush
		{
			get { return (SolidColorBrush)Application.Current.Resources["DarkBrush"]; }
			set
			{
				if (DarkBrush != value)
				{
					Application.Current.Resources["DarkBrush"] = value;
					Application.Current.Resources["DarkBrushForeground"] = JalbebexApplication.GetForegroundColor(value);

					var lightBrush = JalbebexApplication.GetLightColor(value);
					Application.Current.Resources["LightDarkBrush"] = lightBrush;
					Application.Current.Resources["LightDarkBrushForeground"] = JalbebexApplication.GetForegroundColor(lightBrush);

					AppConfig.SetValue("DarkBrush", value.Color);
					RaisePropertyChanged("DarkBrush");
				}
			}
		}

		/// <summary>
		/// Same cascade, writing the HighlightBrush and LightHighlightBrush keys.
		/// </summary>
		public SolidColorBrush HighlightBrush
		{
			get { return (SolidColorBrush)Application.Current.Resources["HighlightBrush"]; }
			set
			{
				if (HighlightBrush != value)
				{
					Application.Current.Resources["HighlightBrush"] = value;
					Application.Current.Resources["HighlightBrushForeground"] = JalbebexApplication.GetForegroundColor(value);

					var lightBrush = JalbebexApplication.GetLightColor(value);
					Application.Current.Resources["LightHighlightBrush"] = lightBrush;
					Application.Current.Resources["LightHighlightBrushForeground"] = JalbebexApplication.GetForegroundColor(lightBrush);

					AppConfig.SetValue("HighlightBrush", value.Color);
					RaisePropertyChanged("HighlightBrush");
				}
			}
		}

		#region ShowColorDialogCommand

		/// <summary>
		/// The command parameter must be the name of one of the brush properties as a string, for
		/// example "DarkBrush".
		/// </summary>
		public ICommand ShowColorDialogCommand
		{
			get { return this.showColorDialogCommand ?? (this.showColorDialogCommand = new RelayCommand(ShowColorDialog)); }
		}

		private void ShowColorDialog(object brushPropertyName)
		{
			var propertyInfo = GetType().GetProperty((string)brushPropertyName);
			// An unknown name returns without showing the dialog.
			if (propertyInfo == null)
				return;

			using (var colorDialog = new ColorDialog { FullOpen = true })
			{
				var brush = (SolidColorBrush)propertyInfo.GetValue(this, null);
				// The WPF colour is converted channel by channel, alpha included, so the dialog
				// opens on the current colour.
				colorDialog.Color = System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);

				if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					var windowsColor = colorDialog.Color;
					brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(windowsColor.A, windowsColor.R, windowsColor.G, windowsColor.B));
					// Assigning through the property runs its setter, which updates the resources,
					// the config and the bindings. Because the brush object is new, the reference
					// check in the setter always sees a change.
					propertyInfo.SetValue(this, brush, null);
				}
			}
		}

		#endregion

		#region ExportPaletteCommand

		public ICommand ExportPaletteCommand
		{
			get { return this.exportPaletteCommand ?? (this.exportPaletteCommand = new RelayCommand(ExportPalette)); }
		}

		private void ExportPalette(object parameter)
		{
			var name = string.Empty;

			// The loop prompts again after each rejected name until the user cancels or a save
			// succeeds. Because name is passed by ref, the previous entry is shown again in the
			// prompt.
			while (Dialog.InputBox("Farbzusammenstellung speichern", "Bezeichnung", ref name).IsPositive())
			{
				// For a name such as "Blau", both Blau.xml in the dynamic folder and Blau.xml
				// among the static palettes are checked, so an export cannot take a built-in
				// palette's name.
				var currentFilePath = Path.Combine(Folder.DynamicPalettes, string.Concat(name, ".xml"));
				var baseFilePath = Path.Combine(RelativeFolder.StaticPalettes, string.Concat(name, ".xml"));

				if (File.Exists(currentFilePath) || MainData.FileExists(baseFilePath))
					Dialog.ShowInfo(string.Format("Eine Zusammenstellung mit der Bezeichnung \"{0}\" existiert bereits", name), "Bitte geben Sie eine andere Bezeichnung ein.", "Ok", false);
				else if (!Engine.IO.FileSystem.IsValidPath(currentFilePath))
					Dialog.ShowInfo(string.Format("Die Bezeichnung \"{0}\" enthält ungültige Zeichen", name), "Bitte benutzen Sie nur Zeichen, die in Windows-Dateinamen zugelassen sind.", "Ok", false);
				else
				{
					// The keys match the property names, which ImportPalette reads back and casts
					// to Color.
					var palette = new XmlConfiguration(currentFilePath);
					palette["BackgroundBrush"] = BackgroundBrush.Color;
					palette["ForegroundBrush"] = ForegroundBrush.Color;
					palette["LightBrush"] = LightBrush.Color;
					palette["DarkBrush"] = DarkBrush.Color;
					palette["HighlightBrush"] = HighlightBrush.Color;
					palette.Save();

					// Leaves the loop after one successful save.
					return;
				}
			}
		}

		#endregion

		#region ImportPaletteCommand

		public ICommand ImportPaletteCommand
		{
			get { return this.importPaletteCommand ?? (this.importPaletteCommand = new RelayCommand(ImportPalette)); }
		}

		private void ImportPalette(object parameter)
		{
			// "Standard" is dropped from the dynamic names only. Static names are added only when
			// no dynamic file has the same name, so a palette already copied into the dynamic
			// folder appears once. A static "Standard" is not filtered here and can still be
			// listed.
			var paletteNames = Directory.GetFiles(Folder.DynamicPalettes, "*.xml").Select(Path.GetFileNameWithoutExtension).Where(p => p != "Standard").ToList();
			paletteNames.AddRange(MainData.GetFileList(RelativeFolder.StaticPalettes, ".xml", true).Where(f => !paletteNames.Contains(Path.GetFileNameWithoutExtension(f))).Select(Path.GetFileNameWithoutExtension));

			// With no palettes in either folder, an info message is shown and nothing changes.
			if (paletteNames.Count == 0)
			{
				var message = "Bisher wurde noch keine Farbzusammenstellung gespeichert";
				Dialog.ShowInfo(message, null, "Ok", false);
				return;
			}

			string name;
			// The names are offered in alphabetical order, and the chosen one comes back in name.
			if (Dialog.ListBox("Bitte wählen Sie eine Farbzusammenstellung aus", "Verfügbare Farbzusammenstellungen", paletteNames.OrderBy(p => p).ToArray(), out name, "Laden", "Abbrechen", null).IsPositive())
			{
				var filePath = Path.Combine(Folder.DynamicPalettes, string.Concat(name, ".xml"));
				// A static palette is first copied into the dynamic folder, so loading always
				// reads from there. Later imports use that copy, and it then shows up as
				// deletable.
				if (!File.Exists(filePath))
					MainData.CopyFile(Path.Combine(RelativeFolder.StaticPalettes, string.Concat(name, ".xml")), filePath, true);

				var palette = new XmlConfiguration(filePath);
				palette.Load();
				// Each assignment goes through its setter, so all five colours update the
				// resources and AppConfig one after another. The casts require every stored value
				// to be a Color.
				BackgroundBrush = new SolidColorBrush((System.Windows.Media.Color)palette["BackgroundBrush"]);
				ForegroundBrush = new SolidColorBrush((System.Windows.Media.Color)palette["ForegroundBrush"]);
				LightBrush = new SolidColorBrush((System.Windows.Media.Color)palette["LightBrush"]);
				DarkBrush = new SolidColorBrush((System.Windows.Media.Color)palette["DarkBrush"]);
				HighlightBrush = new SolidColorBrush((System.Windows.Media.Color)palette["HighlightBrush"]);
			}
		}

		#endregion

		#region DeletePaletteCommand

		public ICommand DeletePaletteCommand
		{
			get { return this.deletePaletteCommand ?? (this.deletePaletteCommand = new RelayCommand(DeletePalette)); }
		}

		private void DeletePalette(object parameter)
		{
			// Only top-level files in the dynamic folder are offered, minus "Standard", so static
			// palettes can never be deleted here. Deleting a copied static palette makes the
			// static one appear in the import list again.
			var paletteNames = Directory.GetFiles(Folder.DynamicPalettes, "*.xml", SearchOption.TopDirectoryOnly).Select(Path.GetFileNameWithoutExtension).Where(p => p != "Standard").ToList();

			if (paletteNames.Count == 0)
			{
				var message = "Bisher wurde noch keine Farbzusammenstellung gespeichert";
				Dialog.ShowInfo(message, null, "Ok", false);
				return;
			}

			string name;
			if (Dialog.ListBox("Wählen Sie die zu löschende Farbzusammenstellung aus", "Verfügbare Farbzusammenstellungen", paletteNames.OrderBy(p => p).ToArray(), out name, "Löschen", "Abbrechen", null).IsPositive())
			{
				var filePath = Path.Combine(Folder.DynamicPalettes, string.Concat(name, ".xml"));

				// Only IOException is caught and reported to the user; any other exception from
				// File.Delete propagates to the caller.
				try
				{
					File.Delete(filePath);
				}
				catch (IOException)
				{
					Dialog.ShowInfo("Die Farbzusammenstellungen konnte nicht gelöscht werden", "Möglicherweise befindet sich die Datei im Zugriff durch ein anderes Programm. Bitte versuchen Sie es erneut.", "Ok", false);
				}
			}
		}

		#endregion
	}
}
