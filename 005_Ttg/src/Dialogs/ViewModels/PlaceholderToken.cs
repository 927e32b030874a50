using System;
using System.Collections.Generic;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Used for handling placeholder tokens.
    /// </summary>
    public sealed class PlaceholderToken : ViewModelBase
    {
        private string currentPlaceholderItem;
        private int? classYear;
        private Action previewChangedCallback;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PlaceholderToken"/> class.
        /// </summary>
        /// <param name="classYear">Current class year of the student.</param>
        /// <param name="index">Index of the placeholder.</param>
        /// <param name="text">Text of the placeholder.</param>
        /// <param name="type">Type of the placeholder.</param>
        /// <param name="previewChangedCallback">Callback method for the preview update.</param>
        /// <param name="replacementText">Replaced text of the placeholder.</param>
        public PlaceholderToken(int? classYear, int index, string text, PlaceholderTokenType type, Action previewChangedCallback, string replacementText = null)
        {
            this.classYear = classYear;
            this.previewChangedCallback = previewChangedCallback;

            this.Index = index;
            // Non-breaking spaces in the incoming text are stored as commas, so Text never holds
            // one and the items getter can use it as a temporary marker for escaped commas.
            this.Text = text.Replace("\u00A0", ","); // necessary to support something like <a,,b,c>
            this.Type = type;
            this.ReplacementText = replacementText;
        }

        /// <summary>
        /// Gets the index of the placeholder (position in the text).
        /// </summary>
        public int Index
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the original text of placeholder.
        /// </summary>
        public string Text
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the placeholder.
        /// </summary>
        public PlaceholderTokenType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the replacement text of the placeholder.
        /// </summary>
        public string ReplacementText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether case should be ignored for this replacement.
        /// </summary>
        public bool IgnoreCase
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the items of the current placeholder occurrence. If there are no multiple items null is returned.
        /// </summary>
        public IEnumerable<string> CurrentPlaceholderItems
        {
            get
            {
                var text = this.Text.TrimStart('<').TrimEnd('>');

                // A comma list is checked before the keywords, so a keyword inside a list is kept
                // as plain text.
                if (text.Contains(","))
                {
                    // necessary to support something like <a,,b,c>
                    text = text.Replace(",,", "\u00A0");
                    
                    return text.Split(',').Select(s => s.Trim().Replace("\u00A0", ","));
                }
                
                if (text.ToLower() == "fächer")
                {
                    return Subject.Repository.Sort().Select(s => s.Title);
                }

                if (text.ToLower() == "rikfächer" || text.ToLower() == "rik-fächer")
                {
                    return Subject.Repository.Sort().Where(s => s.IsGrade ?? false).Select(s => s.Title);
                }
                
                if (text.ToLower() == "notenfächer")
                {
                    // Without a class year no visibility filter applies; otherwise GetVisibility
                    // must return exactly true.
                    return Subject.Repository.Sort().Where(s => ((s.IsGrade ?? false) && (classYear == null || s.GetVisibility(classYear) == true))).Select(s => s.Title);
                }

                if (text.ToLower() == "beurteilungsfächer")
                {
                    // A null IsGrade counts as graded here but as not graded in the keyword lists
                    // above, so such subjects appear in neither of the two visibility-filtered
                    // lists.
                    return Subject.Repository.Sort().Where(s => ((s.IsGrade ?? true) == false && (classYear == null || s.GetVisibility(classYear) == true))).Select(s => s.Title);                }
                
                // Any other text gives a single item with the angle brackets stripped.
                return new[] { text };
            }
        }

        /// <summary>
        /// Gets or sets the item of the current placeholder occurrence. Set value is assigned to <see cref="ReplacementText"/>.
        /// </summary>
        public string CurrentPlaceholderItem
        {
            get { return this.currentPlaceholderItem; }
            set
            {
                if (this.currentPlaceholderItem != value)
                {
                    this.currentPlaceholderItem = value;
                    this.ReplacementText = value;

                    // The callback is called without a null check, so a null callback fails on the
                    // first change.
                    this.previewChangedCallback();
                    this.RaisePropertyChanged("CurrentPlaceholderItem");
                }
            }
        }

        /// <summary>
        /// Returns the replaced text if set, otherwise the original text of the placeholder.
        /// </summary>
        /// <returns>Returns the replaced text if set, otherwise the original text of the placeholder.</returns>
        public override string ToString()
        {
            // Only null falls back to Text; an empty replacement is returned as empty.
            return this.ReplacementText ?? this.Text;
        }
    }
}
