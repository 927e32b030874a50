/*
 * Lets the user pick a data file in one of several registered formats, loads it into a DataTable
 * and maps its columns onto the importable student fields. The source side of the mapping is built
 * once by reflection over the Student model. Choosing a file or toggling HasHeaders runs
 * LoadDatabase. LoadDatabase refills the list of file columns, guesses assignments by name, then
 * overlays the assignments saved for the same file extension. CanProceed holds the dialog until
 * the five required fields are mapped, and Proceed stores the mapping for the next file with that
 * extension.
 */
using Jalbebex.Ttg.Data;
using Jalbebex.Ttg.Data.Transfers.DynamicDatabases;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	public sealed class DynamicTransferViewModel : ViewModelBase, IProceedControl
	{
		/// <summary>
		/// Formats kept in list order; LoadDatabase picks the first one whose filter text contains
		/// the file's extension, and GetFilterString joins all their filters.
		/// </summary>
		private readonly List<DatabaseFormat> databaseFormats;
		/// <summary>
		/// Column names of the loaded file with an empty entry first that stands for "not
		/// assigned"; the UI binds to it read-only through AvailableTargetColumns.
		/// </summary>
		private readonly ObservableCollection<string> availableTargetColumns;

		private string databasePath;
		private DataTable table;
		private ColumnMapping columnMapping;
		private ICommand chooseDatabaseCommand;
		private bool hasHeaders;

		/******************************************************************/

		public DynamicTransferViewModel()
		{
			var sourceColumns = GetSourceColumns();
			databaseFormats = new List<DatabaseFormat>();

			// The source columns stay fixed for the lifetime of the view model; only the target
			// names change as files are loaded.
			ColumnMapping = new ColumnMapping(sourceColumns);

			availableTargetColumns = new ObservableCollection<string>();
			AvailableTargetColumns = new ReadOnlyObservableCollection<string>(availableTargetColumns);
			// The empty entry exists before any file is loaded, so each mapping can show "no
			// choice"; CanProceed treats a blank target name as unassigned.
			availableTargetColumns.Add(string.Empty);

			databaseFormats.Add(new DbaseDatabase());
			databaseFormats.Add(new ExcelDatabase());
			databaseFormats.Add(new Excel2007Database());
			databaseFormats.Add(new TextDatabase());

			// This needs databaseFormats already filled, which is why it comes after the Add
			// calls; the title shows the filters separated by ", " instead of ";".
			string filter = GetFilterString().Replace(";", ", ");
			Title = "Datenübernahme aus sonstigen Datenquellen (" + filter + ")";
		}

		/******************************************************************/

		public string DatabasePath
		{
			get { return databasePath; }
			set
			{
				if (databasePath != value)
				{
					databasePath = value;
					RaisePropertyChanged("DatabasePath");
				}
			}
		}

		public DataTable Table
		{
			get { return table; }
			private set
			{
				if (table != value)
				{
					table = value;
					RaisePropertyChanged("Table");
				}
			}
		}

		public ColumnMapping ColumnMapping
		{
			get
			{
				return columnMapping;
			}
			private set
			{
				if (columnMapping != value)
				{
					columnMapping = value;
					RaisePropertyChanged("ColumnMapping");
				}
			}
		}

		public bool HasHeaders
		{
			get { return hasHeaders; }
			set
			{
				if(hasHeaders != value)
				{
					hasHeaders = value;
					RaisePropertyChanged("HasHeaders");

					// Header mode changes the column names, so a file that is already chosen is
					// loaded again and its mapping is recomputed.
					if(System.IO.File.Exists(DatabasePath))
					{
						LoadDatabase();
					}
				}
			}
		}

		public ReadOnlyObservableCollection<string> AvailableTargetColumns { get; private set; }

		/******************************************************************/

		public bool CanProceed
		{
			get
			{
				if(Table != null && Table.Rows.Count > 0)
				{
					// The required entries are found by name, and their positions index
					// TargetColumns, which relies on source and target lists being aligned by
					// position; Klasse is always present, while the other four come from Student's
					// alias attributes.
					var klasseColumn = ColumnMapping.SourceColumns.First(c => c.Name == "Klasse");
					var nachnameColumn = ColumnMapping.SourceColumns.First(c => c.Name == "Nachname");
					var vornameColumn = ColumnMapping.SourceColumns.First(c => c.Name == "Vorname");
					var gebDatumColumn = ColumnMapping.SourceColumns.First(c => c.Name == "Geburtsdatum");
					var geschlechtColumn = ColumnMapping.SourceColumns.First(c => c.Name == "Geschlecht");

					int klasseIndex = ColumnMapping.SourceColumns.IndexOf(klasseColumn);
					int nachnameIndex = ColumnMapping.SourceColumns.IndexOf(nachnameColumn);
					int vornameIndex = ColumnMapping.SourceColumns.IndexOf(vornameColumn);
					int gebDatumIndex = ColumnMapping.SourceColumns.IndexOf(gebDatumColumn);
					int geschlechtIndex = ColumnMapping.SourceColumns.IndexOf(geschlechtColumn);

					// All five required fields must point to a non-blank file column; optional
					// fields may stay unassigned.
					if (!string.IsNullOrWhiteSpace(ColumnMapping.TargetColumns[klasseIndex].Name) &&
						!string.IsNullOrWhiteSpace(ColumnMapping.TargetColumns[nachnameIndex].Name) &&
						!string.IsNullOrWhiteSpace(ColumnMapping.TargetColumns[vornameIndex].Name) &&
						!string.IsNullOrWhiteSpace(ColumnMapping.TargetColumns[gebDatumIndex].Name) &&
						!string.IsNullOrWhiteSpace(ColumnMapping.TargetColumns[geschlechtIndex].Name))
					{
						return true;
					}
				}
				return false;
			}
		}

		/******************************************************************/

		public ICommand ChooseDatabaseCommand
		{
			// The command is created on first access and cached, so bindings always get the same
			// instance.
			get { return chooseDatabaseCommand ?? (chooseDatabaseCommand = new RelayCommand(ChooseDatabase, CanChooseDatabase)); }
		}
		
		/******************************************************************/

		public bool Proceed()
		{
			// The mapping is stored before the dialog moves on, so LoadColumnAssignments can
			// restore it for the next file with the same extension.
			SaveColumnAssignments();
			return true;
		}

		/******************************************************************/

		private bool LoadDatabase()
		{
			var extension = Path.GetExtension(DatabasePath).ToLower();
			Release.Require(extension != null);

			// Matching is a case-insensitive substring test on the filter text, so the first
			// format in list order that contains the extension wins.
			var format = databaseFormats.FirstOrDefault(f => f.Filter.ToLower().Contains(extension));

			if (format == null)
			{
				return false;
			}

			// Header mode must be set on the format before Load, because it decides whether the
			// first row becomes the column names.
			format.HasHeaders = HasHeaders;
			DataTable databaseTable;
			
			if (!format.Load(DatabasePath, out databaseTable))
			{
				return false;
			}

			// The empty "unassigned" entry stays at the top, followed by the file's column names
			// in alphabetical order.
			var filteredColumns = new List<string> { string.Empty };
			filteredColumns.AddRange(databaseTable.Columns.Cast<DataColumn>().OrderBy(c => c.ColumnName).Select(c => c.ColumnName));

			// A failed load returns earlier, which leaves the previous Table and column list
			// untouched.
			Table = databaseTable;
			availableTargetColumns.Fill(filteredColumns);

			// Order matters: guessed assignments come first, then saved ones overwrite them, but
			// only where the saved column exists in this file.
			AutoAssignColumns();
			LoadColumnAssignments();

			return true;
		}

		/******************************************************************/

		private void AutoAssignColumns()
		{
			// Every available file column is compared with every source field. An optional "s_"
			// prefix is stripped, and the field name must start with what remains, ignoring case.
			// Later matches overwrite earlier ones, so the last match in list order wins. Example:
			// field "Geburtsdatum" and column "S_Geburt" give "geburt"; "geburtsdatum" starts with
			// that, so the field is mapped to "S_Geburt". A field with no match keeps its previous
			// target name.
			for(int i = 0; i < ColumnMapping.SourceColumns.Count; i++)
			{
				var sourceColumn = ColumnMapping.SourceColumns[i];
				var targetColumn = ColumnMapping.TargetColumns[i];

				string sourceColumnText = sourceColumn.Name.ToLower();

				foreach(string column in AvailableTargetColumns)
				{
					string columnText = column.ToLower();

					if (columnText.StartsWith("s_"))
						columnText = columnText.Substring(2);

					// The whitespace check skips the empty entry and a bare "s_". Either would
					// otherwise match every field, because every string starts with "".
					if(!string.IsNullOrWhiteSpace(columnText) && sourceColumnText.StartsWith(columnText))
					{
						targetColumn.Name = column;
					}
				}
			}
		}

		/******************************************************************/

		private void ShowOpenDatabaseFailureMessage()
		{
			Dialog.ShowInfo(
				"Die Datenquelle konnte nicht geöffnet werden", 
				"Möglicherweise ist die Datei beschädigt, hat ein falsches Format oder ist noch in einem anderen Programm geöffnet.", 
				"Ok",
				false);
		}

		/******************************************************************/

		private IEnumerable<Column> GetSourceColumns()
		{
			var sourceColumns = new List<Column>();
			// Klasse is not a Student property, but it is always the first source column and
			// always required.
			sourceColumns.Add(new Column(true, "Klasse"));

			var studentProperties = typeof(BusinessLogicLayer.Models.Student).GetProperties();

			foreach (var property in studentProperties)
			{
				var customAttributes = property.GetCustomAttributes(typeof(DynamicTransferAttribute), inherit: true);
				bool isDynamicTransfer = customAttributes.Any();

				// Only properties marked for dynamic transfer that also carry an alias become
				// fields; the alias text is the field name and part of the saved-settings key.
				if (isDynamicTransfer)
				{
					var aliasAttribute = (AliasAttribute)property.GetCustomAttributes(typeof(AliasAttribute), inherit: true).FirstOrDefault();

					if (aliasAttribute != null)
					{
						// Exactly these four alias names are required; together with Klasse they
						// are the five fields CanProceed checks.
						bool required = aliasAttribute.Text == "Nachname" || aliasAttribute.Text == "Vorname" || aliasAttribute.Text == "Geburtsdatum" || aliasAttribute.Text == "Geschlecht";
						sourceColumns.Add(new Column(required, aliasAttribute.Text));
					}
				}
			}
			return sourceColumns.ToArray();
		}

		/******************************************************************/

		private string GetFilterString()
		{
			var builder = new StringBuilder();

			// Joins every format's filter with ";", so filters A and B give "A;B".
			foreach (var format in databaseFormats)
			{
				if (builder.Length > 0)
				{
					builder.Append(";");
				}
				builder.Append(format.Filter);
			}

			return builder.ToString();
		}

		/******************************************************************/

		private void ChooseDatabase(object parameter)
		{
			var dialog = new OpenFileDialog()
			{
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
				CheckPathExists = true,
				CheckFileExists = true
			};

			string filter = GetFilterString();
			string extensions = filter.Replace(";", ", ");

			// One dialog entry covers all formats: the label lists them with commas, and the
			// pattern part after "|" keeps the ";" list.
			dialog.Filter = string.Format("Unterstützte Formate ({0})|{1}", extensions, filter);
			dialog.FilterIndex = 1;

			if (dialog.ShowDialog().GetValueOrDefault())
			{
				DatabasePath = dialog.FileName;
				
				// On a failed load the path and table are cleared, so HasHeaders will not try to
				// reload a file that could not be opened; then the user is told.
				if (!LoadDatabase())
				{
					DatabasePath = null;
					Table = null;
					ShowOpenDatabaseFailureMessage();
				}
			}
		}

		/******************************************************************/

		private bool CanChooseDatabase(object parameter)
		{
			return true;
		}

		/******************************************************************/

		public void LoadColumnAssignments()
		{
			// Assignments are grouped by extension: ".xlsx" becomes "Xlsx", and each field uses a
			// key such as "Xlsx.Nachname".
			var folderName = Path.GetExtension(DatabasePath).Replace(".", string.Empty);
			folderName = folderName[0].ToString().ToUpper() + folderName.Substring(1).ToLower();

			foreach (var column in ColumnMapping.SourceColumns)
			{
				int index = ColumnMapping.SourceColumns.IndexOf(column);
				string savedColumn = (string)LoadValue(folderName + "." + column.Name);

				// A saved name is applied only if the current file has that column; otherwise the
				// guess from AutoAssignColumns stays.
				if (savedColumn != null && availableTargetColumns.Contains(savedColumn))
				{
					ColumnMapping.TargetColumns[index].Name = savedColumn;
				}
			}
		}

		/******************************************************************/

		public void SaveColumnAssignments()
		{
			var folderName = Path.GetExtension(DatabasePath).Replace(".", string.Empty);
			folderName = folderName[0].ToString().ToUpper() + folderName.Substring(1).ToLower();

			foreach (var column in ColumnMapping.SourceColumns)
			{
				int index = ColumnMapping.SourceColumns.IndexOf(column);
				string folder = folderName + "." + column.Name;
				// Unassigned fields are passed too; a saved empty string matches the empty entry,
				// so a later load restores them as unassigned over any guessed match.
				SaveValue(folder, ColumnMapping.TargetColumns[index].Name);
			}
		}
	}
}
