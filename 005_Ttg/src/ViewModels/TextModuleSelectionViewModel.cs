/*
 * Lets the user pick a text module by narrowing a repository through three cascading choices:
 * packet, then category, then group. Setting CurrentPacket rebuilds the packet's module list and
 * category choices and then picks a category. That choice rebuilds the group choices and picks a
 * group, which fills TextModules, and every change to TextModules reapplies the search text into
 * FilteredTextModules. Each choice is also written to Data.Active, and the constructors start from
 * there. DataUpdatingStarted and DataUpdatingCompleted bracket each level, so one packet change
 * raises nested pairs of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Engine.UI;
using DevExpress.XtraGrid;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class TextModuleSelectionViewModel : ViewModelBase
	{
		#region Events

		public event EventHandler DataUpdatingStarted;

		public event EventHandler DataUpdatingCompleted;

		#endregion

		#region Fields

		/// <summary>
		/// Split point in TargetRating.Current used by TargetPreText and TargetPostText; it stays
		/// zero when no rating is given.
		/// </summary>
		private readonly int caretIndex;
		private readonly Subject targetSubject;
		private readonly List<TableWorkspaceColumn> columns;
		/// <summary>
		/// Sorted modules of the current packet; the category setter filters these into
		/// categoryTextModules, and the group setter filters those into textModules.
		/// </summary>
		private readonly List<TextModule> packetTextModules;
		private readonly List<TextModule> categoryTextModules;
		private readonly ObservableCollection<string> categories;
		private readonly ObservableCollection<string> groups;
		private readonly ObservableCollection<TextModule> textModules;
		private string currentPacket;
		private string currentCategory;
		private string currentGroup;
		private TextModule currentTextModule;
		private string searchText;
		private ICommand closeCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Only this constructor selects the packet inside the private constructor. The others pass
		/// false so that TargetRating or targetSubject is set first, because the packet setter
		/// reads them to choose the category.
		/// </summary>
		public TextModuleSelectionViewModel() : this(true) { }

		public TextModuleSelectionViewModel(Rating targetRating, int caretIndex) : this(false)
		{
			Release.Validate<ArgumentOutOfRangeException>(caretIndex >= 0);
			TargetRating = targetRating;
			this.caretIndex = caretIndex;

			// Prefers the last active packet if the repository still has it, otherwise the first
			// one. With an empty repository this is null, which equals the current value, so the
			// setter does nothing.
			this.CurrentPacket = ((((Data.Active.Packet != null) && Packets.Contains(Data.Active.Packet)) ? Data.Active.Packet : Packets.FirstOrDefault()));
		}

		public TextModuleSelectionViewModel(Subject targetSubject) : this(false)
		{
			Release.Validate<ArgumentNullException>(targetSubject != null);
			this.targetSubject = targetSubject;

			this.CurrentPacket = ((((Data.Active.Packet != null) && Packets.Contains(Data.Active.Packet)) ? Data.Active.Packet : Packets.FirstOrDefault()));
		}

		private TextModuleSelectionViewModel(bool setCurrentPacket)
		{
			// Distinct packet names, sorted, read from the repository once when the instance is
			// built.
			this.Packets = (new ReadOnlyCollection<string>((IList<string>)((from p in TextModule.Repository
																			  select p.Packet).Distinct().OrderBy((p) => p).ToList())));
			this.packetTextModules = new List<TextModule>();
			this.categoryTextModules = new List<TextModule>();
			this.categories = new ObservableCollection<string>();
			this.groups = new ObservableCollection<string>();
			this.Categories = new ReadOnlyObservableCollection<string>(categories);
			this.Groups = new ReadOnlyObservableCollection<string>(groups);
			this.textModules = new ObservableCollection<TextModule>();
			this.FilteredTextModules = new ObservableCollection<TextModule>();
			this.TextModules = new ReadOnlyObservableCollection<TextModule>(textModules);
			// Every refill of textModules reruns the search filter, so FilteredTextModules follows
			// group changes without the group setter calling the filter itself.
			this.textModules.CollectionChanged += (object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs a) => FilterTextModules();
			this.Title = "Textbaustein auswählen";
			this.columns = (new List<TableWorkspaceColumn>() {
					new TableWorkspaceColumn(TableWorkspaceColumn.SettingsType.RowHandle){ FieldName = "RowHandle" },
					new TableWorkspaceColumn(TableWorkspaceColumn.SettingsType.ReadOnly){ FieldName="Number", Header="Nr.", SortMode = ColumnSortMode.Value, VisibleIndex = 2 },
					new TableWorkspaceColumn(TableWorkspaceColumn.SettingsType.ReadOnlyTextBox){ FieldName="Text", Header=Strings.Text, VisibleIndex = 3 },
					new TableWorkspaceColumn(TableWorkspaceColumn.SettingsType.ReadOnlyTextBox){ FieldName="Usage", Header="TB-Info", VisibleIndex = 4 },
					new TableWorkspaceColumn(TableWorkspaceColumn.SettingsType.Star){ FieldName="IsFavorite", Header="Favorit" }
				});
			this.Columns = new ReadOnlyCollection<TableWorkspaceColumn>((IList<TableWorkspaceColumn>)this.columns);

			if(setCurrentPacket)
				this.CurrentPacket = ((((Data.Active.Packet != null) && Packets.Contains(Data.Active.Packet)) ? Data.Active.Packet : Packets.FirstOrDefault()));
		}

		#endregion

		#region Properties

		public ObservableCollection<TextModule> FilteredTextModules { get; private set; }

		public ReadOnlyCollection<TableWorkspaceColumn> Columns { get; private set; }

		public Rating TargetRating { get; private set; }

		public string CurrentPacket
		{
			get { return currentPacket; }
			set
			{
				if(currentPacket != value)
				{
					try
					{
						// The finally block raises the completed event even if a later step
						// throws, so the two events always come in pairs.
						RaiseDateUpdateStarted();
						currentPacket = value;
						RaisePropertyChanged("CurrentPacket");

						if(Data.Active.Packet != currentPacket)
							Data.Active.SetPacket(currentPacket);

						packetTextModules.Clear();
						packetTextModules.AddRange((from t in TextModule.Repository where t.Packet == currentPacket select t).Sort());
						// Resetting to null first makes the assignment below a real change even
						// when both packets share a category name. For example, switching from
						// packet A to B, where both have category "X": without the reset, setting
						// "X" again would be ignored and the groups would still come from A.
						this.CurrentCategory = null;
						categories.Fill((from t in packetTextModules select t.Category).OrderBy((g) => g).Distinct());

						// Category priority is the target rating's subject title, then the target
						// subject's title, then the last active category, and finally the first
						// category of the packet.
						var category = ((this.TargetRating != null) ? this.TargetRating.Subject.Title : ((this.targetSubject != null) ? this.targetSubject.Title : null));
						if((category != null) && categories.Contains(category))
							this.CurrentCategory = category;
						else
							this.CurrentCategory = (((Data.Active.Category != null) && categories.Contains(Data.Active.Category)) ? Data.Active.Category : categories.FirstOrDefault());
					}
					finally { RaiseDateUpdateCompleted(); }
				}
			}
		}

		public string CurrentCategory
		{
			get { return currentCategory; }
			set
			{
				if(currentCategory != value)
				{
					try
					{
						RaiseDateUpdateStarted();
						currentCategory = value;
						RaisePropertyChanged("CurrentCategory");

						// Skipping null keeps the remembered Data.Active.Category when the packet
						// setter resets the category, so that setter can still fall back to it.
						if((currentCategory != null) && (Data.Active.Category != currentCategory))
							Data.Active.SetCategory(currentCategory);

						categoryTextModules.Clear();
						categoryTextModules.AddRange(from t in packetTextModules where t.Category == currentCategory select t);
						// Same reset as in the packet setter, so the group below is reapplied and
						// textModules is refilled even if the group name is unchanged.
						this.CurrentGroup = null;
						groups.Fill((from t in categoryTextModules select t.Group).OrderBy((g) => g).Distinct());
						this.CurrentGroup = (((Data.Active.Group != null) && groups.Contains(Data.Active.Group)) ? Data.Active.Group : groups.FirstOrDefault());
					}
					finally { RaiseDateUpdateCompleted(); }
				}
			}
		}

		public string CurrentGroup
		{
			get { return currentGroup; }
			set
			{
				if(currentGroup != value)
				{
					try
					{
						RaiseDateUpdateStarted();
						currentGroup = value;
						RaisePropertyChanged("CurrentGroup");

						if((currentGroup != null) && (Data.Active.Group != currentGroup))
							Data.Active.SetGroup(currentGroup);

						// Refilling textModules triggers the CollectionChanged handler, which
						// updates FilteredTextModules.
						textModules.Fill(from t in categoryTextModules where t.Group == currentGroup select t);
					}
					finally { RaiseDateUpdateCompleted(); }
				}
			}
		}

		/// <summary>
		/// Changing the selected module raises no update events, because nothing is reloaded.
		/// </summary>
		public TextModule CurrentTextModule
		{
			get { return currentTextModule; }
			set
			{
				if(currentTextModule != value)
				{
					currentTextModule = value;
					RaisePropertyChanged("CurrentTextModule");
				}
			}
		}

		public string TargetPreText
		{
			get
			{
				// With Current "abcdef" and caretIndex 2, this gives "ab" and TargetPostText gives
				// "cdef". A null or empty rating text gives an empty string for both.
				if((TargetRating == null) || string.IsNullOrEmpty(TargetRating.Current))
					return string.Empty;
				else return TargetRating.Current.Substring(0, caretIndex);
			}
		}

		public string TargetPostText
		{
			get
			{
				if((TargetRating == null) || string.IsNullOrEmpty(TargetRating.Current))
					return string.Empty;
				else return TargetRating.Current.Substring(caretIndex);
			}
		}

		public string SearchText
		{
			get { return searchText; }
			set
			{
				if(searchText != value)
				{
					searchText = value;
					RaisePropertyChanged("SearchText");
					// Changing the search text reapplies the filter at once to the modules of the
					// current group.
					FilterTextModules();
				}
			}
		}

		public ReadOnlyCollection<string> Packets { get; private set; }

		public ReadOnlyObservableCollection<string> Categories { get; private set; }

		public ReadOnlyObservableCollection<string> Groups { get; private set; }

		public ReadOnlyObservableCollection<TextModule> TextModules { get; private set; }

		#endregion

		#region Commands

		public ICommand CloseCommand
		{
			get
			{
				// The command is created on first access and reused. Executing it calls
				// RaiseRequestClose(true) and ignores the parameter.
				return closeCommand ?? (closeCommand = new RelayCommand((p) => RaiseRequestClose(true)));
			}
		}

		#endregion

		#region Methods

		private void FilterTextModules()
		{
			// Null, empty or whitespace-only search text shows all modules. Otherwise a module
			// matches if its number, text or usage contains the text, case-sensitive. For example,
			// "12" matches number 312 or a text containing "12".
			var filteredTextModules = string.IsNullOrWhiteSpace(searchText) ? TextModules
				: TextModules.Where(t => (t.Number.HasValue && (t.Number.ToString().IndexOf(searchText) >= 0))
					|| ((t.Text != null) && (t.Text.IndexOf(searchText) >= 0))
					|| ((t.Usage != null) && (t.Usage.IndexOf(searchText) >= 0)));
			FilteredTextModules.Fill(filteredTextModules);
		}

		private void RaiseDateUpdateStarted()
		{
			// Copying the delegate to a local first means that if a handler unsubscribes between
			// the null check and the call, the call still has a delegate to invoke.
			var handler = DataUpdatingStarted;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		private void RaiseDateUpdateCompleted()
		{
			var handler = DataUpdatingCompleted;
			if(handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion
	}
}
