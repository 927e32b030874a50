using DevExpress.Xpf.PivotGrid;
using Microsoft.Win32;
using Jalbebex.Ttg.Dialogs;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Dialogs;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Jalbebex.Ttg.Views;
using DataView = DevExpress.Xpf.Grid.GridControl;
using Dialog = Jalbebex.Ttg.Engine.UI.Dialog;
using Event = Jalbebex.Ttg.Engine.Core.Event;

namespace Jalbebex.Ttg.ViewModels
{
	/// <summary>
	/// Stellt das Datenmodell für die Datenraster dar.
	/// </summary>
	public abstract class TableWorkspaceViewModel:WorkspaceViewModel,IPersistent
	{
		private string? currentView;
		private ObservableCollection<string> availableViews;
		private bool showGroupPanel;
		private ICommand? showPrintPreviewCommand;
		private ICommand? showExportCommand;
		private ICommand? showColumnOptionsCommand;
		private ICommand? selectAllRowsCommand;

		#region allgemeine Methoden
		#region ER
		/// <summary>
		/// Initialisiert die Instanz.
		/// </summary>
		protected TableWorkspaceViewModel()
		{
			// Vorhandene Layouts laden
			availableViews=new ObservableCollection<string>();
			{
				// Logischen Ordnerpfad bilden
				string typeViews=Folder.DynamicViews;
				// Folder name is the type name with "ViewModel" removed, e.g.
				// StudentGradesViewModel becomes StudentGrades. Replace drops every occurrence,
				// not only the suffix. The layout path helpers and Load build the same name.
				string directoryName=GetType().Name.Replace("ViewModel",string.Empty);
				typeViews=Path.Combine(typeViews,directoryName);

				// Ggf. nötige Ordner aus dem statischen Ordner kopieren
				if(!Directory.Exists(typeViews))
				{
					// Physischen Ordnerpfad bilden
					var staticViews=Path.Combine(RelativeFolder.StaticViews,directoryName);

					// Ordner anlegen und voll befüllen
					Directory.CreateDirectory(typeViews);
					// Copied only when the user folder is missing, so existing user layouts are
					// never overwritten. A present but empty folder gets nothing copied.
					MainData.CopyDirectory(staticViews,typeViews,true);
				}

				// Benutzeransichten bereitstellen
				AvailableViews=new ObservableCollection<string>(Directory.GetFiles(typeViews,"*.xml").Select(Path.GetFileNameWithoutExtension));
			}

			// Standardansicht erzwingen
			if(AvailableViews.Contains("Standard")==false)
			{
				// "Standard" is always offered even without a file. Loading it then does nothing,
				// since missing layout files are skipped.
				AvailableViews.Add("Standard");
			}
		}

		/// <summary>
		/// Tritt vor dem Sichern der Benutzerinformationen ein.
		/// </summary>
		public event EventHandler? BeforeSave;
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Ruft den Namen der aktuellen Benutzeransicht ab und legt diesen fest.
		/// </summary>
		public string? CurrentView
		{
			get
			{
				return currentView;
			}
			set
			{
				if(currentView!=value)
				{
					// Bisherige Ansicht sichern
					if(currentView!=null)
					{
						SaveView();
					}

					// Assigned only after SaveView, because the save path is built from
					// CurrentView and must still carry the old name.
					currentView=value;

					// Neue Ansicht laden
					if(currentView!=null)
					{
						LoadView();
					}

					RaisePropertyChanged(nameof(CurrentView));
				}
			}
		}

