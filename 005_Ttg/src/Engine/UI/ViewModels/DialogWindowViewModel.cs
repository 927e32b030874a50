using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
	/// <summary>
	/// Stellt die Benutzeroberfläche für die gemeinsame Darstellung von
	/// <see cref="Views.InputBox"/> und <see cref="Views.ListBox"/>
	/// bereit.
	/// </summary>
	public sealed class DialogWindowViewModel : ViewModelBase
	{
		/// <summary>
		/// Enthält den View-Model.
		/// </summary>
		private readonly ViewModelBase viewModel;

		/// <summary>
		///  Enthält die Benutzeroberfläche, die im View-Model angezeigt wird.
		/// </summary>
		private UserControl view;

		/// <summary>
		///  Zeigt die Benutzeroberfläche im View-Model an.
		/// </summary>
		public UserControl View
		{
			get { return view; }
			set
			{
				if (view != value)
				{
					view = value;
					RaisePropertyChanged(nameof(View));
				}
			}
		}

		/// <summary>
		/// Each factory sets at most one of these icon flags. Create sets none.
		/// </summary>
		public bool IsError { get; private set; }

		public bool IsStop { get; private set; }

		public bool IsWarning { get; private set; }

		public bool IsQuestion { get; private set; }

		public bool IsInformation { get; private set; }

		/// <summary>
		/// Enthält den Text für die positive Schaltfläche.
		/// </summary>
		private string positiveButtonText;

		/// <summary>
		/// Ruft den Text für die positive Schaltfläche ab oder legt diesen
		/// fest.
		/// </summary>
		public string PositiveButtonText
		{
			get { return positiveButtonText; }
			set
			{
				if (positiveButtonText != value)
				{
					positiveButtonText = value;
					RaisePropertyChanged(nameof(PositiveButtonText));
				}
			}
		}

		/// <summary>
		/// Enthält den Text für die negative Schaltfläche.
		/// </summary>
		private string negativeButtonText;

		/// <summary>
		/// Ruft den Text für die negative Schaltfläche ab oder legt diesen
		/// fest.
		/// </summary>
		public string NegativeButtonText
		{
			get { return negativeButtonText; }
			set
			{
				if (negativeButtonText != value)
				{
					negativeButtonText = value;
					RaisePropertyChanged(nameof(NegativeButtonText));
				}
			}
		}

		/// <summary>
		/// Enthält den Text für die neutrale Schaltfläche.
		/// </summary>
		private string neutralButtonText;

		/// <summary>
		/// Ruft den Text für die neutrale Schaltfläche ab oder legt diesen
		/// fest.
		/// </summary>
		public string NeutralButtonText
		{
			get { return neutralButtonText; }
			set
			{
				if (neutralButtonText != value)
				{
					neutralButtonText = value;
					RaisePropertyChanged(nameof(NeutralButtonText));
				}
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der anzeigt, ob diser View-Model geschlossen
		/// werden kann.
		/// </summary>
		public bool CanClose
		{
			get
			{
				// A wrapped view-model that is not IClosable never blocks closing.
				if (viewModel is IClosable)
					return ((IClosable)viewModel).CanClose;
				else
					return true;
			}
		}

		public Visibility PositiveButtonVisibility
		{
			get
			{
				// Only null hides the button. An empty text still shows it.
				if (positiveButtonText == null)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public Visibility NegativeButtonVisibility
		{
			get
			{
				if (negativeButtonText == null)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public Visibility NeutralButtonVisibility
		{
			get
			{
				if (neutralButtonText == null)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Ruft den Dialogwert ab, der beim Drücken einer Schaltfläche
		/// gesetzt wird.
		/// </summary>
		public DialogResult Result { get; private set; }

		/// <summary>
		/// Stellt einen Befehl bereit, der auf das Drücken einer Schaltfläche
		/// reagiert.
		/// </summary>
		private ICommand buttonClickCommand;

		/// <summary>
		/// Ruft einen Befehl ab, der auf das Drücken einer Schaltfläche
		/// reagiert.
		/// </summary>
		public ICommand ButtonClickCommand
		{
			get { return buttonClickCommand ?? (buttonClickCommand = new RelayCommand(ButtonClick)); }
		}

		/// <summary>
		/// Setzt den Dialogwert und schließt den Dialog.
		/// </summary>
		/// <param name="param"></param>
		private void ButtonClick(object param)
		{
			// Every result except Negative is refused while the wrapped view-model reports an
			// error, so cancelling always works, even with invalid input. param must be a boxed
			// DialogResult, otherwise the cast throws.
			if ((DialogResult)param != DialogResult.Negative && viewModel.Error != null)
				return;

			Result = (DialogResult)param;
			RaiseRequestClose();
		}

		/// <summary>
		/// Initialisiert eine neue Instanz der
		/// <see cref="DialogWindowViewModel"/> Klasse.
		/// </summary>
		private DialogWindowViewModel([NotNull] ViewModelBase viewModel, [NotNull] UserControl view,
			[NotNull] string positiveButtonText, string negativeButtonText = null,
			string neutralButtonText = null)
		{
			Release.Validate<ArgumentNullException>(viewModel != null);
			Release.Validate<ArgumentNullException>(view != null);
			Release.Validate<ArgumentNullException>(positiveButtonText != null);

			this.viewModel = viewModel;
			this.view = view;
			this.positiveButtonText = positiveButtonText;
			this.negativeButtonText = negativeButtonText;
			this.neutralButtonText = neutralButtonText;

			// Forwards CanClose changes of the wrapped view-model, so bindings to this CanClose
			// are refreshed. The handler stays attached to the wrapped view-model.
			if (this.viewModel is IClosable)
				this.viewModel.PropertyChanged += delegate (object s, PropertyChangedEventArgs e)
				{
					if (e.PropertyName == nameof(CanClose))
						RaisePropertyChanged(nameof(CanClose));
				};

			Title = EntryAssembly.Product;
		}

		/// <summary>
		/// Erstellt eine neue Instanz der
		/// <see cref="DialogWindowViewModel"/> Klasse für eine Fehlermeldung.
		/// </summary>
		public static DialogWindowViewModel CreateError(ViewModelBase viewModel,
			UserControl view, string positiveButtonText)
		{
			// Error, stop and info dialogs show only the positive button. No factory sets a
			// neutral button.
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, null, null) { IsError = true };
		}

		public static DialogWindowViewModel CreateStop(ViewModelBase viewModel,
			UserControl view, string positiveButtonText)
		{
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, null, null) { IsStop = true };
		}

		public static DialogWindowViewModel CreateWarning(ViewModelBase viewModel,
			UserControl view, string positiveButtonText, string negativeButtonText = null)
		{
			// The negative button appears only if a text is passed.
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, negativeButtonText, null) { IsWarning = true };
		}

		public static DialogWindowViewModel CreateQuestion(ViewModelBase viewModel,
			UserControl view, string positiveButtonText, string negativeButtonText)
		{
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, negativeButtonText, null) { IsQuestion = true };
		}

		public static DialogWindowViewModel CreateInfo(ViewModelBase viewModel,
			UserControl view, string positiveButtonText)
		{
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, null, null) { IsInformation = true };
		}

		public static DialogWindowViewModel Create(ViewModelBase viewModel,
			UserControl view, string positiveButtonText, string negativeButtonText = null)
		{
			// Plain dialog without an icon flag.
			return new DialogWindowViewModel(viewModel, view, positiveButtonText, negativeButtonText);
		}
	}
}
