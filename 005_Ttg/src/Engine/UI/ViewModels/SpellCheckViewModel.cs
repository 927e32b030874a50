/*
 * Drives a step-by-step spell check of a WPF TextBox using the box's own spelling-error API,
 * showing one error at a time with its surrounding context and suggestions. A character cursor,
 * currentIndex, moves forward through the text; it is −1 until StartSpellCheck runs. Each command
 * (next, ignore all, add to dictionary, change, change all) acts on the current error and then
 * advances past it. Words chosen for Change All are kept in a map and corrected silently when they
 * appear again later in the same run. When no further error is found, the view model asks its view
 * to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Framework;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class SpellCheckViewModel : ViewModelBase
    {
        #region fields/constructors

        /// <summary>
        /// Static, so word list updates from every instance of this dialog are serialized on the
        /// same lock.
        /// </summary>
        private static readonly Object lockObject = new Object();

        private readonly TextBox textBox;
        private readonly ObservableCollection<String> suggestions;
        /// <summary>
        /// Maps a misspelled word to the replacement picked with Change All; ResumeSpellCheck
        /// applies it to later occurrences without stopping.
        /// </summary>
        private readonly Dictionary<String, String> spellingErrors;

        private Int32 currentIndex;
        private SpellingError spellingError;
        private Int32 spellingErrorStart;
        private Int32 spellingErrorLength;
        private String correction;
        private String suggestion;
        private ICommand nextCommand;
        private ICommand ignoreAllCommand;
        private ICommand addToDictionaryCommand;
        private ICommand changeCommand;
        private ICommand changeAllCommand;
        private ICommand editDictionaryCommand;

        public SpellCheckViewModel(TextBox textBox)
        {
            Release.Validate<ArgumentNullException>(textBox != null);
            this.textBox = textBox;
            Title = "Rechtschreibprüfung";
            currentIndex = -1;
            suggestions = new ObservableCollection<String>();
            spellingErrors = new Dictionary<String, String>();
        }

        #endregion

        #region properties

        public String SpellingErrorPreText
        {
            get
            {
                // Takes up to the last 50 characters before the error, leaving out the one
                // character just before it. In "a wrod here", with the error at 2 and length 4,
                // this gives "a". Line breaks become spaces so the context fits on one line.
                String preText = spellingErrorStart > 0 ? textBox.Text.Substring(0, spellingErrorStart - 1) : String.Empty;
                if (preText.Length > 50)
                {
                    preText = preText.Remove(0, preText.Length - 50);
                }
                return preText.Replace("\r\n", " ");
            }
        }

        public String SpellingErrorText
        {
            get { return textBox.Text.Substring(spellingErrorStart, spellingErrorLength); }
        }

        public String SpellingErrorPostText
        {
            get
            {
                // Takes the text from one character past the error's end, capped at 50 characters.
                // In the same example the start is 2 + 4 + 1 = 7, which gives "here".
                String postText = (spellingErrorStart + spellingErrorLength + 1) <= textBox.Text.Length ? textBox.Text.Substring(spellingErrorStart + spellingErrorLength + 1) : String.Empty;
                if (postText.Length > 50)
                {
                    postText = postText.Substring(0, 50);
                }
                return postText.Replace("\r\n", " ");
            }
        }

        public String Correction
        {
            get { return correction; }
            set
            {
                if (correction != value)
                {
                    correction = value;
                    RaisePropertyChanged("Correction");
                }
            }
        }

        public String Suggestion
        {
            get { return suggestion; }
            set
            {
                if (suggestion != value)
                {
                    suggestion = value;
                    RaisePropertyChanged("Suggestion");
                }
            }
        }

        public ObservableCollection<String> Suggestions
        {
            get { return suggestions; }
        }

        public ICommand NextCommand
        {
            get { return nextCommand ?? (nextCommand = new RelayCommand(Next, CanNext)); }
        }

        public ICommand IgnoreAllCommand
        {
            get { return ignoreAllCommand ?? (ignoreAllCommand = new RelayCommand(IgnoreAll, CanIgnoreAll)); }
        }

        public ICommand AddToDictionaryCommand
        {
            get { return addToDictionaryCommand ?? (addToDictionaryCommand = new RelayCommand(AddToDictionary, CanAddToDictionary)); }
        }

        public ICommand ChangeCommand
        {
            get { return changeCommand ?? (changeCommand = new RelayCommand(Change, CanChange)); }
        }

        public ICommand ChangeAllCommand
        {
            get { return changeAllCommand ?? (changeAllCommand = new RelayCommand(ChangeAll, CanChangeAll)); }
        }

        public ICommand EditDictionaryCommand
        {
            get { return editDictionaryCommand ?? (editDictionaryCommand = new RelayCommand(EditDictionary, CanEditDictionaryCommand)); }
        }

        #endregion

        #region methods

        public Boolean StartSpellCheck()
        {
            currentIndex = 0;
            Boolean result = ResumeSpellCheck();
            if (!result)
            {
                RaiseRequestClose();
            }
            return result;
        }

        public Boolean ResumeSpellCheck()
        {
            if (currentIndex == -1)
            {
                throw new InvalidOperationException();
            }
            // Scans one character at a time and stops at the first position inside a misspelled
            // word, leaving currentIndex there for the commands.
            while (currentIndex < textBox.Text.Length)
            {
                spellingError = textBox.GetSpellingError(currentIndex);
                if (spellingError != null)
                {
                    spellingErrorStart = textBox.GetSpellingErrorStart(currentIndex);
                    spellingErrorLength = textBox.GetSpellingErrorLength(currentIndex);
                    // Suggestions are reloaded for each error and the first one is preselected, so
                    // Change works without the user picking one.
                    Suggestions.Clear();
                    foreach (String suggestion in spellingError.Suggestions)
                    {
                        Suggestions.Add(suggestion);
                    }
                    Suggestion = Suggestions.FirstOrDefault();
                    Boolean foundInSpellingErrors = false;
                    // A word marked with Change All is corrected in place and the scan continues
                    // past it, so only errors without a stored replacement are shown.
                    if (spellingErrors.ContainsKey(SpellingErrorText))
                    {
                        String newText = spellingErrors[SpellingErrorText];
                        spellingError.Correct(newText);
                        foundInSpellingErrors = true;
                    }
                    if (!foundInSpellingErrors)
                    {
                        return true;
                    }
                }
                currentIndex += 1;
            }
            return false;
        }

        private void Next(Object parameter)
        {
            // Skips the rest of the current error using the length recorded when the error was
            // found.
            currentIndex += spellingErrorLength;
            if (!ResumeSpellCheck())
            {
                RaiseRequestClose();
            }
            else
            {
                // The three context properties are computed from the text box, so they must be
                // re-announced for the view to show the new error.
                RaisePropertyChanged("SpellingErrorPreText");
                RaisePropertyChanged("SpellingErrorText");
                RaisePropertyChanged("SpellingErrorPostText");
            }
        }

        private Boolean CanNext(Object parameter)
        {
            return currentIndex < textBox.Text.Length;
        }

        private void IgnoreAll(Object parameter)
        {
            // Ignores the word for the rest of this text box and also adds it to the exclusion
            // list of WindowsSpellCheck before moving on.
            spellingError.IgnoreAll();
            lock (lockObject)
            {
                WindowsSpellCheck.ExcludeWord(SpellingErrorText);
            }
            Next(parameter);
        }

        private Boolean CanIgnoreAll(Object parameter)
        {
            return spellingError != null;
        }

        private void AddToDictionary(Object parameter)
        {
            lock (lockObject)
            {
                // Adds the word to the custom dictionary, then runs IgnoreAll so the word is also
                // skipped here and Next advances.
                WindowsSpellCheck.AddWord(SpellingErrorText);
            }
            IgnoreAll(parameter);
        }

        private Boolean CanAddToDictionary(Object parameter)
        {
            return spellingError != null;
        }

        private void Change(Object parameter)
        {
            // A typed correction wins over the selected suggestion. Clearing it afterwards keeps
            // it from carrying over to the next error.
            spellingError.Correct(String.IsNullOrEmpty(Correction) ? Suggestion : Correction);
            Correction = null;
            Next(parameter);
        }

        private Boolean CanChange(Object parameter)
        {
            return spellingError != null && (Suggestion != null || !String.IsNullOrEmpty(Correction));
        }

        private void ChangeAll(Object parameter)
        {
            // The mapping is recorded before Change runs, because Change clears Correction and
            // advances the cursor.
            spellingErrors.Add(SpellingErrorText, String.IsNullOrEmpty(Correction) ? Suggestion : Correction);
            Change(parameter);
        }

        private Boolean CanChangeAll(Object parameter)
        {
            return CanChange(parameter);
        }

        private static void EditDictionary(Object obj)
        {
        }

        private static Boolean CanEditDictionaryCommand(Object obj)
        {
            return false;
        }

        #endregion
    }
}