		/// <summary>
		/// Ruft die Liste der verfügbaren Benutzeransichten ab und legt diese fest.
		/// </summary>
		public ObservableCollection<string> AvailableViews
		{
			get
			{
				return availableViews;
			}
			set
			{
				if(availableViews!=value)
				{
					availableViews=value;
					RaisePropertyChanged(nameof(AvailableViews));
				}
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der angibt, ob die Infozeile zum Gruppieren per Drag &amp; Drop angezeigt wird, und legt diesen fest.
		/// </summary>
		public bool ShowGroupPanel
		{
			get
			{
				return showGroupPanel;
			}
			set
			{
				if(showGroupPanel!=value)
				{
					showGroupPanel=value;
					RaisePropertyChanged(nameof(ShowGroupPanel));
				}
			}
		}

		/// <summary>
		/// Ruft die Befehlskomponente zum Anzeigen der Datei in der Druckvorschau ab.
		/// </summary>
		public ICommand ShowPrintPreviewCommand
		{
			get
			{
				return showPrintPreviewCommand??=new RelayCommand(ShowPrintPreview,default,"Druckvorschau");
			}
		}

		/// <summary>
		/// Ruft die Befehlskomponente zum Speichern der Datei ab.
		/// </summary>
		public ICommand ShowExportCommand
		{
			get
			{
				return showExportCommand??=new RelayCommand(ShowExport,default,"Als Datei speichern");
			}
		}

		/// <summary>
		/// Ruft die Befehlskomponente zum Anzeigen der Spaltenoptionen ab.
		/// </summary>
		public ICommand ShowColumnOptionsCommand
		{
			get
			{
				return showColumnOptionsCommand??=new RelayCommand(ShowColumnOptions,default,"Spalten");
			}
		}

		/// <summary>
		/// Ruft die Befehlskomponente zum Anzeigen der Formatierungen ab.
		/// </summary>
		public ICommand ShowConditionManagerCommand
		{
			get
			{
				return CreateOrGetCommandWithTitle(ShowConditionManager,parameter=>parameter is DataView,"Formatierungen","ShowConditionManagerCommand");
			}
		}

		/// <summary>
		/// Ruft die Befehlskomponente zum Auswählen aller Datensätze ab.
		/// </summary>
		public ICommand SelectAllRowsCommand
		{
			get
			{
				return selectAllRowsCommand??=new RelayCommand(SelectAllRows,CanSelectAllRows,default);
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der angibt, ob die Datei geschlossen werden darf.
		/// </summary>
		public override bool CanClose
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region TableWorkspaceViewModel.Layout.cs

		/// <summary>
		/// Tritt beim Laden der Benutzeransicht ein.
		/// </summary>
		public event EventHandler<LayoutEventArgs>? RequestLoadLayout;

		/// <summary>
		/// Tritt beim Speichern der Benutzeransicht ein.
		/// </summary>
		public event EventHandler<LayoutEventArgs>? RequestSaveLayout;

		private void LoadView()
		{
			// Ansicht laden
			RaiseRequestLoadLayout();
		}

		private void SaveView()
		{
			// Ansicht sichern
			RaiseRequestSaveLayout();
		}

		private void RaiseRequestLoadLayout()
		{
			// Pfad der Benutzeransicht bilden
			var directoryName=GetType().Name.Replace("ViewModel",string.Empty);
			// The path is DynamicViews/<type folder>/<view>.xml; a null CurrentView gives ".xml".
			var layoutPath=Path.Combine(Path.Combine(Folder.DynamicViews,directoryName),CurrentView+".xml");

			// Nur vorhandene Ansichten laden
			if(File.Exists(layoutPath))
			{
				try
				{
					// Only an IOException from a handler is logged; any other exception
					// propagates.
					RequestLoadLayout?.Invoke(this,new LayoutEventArgs(layoutPath));
				}
				catch(IOException ex)
				{
					// Protokollieren
					Event.LogException(ex,true);
				}
			}
		}

		private void RaiseRequestSaveLayout()
		{
			// Pfad der Benutzeransicht bilden
			var directoryName=GetType().Name.Replace("ViewModel",string.Empty);
			var layoutPath=Path.Combine(Path.Combine(Folder.DynamicViews,directoryName),CurrentView+".xml");
			var layoutDirectory=Path.GetDirectoryName(layoutPath);
			Release.Require(layoutDirectory!=null,null);

			// Ggf. Ordner anlegen
			if(!Directory.Exists(layoutDirectory))
			{
				// Recreated here in case the folder vanished after construction.
				Directory.CreateDirectory(layoutDirectory);
			}

			RequestSaveLayout?.Invoke(this,new LayoutEventArgs(layoutPath));
		}
		#endregion

		#region PersistentViewModel.cs

		/// <summary>
		/// Sichert die Benutzerinformationen.
		/// </summary>
		/// <returns>Gibt <see langword="true"/>, wenn die Benutzerinformationen erfolgreich gesichert wurden; <see langword="false"/>, wenn ein Fehler aufgetreten ist.</returns>
		bool IPersistent.Save()
		{
			// Sichern anstoßen
			RaiseBeforeSave();

			// Benutzeransicht sichern
			if(CurrentView!=null)
			{
				SaveView();
			}

			// Aktuelle Ansicht sichern
			if(CurrentView!=null && CurrentView!="Fehlzeiten" && CurrentView!="Historienansicht")
			{
				// "Fehlzeiten" and "Historienansicht" layouts are saved but never remembered, so
				// the next start opens the previously remembered view.
				SaveValue("LastUsedView",CurrentView);
			}

			// Benutzerinformationen sichern
			Save();

			// Datei gesichert
			RaiseSaving();
			return true;
		}

		/// <summary>
		/// Lädt die Benutzerinformationen.
		/// </summary>
		/// <returns>Gibt <see langword="true"/>, wenn die Benutzerinformationen erfolgreich geladen wurden; <see langword="false"/>, wenn ein Fehler aufgetreten ist.</returns>
		bool IPersistent.Load()
		{
			// Aktuelle Ansicht laden und prüfen
			if(CurrentView==null)
			{
				// Logischen und physischen Ordnerpfad bilden
				var directoryName=GetType().Name.Replace("ViewModel",string.Empty);
				{
					// Assigned to the field so the setter doesn't run. The setter would load the
					// remembered view and then load "Standard" again if the fallback applies.
					currentView=(string?)LoadValue("LastUsedView");
					currentView??="Standard";

					// Standardansicht laden und ggf. für nichtvorhandene zum Standard wechseln
					if(File.Exists(Path.Combine(Path.Combine(Folder.DynamicViews,directoryName),CurrentView+".xml"))==false)
					{
						// A remembered view whose file was deleted falls back to "Standard".
						currentView="Standard";
					}
				}

				// Benutzeransicht laden
				LoadView();
			}

			// Laden anstoßen
			RaiseLoading();

			// Benutzerinformationen laden
			Load();

			// Datei geladen
			RaiseLoaded();
			return true;
		}

		/// <summary>
		/// Sichert die Benutzerinformationen.
		/// </summary>
		protected virtual void Save()
		{
			// Vorgang abschließen
			return;
		}

		/// <summary>
		/// Lädt die Benutzerinformationen.
		/// </summary>
		protected virtual void Load()
		{
			// Vorgang abschließen
			return;
		}

		/// <summary>
		/// Tritt beim Sichern der Benutzerinformationen ein.
		/// </summary>
		public event EventHandler? Saving;

		/// <summary>
		/// Tritt beim Laden der Benutzerinformationen ein.
		/// </summary>
		public event EventHandler? Loading;

		/// <summary>
		/// Tritt nach dem Laden der Benutzerinformationen ein.
		/// </summary>
		public event EventHandler? Loaded;

		/// <summary>
		/// Tritt ein, bevor die Datenansicht aktualisiert wird.
		/// </summary>
		public event EventHandler? DataUpdatingStarted;

		/// <summary>
		/// Tritt ein, nachdem die Datenansicht aktualisiert wurde.
		/// </summary>
		public event EventHandler? DataUpdatingCompleted;

		private void RaiseBeforeSave()
		{
			BeforeSave?.Invoke(this,EventArgs.Empty);
		}

		private void RaiseSaving()
		{
			Saving?.Invoke(this,EventArgs.Empty);
		}

		private void RaiseLoading()
		{
			Loading?.Invoke(this,EventArgs.Empty);
		}

		private void RaiseLoaded()
		{
			Loaded?.Invoke(this,EventArgs.Empty);
		}
		#endregion

		#region TablesWorkspaceViewModel.Tools.cs
		/// <summary>
		/// Prints through PrintTool instead of the base preview model; PrintingSystem is expected
		/// to be set.
		/// </summary>
		public class WorkaroundLinkPreviewModel:DevExpress.Xpf.Printing.LinkPreviewModel
		{
			#region ER

			public WorkaroundLinkPreviewModel(DevExpress.Xpf.Printing.LinkBase? link): base(link)
			{
			}
			#endregion
			#region PrintingSystemPreviewModel
			protected override void Print(object parameter)
			{
				using var printTool=new DevExpress.XtraPrinting.PrintTool(PrintingSystem!);
				printTool.PrintDialog();
			}

			protected override void PrintDirect(object parameter)
			{
				using var pt=new DevExpress.XtraPrinting.PrintTool(PrintingSystem!);
				pt.Print(); // Only the default printer
			}
			#endregion
		}
		#endregion
		#endregion

		#region Row methods

		/// <summary>
		/// Prüft, ob alle Zeilen markiert werden dürfen.
		/// </summary>
		/// <param name="parameter">Der Parameter muss dem <see cref="object"/>-Typ entsprechen.</param>
		/// <returns>Gibt <see langword="true"/>, wenn alle Zeilen markiert werden dürfen; andernfalls; <see langword="false"/>.</returns>
		private bool CanSelectAllRows(object? parameter)
		{
			return parameter is DataView;
		}

		/// <summary>
		/// Markiert alle Zeilen.
		/// </summary>
		/// <param name="parameter">Der Parameter muss dem <see cref="DataView"/>-Typ entsprechen.</param>
		private void SelectAllRows(object? parameter)
		{
			((DataView)parameter!).View.SelectAll();
		}
		#endregion

		#region TablesWorkspaceViewModel.Dialogs.cs
		private void ShowColumnOptions(object? parameter)
		{
			var gridControl=(DataView)parameter!;
			var columnsViewModel=new ColumnOptionsViewModel(this,gridControl);
			var columnsView=new ColumnOptionsView();
			var dialog=new ChildWindow(columnsViewModel,columnsView,Strings.Close);
			dialog.ShowModal();
		}

		private async void ShowConditionManager(object? parameter)
		{
			var gridControl=(DataView)parameter!;
			var viewModel=new ConditionManagerViewModel(gridControl);
			var view=new ConditionManagerView();

			if(await ChildDialog.ShowAsync(viewModel,view,Strings.Close))
			{
				// Aktuelle Bedingungen löschen und neu bedingungen laden
				var gridView=(DevExpress.Xpf.Grid.TableView)gridControl.View;
				{
					// Completion is raised in finally, so listeners get it even if building a
					// condition throws.
					try
					{
						// Aktualisierung anstoßen
						RaiseDataUpdateStarted();

						// Aktuelle Bedingungen entfernen
						gridView.FormatConditions.Clear();

						// Aktive Bedingungen hinzufügen
						foreach(var condition in viewModel.Conditions)
						{
							// Inactive conditions are not put back on the grid.
							if(condition.IsActive)
							{
								var devExpressCondition=condition.ToDevExpressCondition(gridControl);
								gridView.FormatConditions.Add(devExpressCondition);
							}
						}
					}
					finally
					{
						// Bitte auf die aktualisierte Bedingungen reagieren
						RaiseDataUpdateCompleted();
					}
				}

				if(this is StudentGradesViewModel)
				{
					if(gridView.FormatConditions.Count>0)
					{
						var optionsViewModel=new OptionsViewModel<StudentGradesViewModel>();
						{
							optionsViewModel.AddOption("IsCellColorsEnabled","Zellen einfärben",true);
							optionsViewModel.Load();

							// An unset option counts as enabled, matching the default of true
							// registered above.
							if(optionsViewModel["IsCellColorsEnabled"] is null or true)
							{
								// Ansicht sichern
								Save();

								// Grundeintellungen aktualisieren
								SwitchWorkspace(default);
								// Switched away from this workspace before the option is changed
								// and back afterwards, so the reload below reads the stored false.
								optionsViewModel["IsCellColorsEnabled"]=false;
								optionsViewModel.Save();

								// Erneut die aktuelle Ansicht laden
								SwitchWorkspace(this);
								Load();
							}
						}
					}
				}
			}
		}
		#endregion

		#region TablesWorkspaceViewModel.Tools.cs
		/// <summary>
		/// Zeigt das Druckfenster an.
		/// </summary>
		protected virtual void ShowPrintPreview(object? parameter)
		{
			PrintPreview(parameter);
		}

		/// <summary>
		/// Meldet, dass die Datenansicht gleich aktualisiert wird.
		/// </summary>
		protected void RaiseDataUpdateStarted()
		{
			DataUpdatingStarted?.Invoke(this,EventArgs.Empty);
		}

		/// <summary>
		/// Meldet, dass die Datenansicht aktualisiert wurde.
		/// </summary>
		protected void RaiseDataUpdateCompleted()
		{
			DataUpdatingCompleted?.Invoke(this,EventArgs.Empty);
		}

		private void ShowExport(object? parameter)
		{
			// The workspace title becomes the suggested file name.
			PrintPreview(parameter,Title,true);
		}

		private void PrintPreview(object? parameter, string? fileNameWithoutExtension=default, bool isExport=false)
		{
			// Parameter prüfen
			if(parameter==null)
			{
				// A null parameter does nothing. Any other parameter that is not a pivot grid is
				// treated as a GridControl.
				return;
			}

			// Druckbaren Inhalt feststellen
			var gridControl=parameter as DataView;
			var pivotGridControl=parameter as DevExpress.Xpf.PivotGrid.PivotGridControl;
			DevExpress.Xpf.Printing.IPrintableControl printableControl;
			{
				if(pivotGridControl!=null)
				{
					printableControl=pivotGridControl;
				}
				else
				{
					// Die Breite daran hindern alle Breiten zu erhöhen
					var tableView=(DevExpress.Xpf.Grid.TableView)gridControl!.View;
					// This stays set on the live view after printing.
					tableView.PrintAutoWidth=false;

					// Nachdem DevExpress' Methode unzulässigerweise Speicher freigibt, der die Methode aufruft,
					// kann nicht das Datenraster selbst gedruckt werden, sondern nur dessen View.
					// Die Ansicht muss lediglich die Schnittstelle implementieren.
					printableControl=tableView;
				}
			}

			// Bericht festlegen
			DevExpress.Xpf.Printing.PrintableControlLink printableControlLink=new DevExpress.Xpf.Printing.PrintableControlLink(printableControl);
			{
				// Kopf- und Fußbereich festlegen
				printableControlLink.PageHeaderData=this;
				// Both templates must be resources reachable from the main window; FindResource
				// throws if a key is not found.
				printableControlLink.PageHeaderTemplate=(DataTemplate)Application.Current.MainWindow.FindResource("PageHeaderTemplate");
				printableControlLink.PageFooterTemplate=(DataTemplate)Application.Current.MainWindow.FindResource("PageFooterTemplate");

				// Seitenumbruch zulassen
				printableControlLink.VerticalContentSplitting=DevExpress.XtraPrinting.VerticalContentSplitting.Smart;
			}

			if(isExport)
			{
				// Exportformat auswählen
				var actions=new string[]
				{
					"CSV"
					,"HTML"
					,"MHT"
					,"PDF"
					,"PNG"
					,"RTF"
					,"TXT"
					,"XLS"
					,"XLSX"
					,"XPS"
				};

				// Only a result of 0 proceeds; action is then used as non-null.
				if(Dialog.ListBox<string>("Als Datei speichern","Verfügbare Dateiformate",actions,out string? action,"Speichern","Nicht speichern",null)==0)
				{
					// Zieldatei auswählen
					SaveFileDialog fileDialog=new SaveFileDialog();
					{
						// The extension is the lower-cased format name: PNG gives ".png" and the
						// filter "PNG-Dateien (*.png)|*.png".
						var extension=action!.ToLower();
						fileDialog.DefaultExt="."+extension;
						fileDialog.Filter=action+"-Dateien (*."+extension+")|*."+extension;
						fileDialog.FilterIndex=1;
						{
							if(fileNameWithoutExtension!=null)
							{
								fileDialog.FileName=fileNameWithoutExtension;
							}
						}
					}

					if(fileDialog.ShowDialog()!=true)
					{
						return;
					}

					// Verarbeitung anzeigen
					using(new WaitDialog("Die Datei wird erstellt...",null,true))
					{
						// The document is built once, after the file dialog, for every format.
						printableControlLink.CreateDocument(false);
					}

					// Dokument speichern
					try
					{
						// Independent checks; exactly one matches because action comes from the
						// fixed list.
						if(action=="CSV")
						{
							printableControlLink.ExportToCsv(fileDialog.FileName);
						}
						if(action=="HTML")
						{
							printableControlLink.ExportToHtml(fileDialog.FileName);
						}
						if(action=="MHT")
						{
							printableControlLink.ExportToMht(fileDialog.FileName);
						}
						if(action=="PDF")
						{
							printableControlLink.ExportToPdf(fileDialog.FileName);
						}
						if(action=="PNG")
						{
							printableControlLink.ExportToImage(fileDialog.FileName);
						}
						if(action=="RTF")
						{
							printableControlLink.ExportToRtf(fileDialog.FileName);
						}
						if(action=="TXT")
						{
							printableControlLink.ExportToText(fileDialog.FileName);
						}
						if(action=="XLS")
						{
							printableControlLink.ExportToXls(fileDialog.FileName);
						}
						if(action=="XLSX")
						{
							printableControlLink.ExportToXlsx(fileDialog.FileName);
						}
						if(action=="XPS")
						{
							printableControlLink.ExportToXps(fileDialog.FileName,new DevExpress.XtraPrinting.XpsExportOptions());
						}
					}
					catch(IOException ex)
					{
						// Protokollieren
						Event.LogException(ex,true);

						// Hinweis anzeigen
						Dialog.ShowError("Die Datei konnte nicht gespeichert werden","Möglicherweise wird der Vorgang durch ein anderes Programm blockiert.",null,true,false);
						// After a failed save, the user is not asked to open the file.
						return;
					}

					// Datei anzeigen
					if(Dialog.ShowQuestion("Möchten Sie die Datei jetzt öffnen?",null,"Öffnen","Nicht öffnen",false))
					{
						try
						{
							// UseShellExecute opens the file with its associated program; without
							// it a document path cannot be started.
							Process.Start(new ProcessStartInfo(fileDialog.FileName) { UseShellExecute = true });
						}
						catch(System.ComponentModel.Win32Exception)
						{
							// Hinweis anzeigen
							Dialog.ShowError("Die Datei konnte nicht automatisch geöffnet werden","Möglicherweise ist für das Dateiformat kein Standardprogramm definiert oder die Datei befindet sich im Zugriff durch ein anderes Programm.",null,true,false);
						}
					}
				}
			}
			else
			{
				PrintPreviewWindow.ShowPreview(printableControlLink,null);
			}
		}
		#endregion
	}
}
