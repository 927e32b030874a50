namespace Jalbebex.Ttg.ViewModels
{
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Data;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Framework;
	using Jalbebex.Ttg.Views;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows.Input;
	using System.Windows.Threading;

	public sealed class TextModulePanelViewModel : ViewModelBase, IPersistent
	{
		#region Fields (14) 

		private readonly List<TextModule> packetTextModules;
		private readonly List<TextModule> categoryTextModules;
		private ObservableCollection<string> packets;
		private ObservableCollection<string> categories;
		private ObservableCollection<string> groups;
		private ObservableCollection<TextModuleViewModel> textModules;
		private string currentPacket;
		private string currentCategory;
		private string currentGroup;
		private double previousWidth;
		private double width;
		private Boolean isMinimized;
		private ICommand minimizeCommand;
		private ICommand maximizeCommand;

		#endregion Fields 

		#region Constructors (1) 

		public TextModulePanelViewModel()
		{
			Packets = new ObservableCollection<string>();
			Categories = new ObservableCollection<string>();
			Groups = new ObservableCollection<string>();
			TextModules = new ObservableCollection<TextModuleViewModel>();
			packetTextModules = new List<TextModule>();
			categoryTextModules = new List<TextModule>();
			// Repository changes can arrive off the UI thread, so the reload is marshalled onto
			// the main window's dispatcher. During a multi-update each single change is skipped,
			// and the MultiUpdateEnded handler below reloads once at the end.
			TextModule.Repository.CollectionChanged += (s, a) =>
			{
				MainWindow.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
				{
					if (!TextModule.IsMultiUpdate)
						Load();
				}));
			};
			TextModule.MultiUpdateEnded += (s, a) =>
			{
				MainWindow.Instance.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
				{
					Load();
				}));
			};
		}

		#endregion Constructors 

		#region Events (5) 

		/// <summary>
		/// Occurs when the minimize function gets called.
		/// </summary>
		public event EventHandler BeforeMinimize;

		/// <summary>
		/// Occurs when the minimize function got called.
		/// </summary>
		public event EventHandler AfterMinimize;

		/// <summary>
		/// Occurs when the maximize function gets called.
		/// </summary>
		public event EventHandler BeforeMaximize;

		/// <summary>
		/// Occurs when the maximize function got called.
		/// </summary>
		public event EventHandler AfterMaximize;

		/// <summary>
		/// Occurs when the text module needs to be inserted.
		/// </summary>
		public event EventHandler<TextModuleEventArgs> RequestInsertTextModule;

		#endregion Events 

		#region Properties (12) 

		/// <summary>
		/// Gets the packets to show.
		/// </summary>
		public ObservableCollection<string> Packets
		{
			get
			{
				return packets;
			}
			private set
			{
				if (packets != value)
				{
					packets = value;
					this.RaisePropertyChanged("Packets");
				}
			}
		}

		/// <summary>
		/// Gets the categories to show.
		/// </summary>
		public ObservableCollection<string> Categories
		{
			get
			{
				return categories;
			}
			private set
			{
				if (categories != value)
				{
					categories = value;
					this.RaisePropertyChanged("Categories");
				}
			}
		}

		/// <summary>
		/// Gets the groups to show.
		/// </summary>
		public ObservableCollection<string> Groups
		{
			get
			{
				return groups;
			}
			private set
			{
				if (groups != value)
				{
					groups = value;
					this.RaisePropertyChanged("Groups");
				}
			}
		}

		/// <summary>
		/// Gets the text modules collection.
		/// </summary>
		public ObservableCollection<TextModuleViewModel> TextModules
		{
			get
			{
				return textModules;
			}
			private set
			{
				if (textModules != value)
				{
					textModules = value;
					this.RaisePropertyChanged("TextModules");
				}
			}
		}

		/// <summary>
		/// Gets or sets the current packet.
		/// </summary>
		public string CurrentPacket
		{
			get
			{
				return currentPacket;
			}
			set
			{
				if (currentPacket != value)
				{
					currentPacket = value;

					this.RaisePropertyChanged("CurrentPacket");

					// Only non-null changes are pushed to Active, so clearing the selection never
					// writes null back.
					if (currentPacket != null && Active.Packet != currentPacket)
					{
						Active.SetPacket(currentPacket);
					}

					packetTextModules.Clear();

					if (currentPacket != null)
					{
						// The all-packets wildcard takes every repository entry instead of
						// filtering by packet.
						packetTextModules.AddRange(currentPacket == Wildcard.AllPackets ? TextModule.Repository : TextModule.Repository.Where(t => t.Packet == currentPacket));
						Categories = new ObservableCollection<string>(packetTextModules.Select(t => t.Category).OrderBy(c => c).Distinct().OrderBy(s => s));
					}
					else
					{
						Categories.Clear();
					}

					// Resetting to null first makes the setter run again even when the same
					// category is picked, so categoryTextModules is rebuilt from the new
					// packetTextModules.
					CurrentCategory = null;

					if (currentPacket != null)
					{
						// The active category is kept when the new packet has it. Otherwise the
						// first category is used, or null when the list is empty.
						CurrentCategory = Active.Category != null && Categories.Contains(Active.Category) ? Active.Category : Categories.FirstOrDefault();
					}

				}
			}
		}

		/// <summary>
		/// Gets or sets the current category.
		/// </summary>
		public string CurrentCategory
		{
			get
			{
				return currentCategory;
			}
			set
			{
				if (currentCategory != value)
				{
					currentCategory = value;

					this.RaisePropertyChanged("CurrentCategory");

					if (currentCategory != null && Active.Category != currentCategory)
					{
						Active.SetCategory(currentCategory);
					}

					categoryTextModules.Clear();
					categoryTextModules.AddRange(currentCategory == Wildcard.AllCategories ? packetTextModules : packetTextModules.Where(t => t.Category == currentCategory));
					Groups = new ObservableCollection<string>(categoryTextModules.Select(t => t.Group).OrderBy(g => g).Distinct().OrderBy(s => s));

					// Cleared first for the same reason, so TextModules is rebuilt from the new
					// categoryTextModules even if the group name is unchanged.
					CurrentGroup = null;

					if (currentCategory != null)
					{
						// The all-groups entry is inserted after sorting so that it always heads
						// the list. It is then the fallback when Active.Group is not among the
						// groups.
						Groups.Insert(0, Wildcard.AllGroups);
						CurrentGroup = Active.Group != null && Groups.Contains(Active.Group) ? Active.Group : Groups.FirstOrDefault();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the current group.
		/// </summary>
		public string CurrentGroup
		{
			get
			{
				return currentGroup;
			}
			set
			{
				if (currentGroup != value)
				{
					currentGroup = value;

					this.RaisePropertyChanged("CurrentGroup");

					if (currentGroup != null && Active.Group != currentGroup)
					{
						Active.SetGroup(currentGroup);
					}

					// Favorites come first, then ascending numeric Number. A Number that does not
					// parse sorts as int.MaxValue, so "2", "10", "A" come out as 2, 10, A.
					TextModules = new ObservableCollection<TextModuleViewModel>(
						currentGroup == Wildcard.AllGroups ?
						 categoryTextModules.Select(t => new TextModuleViewModel(t)).OrderByDescending(t => t.IsFavorite).ThenBy(t => int.TryParse(t.Number, out int n) ? n : int.MaxValue) :
						 categoryTextModules.Where(t => t.Group == currentGroup).Select(t => new TextModuleViewModel(t)).OrderByDescending(t => t.IsFavorite).ThenBy(t => int.TryParse(t.Number, out int n) ? n : int.MaxValue));

					// Newly built view models need the current preview student as well, because
					// the PreviewStudent setter only reaches the items that existed when it ran.
					foreach (var textModule in TextModules)
						textModule.SetPreviewStudent(PreviewStudent);
				}
			}
		}

		private Student previewStudent;

		/// <summary>
		/// Gets or sets thes preview student.
		/// </summary>
		public Student PreviewStudent
		{
			get
			{
				return previewStudent;
			}
			set
			{
				if (previewStudent != value)
				{
					previewStudent = value;

					foreach (var textModule in TextModules)
						textModule.SetPreviewStudent(PreviewStudent);

					this.RaisePropertyChanged("PreviewStudent");
				}
			}
		}

		/// <summary>
		/// Gets or sets thes width
		/// </summary>
		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				// Changes of 0.0001 or less are treated as equal to avoid property-change churn
				// from floating-point noise.
				if (Math.Abs(width - value) > 0.0001)
				{
					width = value;
					this.RaisePropertyChanged("Width");
				}
			}
		}

		/// <summary>
		/// Gets weather the panel is minimized.
		/// </summary>
		public bool IsMinimized
		{
			get
			{
				return isMinimized;
			}
			private set
			{
				if (isMinimized != value)
				{
					isMinimized = value;
					this.RaisePropertyChanged("IsMinimized");
				}
			}
		}

		/// <summary>
		/// Gets the minimize command.
		/// </summary>
		public ICommand MinimizeCommand
		{
			get
			{
				// Created lazily once, so every binding gets the same command instance.
				return minimizeCommand ?? (minimizeCommand = new RelayCommand(Minimize, CanMinimize, null));
			}
		}

		/// <summary>
		/// Gets the maximize command.
		/// </summary>
		public ICommand MaximizeCommand
		{
			get
			{
				return maximizeCommand ?? (maximizeCommand = new RelayCommand(Maximize, CanMaximize, null));
			}
		}

		#endregion Properties 

		#region Methods (11) 

		/// <summary>
		/// Loads the text modules panel.
		/// </summary>
		public bool Load()
		{
			Packets = new ObservableCollection<string>(TextModule.Repository.Select(t => t.Packet).Distinct().OrderBy(p => p));
			// Nulling the packet first forces the whole packet, category and group chain to
			// rebuild from the reloaded repository, even when the packet name is the same.
			CurrentPacket = null;
			CurrentPacket = Active.Packet != null && Packets.Contains(Active.Packet) ? Active.Packet : Packets.FirstOrDefault();

			// A missing value, or one that is not a double, falls back to 480.
			previousWidth = LoadValue("TextModulePanel.PreviousWidth") as double? ?? 480;
			Width = LoadValue("TextModulePanel.CurrentWidth") as double? ?? 480;
			IsMinimized = LoadValue("TextModulePanel.IsMinimized") as bool? ?? false;

			return true;
		}

		/// <summary>
		/// Saves the current panels.
		/// </summary>
		public bool Save()
		{
			SaveValue("TextModulePanel.PreviousWidth", previousWidth);
			SaveValue("TextModulePanel.CurrentWidth", Width);
			SaveValue("TextModulePanel.IsMinimized", IsMinimized);

			return true;
		}

		/// <summary>
		/// Raises the request insert text module event.
		/// </summary>
		/// <param name="textModuleViewModel">The text module.</param>
		public void RaiseRequestInsertTextModule(TextModuleViewModel textModuleViewModel)
		{
			// Subscribers receive the underlying TextModule model, not the view model.
			RequestInsertTextModule?.Invoke(this, new TextModuleEventArgs(textModuleViewModel.TextModule));
		}

		/// <summary>
		/// Minimizes the panel.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void Minimize(object parameter)
		{
			RaiseBeforeMinimize();
			// The width must be stored before shrinking to 32, or Maximize would restore 32.
			previousWidth = Width;
			Width = 32;
			IsMinimized = true;
			RaisePropertyChanged("IsMinimized");
			RaiseAfterMinimize();
		}

		/// <summary>
		/// Determines weather the panel can be minimized.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private bool CanMinimize(object parameter)
		{
			return !IsMinimized;
		}

		/// <summary>
		/// Maximizes the panel.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private void Maximize(object parameter)
		{
			RaiseBeforeMaximize();
			Width = previousWidth;
			IsMinimized = false;
			RaisePropertyChanged("IsMinimized");
			RaiseAfterMaximize();
		}

		/// <summary>
		/// Determines weather the panel can be maximized.
		/// </summary>
		/// <param name="parameter">The parameter.</param>
		private bool CanMaximize(object parameter)
		{
			return IsMinimized;
		}

		/// <summary>
		/// Raises BeforeMinimize event.
		/// </summary>
		private void RaiseBeforeMinimize()
		{
			BeforeMinimize?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Raises AfterMinimize event.
		/// </summary>
		private void RaiseAfterMinimize()
		{
			AfterMinimize?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Raises BeforeMaximize event.
		/// </summary>
		private void RaiseBeforeMaximize()
		{
			BeforeMaximize?.Invoke(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Raises AfterMaximize event.
		/// </summary>
		private void RaiseAfterMaximize()
		{
			AfterMaximize?.Invoke(this, System.EventArgs.Empty);
		}

		#endregion Methods 
	}
}
