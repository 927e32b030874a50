/*
 * View model behind a search-and-replace view that runs over a fixed set of business objects and
 * property names through one BusinessObjectSearch instance. Search advances that instance to the
 * next match and copies its current text and match position into bindable properties so the view
 * can highlight the hit. Replace changes the current match, and ReplaceAll loops replace-then-find
 * until no match is left, inside an open data connection and a wait dialog. HasFound gates
 * Replace. canReplaceAll allows one replace-all per search text and is re-enabled whenever the
 * search text changes.
 */
using DevExpress.Xpf.RichEdit;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Text;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Framework
{
	public class SearchViewModel : ViewModelBase
	{
		private readonly BusinessObjectSearch businessObjectSearch;
		private string searchText;
		private string replaceText;
		private string currentText;
		private bool isCaseSensitive;
		private bool hasFound;
		private int selectionStart;
		private int selectionLength;
		private bool disableMessages;
		private bool canReplaceAll;

		private ICommand searchCommand;
		private ICommand replaceCommand;
		private ICommand replaceAllCommand;

		public SearchViewModel(IEnumerable<BusinessObject> businessObjects, IEnumerable<string> propertyNames)
		{
			// Setting IsCaseSensitive through its property raises its change notification and
			// clears HasFound, so the view starts with case-sensitive matching and nothing found.
			businessObjectSearch = new BusinessObjectSearch(businessObjects, propertyNames);
			canReplaceAll = true;
			IsCaseSensitive = true;
		}

		public string SearchText
		{
			get { return searchText; }
			set
			{
				if (searchText != value)
				{
					searchText = value;
					RaisePropertyChanged("SearchText");

					HasFound = false;
					// A new search text restarts the search and re-enables replace-all, because
					// the old match position no longer applies.
					businessObjectSearch.Reset();
					canReplaceAll = true;
				}
			}
		}

		public string ReplaceText
		{
			get { return replaceText; }
			set
			{
				if (replaceText != value)
				{
					replaceText = value;
					RaisePropertyChanged("ReplaceText");
				}
			}
		}

		public string CurrentText
		{
			get { return currentText; }
			private set
			{
				if (currentText != value)
				{
					currentText = value;
					RaisePropertyChanged("CurrentText");
				}
			}
		}

		public int SelectionStart
		{
			get { return selectionStart; }
			private set
			{
				selectionStart = value;
				RaisePropertyChanged("SelectionStart");
			}
		}

		public int SelectionLength
		{
			get { return selectionLength; }
			private set
			{
				selectionLength = value;
				RaisePropertyChanged("SelectionLength");
			}
		}

		public bool IsCaseSensitive
		{
			get { return isCaseSensitive; }
			set
			{
				if (isCaseSensitive != value)
				{
					isCaseSensitive = value;
					RaisePropertyChanged("IsCaseSensitive");
					// Only HasFound is cleared, so Replace stays disabled until the next search;
					// the search position itself is not reset here.
					HasFound = false;
				}
			}
		}

		public bool HasFound
		{
			get { return hasFound; }
			set
			{
				if (hasFound != value)
				{
					hasFound = value;
					RaisePropertyChanged("HasFound");
				}
			}
		}

		public virtual string Description
		{
			get { return string.Empty; }
		}

		public ICommand SearchCommand
		{
			// Commands are created on first access and then reused, so the view always binds to
			// the same instances.
			get { return searchCommand ?? (searchCommand = new RelayCommand(Search, CanSearch)); }
		}

		public ICommand ReplaceCommand
		{
			get { return replaceCommand ?? (replaceCommand = new RelayCommand(Replace, CanReplace)); }
		}

		public ICommand ReplaceAllCommand
		{
			get { return replaceAllCommand ?? (replaceAllCommand = new RelayCommand(ReplaceAll, CanReplaceAll)); }
		}

		private void Search(object parameter)
		{
			// Remembered so the not-found message can tell "no more occurrences" (an earlier
			// search succeeded) apart from "no occurrence at all".
			var foundBefore = HasFound;
			HasFound = businessObjectSearch.Find(SearchText, IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);

			// When the view passes its text box as the command parameter, focus goes back to it so
			// the user can keep typing.
			if (parameter is System.Windows.Controls.TextBox)
			{
				((System.Windows.Controls.TextBox) parameter).Focus();
			}

			CurrentText = businessObjectSearch.CurrentText;
			// The selection spans the match, which always has the search text's length; for
			// example, a match at 12 of a 5-character term selects 12 to 16.
			SelectionStart = businessObjectSearch.FoundIndex;
			SelectionLength = SearchText.Length;

			// During ReplaceAll this flag is set, so no info dialog appears while the bulk replace
			// runs.
			if (!HasFound && !disableMessages)
			{
				var text = string.Format("Kein{0}Vorkommen von \"{1}\" gefunden.", foundBefore ? "e weiteren " : " ", SearchText);
				Dialog.ShowInfo("Die Suche ist abgeschlossen", text);
			}
		}

		private bool CanSearch(object parameter)
		{
			return !string.IsNullOrEmpty(SearchText);
		}

		private void Replace(object parameter)
		{
			businessObjectSearch.Replace(ReplaceText, true);

			if (parameter is System.Windows.Controls.TextBox)
			{
				((System.Windows.Controls.TextBox) parameter).Focus();
			}

			CurrentText = businessObjectSearch.CurrentText;
			// SelectionStart is left unchanged, so the selection now covers the replacement text
			// at the same position.
			SelectionLength = ReplaceText.Length;
		}

		private bool CanReplace(object parameter)
		{
			// Requires a current match and a replacement that differs from the search text.
			return HasFound && ReplaceText != null && SearchText != ReplaceText;
		}

		private void ReplaceAll(object parameter)
		{
			// Reset before query.
			CurrentText = string.Empty;
			SelectionStart = 0;
			SelectionLength = 0;

			// Searches once if no match is current, so the confirmation and the loop start from a
			// real hit.
			if (!HasFound)
			{
				HasFound = businessObjectSearch.Find(SearchText, IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
			}

			var text = string.Format("Alle Vorkommen von \"{0}\" werden durch \"{1}\" ersetzt", SearchText, ReplaceText);
			// Asks for confirmation only when there is a match; any dialog result other than 0
			// cancels the operation.
			if (HasFound && Dialog.ShowProtection("Alle ersetzen", text + ".", "Ersetzen", "Nicht ersetzen") != 0)
			{
				return;
			}

			var foundCount = 0;
			disableMessages = true;
			// When nothing was found the loop body never runs and foundCount stays 0.
			var found = HasFound;
			try
			{
				DataAccessLayer.DataAccessManager.Provider.OpenConnection(true);
				using (new WaitDialog(text))
				{
					// Each pass replaces the current match and then searches for the next one, so
					// the loop ends once Find reports no further occurrence.
					while (found)
					{
						businessObjectSearch.Replace(ReplaceText, true);

						++foundCount;
						var comparison = IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
						found = businessObjectSearch.Find(SearchText, comparison);
					}
				}
			}
			catch
			{
				// On failure, the connection is closed and the search flags are reset before the
				// exception is rethrown.
				DataAccessLayer.DataAccessManager.Provider.CloseConnection();
				HasFound = false;
				disableMessages = false;
				throw;
			}

			HasFound = false;
			disableMessages = false;

			// The count and verb form follow foundCount: 0 gives "Kein … wurde", 1 gives "1 …
			// wurde", and 3 gives "3 … wurden".
			var message = string.Format("{0} Vorkommen wurde{1} ersetzt.", foundCount > 0 ? foundCount.ToString() : "Kein", foundCount > 1 ? "n" : string.Empty);
			HasFound = false;
			// Blocks a second replace-all for the same search text until SearchText changes.
			canReplaceAll = false;
			Dialog.ShowInfo("Der Vorgang ist abgeschlossen", message);
		}

		private bool CanReplaceAll(object parameter)
		{
			return CanSearch(parameter) && ReplaceText != null && SearchText != ReplaceText && canReplaceAll;
		}
	}
}
