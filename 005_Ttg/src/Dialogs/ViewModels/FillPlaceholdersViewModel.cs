/*
 * Fills the placeholders of a text module for one student in two passes. The constructor first
 * replaces square-bracket tokens with gender variants, setting values or student, class and
 * student-data fields. It then splits the resulting text into angle-bracket tags and the static
 * text between them, and keeps those tokens in order in placeholderTokens. The user steps through
 * list tags with the previous and next commands and picks items; each pick sets the token's
 * ReplacementText and refreshes Preview through a callback. EvaluateManualPlaceholders writes the
 * picks back into TextModuleText and compiles and runs code tags with Roslyn, inserting their
 * result; both passes replace from the last token to the first so that stored indices stay valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Container class for handling manual and automatic placeholder tokens.
    /// </summary>
    public sealed class FillPlaceholdersViewModel : ViewModelBase
    {
        /// <summary>
        /// Manual tokens in text order, StaticText pieces included, so together they cover the
        /// whole text; navigation, Preview and ReplaceManualTokens all rely on this order.
        /// </summary>
        private readonly List<PlaceholderToken> placeholderTokens;
        /// <summary>
        /// Null until the constructor selects the first List or SpecialList token, and it stays
        /// null when the text has none.
        /// </summary>
        private PlaceholderToken currentPlaceholderToken;
        /// <summary>
        /// Both commands are created on first access and the same instance is returned afterwards.
        /// </summary>
        private ICommand gotoPreviousPlaceholderCommand;
        private ICommand gotoNextPlaceholderCommand;
        /// <summary>
        /// Handed to each manual token, where it filters the subject lists; null when no student is
        /// given.
        /// </summary>
        private readonly int? classYear;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FillPlaceholdersViewModel"/> class.
        /// At initialisation time, the automatic text tokens are substituted.
        /// After initialisation and with the use of the EvaluateManualPlaceholders method, the manual text tokens are substituted, too.
        /// </summary>
        /// <param name="textModuleText">Text for the text module.</param>
        /// <param name="student">Student used for the automatic text tokens.</param>
        public FillPlaceholdersViewModel(string textModuleText, Student student)
        {
            // Set first because both token scans and the replacement passes read and rewrite
            // TextModuleText.
            this.TextModuleText = textModuleText;

            this.placeholderTokens = new List<PlaceholderToken>();
            // Read-only view over the same list, so the tokens added below show up in it without
            // reassigning the property.
            this.PlaceholderTokens = new ReadOnlyCollection<PlaceholderToken>(this.placeholderTokens);

            // Must run before the manual scan: manual token indices refer to the text after this
            // substitution, and replacement values containing '<' or '>' take part in that scan.
            this.ReplaceAutomaticTokens(student);
            this.classYear = student?.SchoolClass.ClassYear;

            var manualPlaceholderTokens = this.DetermineManualPlaceholderTokens();
            this.placeholderTokens.AddRange(manualPlaceholderTokens);

            // ToList copies the matching tokens, so this collection is a snapshot taken at
            // construction time.
            this.DynamicPlaceholderTokens = new ReadOnlyCollection<PlaceholderToken>(placeholderTokens.Where(p => p.Type == PlaceholderTokenType.List || p.Type == PlaceholderTokenType.SpecialList).ToList());

            // With no current token, IndexOf gives -1 and the search starts at 0, so this selects
            // the first List or SpecialList token; the guard skips the call when none exists,
            // because GotoNextPlaceholder would then index with -1.
            if (this.CanGotoNextPlaceholder(null))
                this.GotoNextPlaceholder(null);
        }

        /// <summary>
        /// Gets current collection of placeholders.
        /// </summary>
        public ReadOnlyCollection<PlaceholderToken> PlaceholderTokens
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of dynamic placeholders.
        /// </summary>
        public ReadOnlyCollection<PlaceholderToken> DynamicPlaceholderTokens
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets reference to the currently displayed placeholder.
        /// </summary>
        public PlaceholderToken CurrentPlaceholderToken
        {
            get { return this.currentPlaceholderToken; }
            private set
            {
                // Setting the same token again raises no notifications.
                if (this.currentPlaceholderToken != value)
                {
                    this.currentPlaceholderToken = value;
                    RaisePropertyChanged("CurrentPlaceholderToken");
                    RaisePropertyChanged("CurrentPlaceholderItems");
                }
            }
        }

        /// <summary>
        /// Gets the input text with filled in placeholders.
        /// </summary>
        public string TextModuleText
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether there are manual placeholders.
        /// </summary>
        public bool HasManualPlaceholders => this.PlaceholderTokens.Any(t => t.Type != PlaceholderTokenType.StaticText);

        /// <summary>
        /// Gets a reference to the command which allows to select the previous placeholder in the <see cref="PlaceholderTokens"/> collection.
        /// </summary>
        public ICommand GotoPreviousPlaceholderCommand => this.gotoPreviousPlaceholderCommand
                                                          ?? (this.gotoPreviousPlaceholderCommand = new RelayCommand(this.GotoPreviousPlaceholder, this.CanGotoPreviousPlaceholder));

        /// <summary>
        /// Gets a reference to the command which allows to select the next placeholder in the <see cref="PlaceholderTokens"/> collection.
        /// </summary>
        public ICommand GotoNextPlaceholderCommand => this.gotoNextPlaceholderCommand
                                                      ?? (this.gotoNextPlaceholderCommand = new RelayCommand(this.GotoNextPlaceholder, this.CanGotoNextPlaceholder));

        /// <summary>
        /// Gets a preview of the text module text with the current placeholder states.
        /// </summary>
        public TextBlock Preview
        {
            get
            {
                // A new TextBlock is built on every read, so each Preview notification raised by a
                // token makes bindings fetch a fresh rendering.
                var result = new TextBlock { TextWrapping = TextWrapping.Wrap };

                foreach (var token in this.placeholderTokens)
                {
                    // ToString yields the chosen item or, when nothing is chosen, the original tag
                    // text.
                    var run = new Run(token.ToString());

                    // Static text keeps the default colour; a tag with no choice yet is shown dark
                    // red and a chosen one dark green.
                    if (token.Type != PlaceholderTokenType.StaticText)
                        run.Foreground = token.ReplacementText == null ? Brushes.DarkRed : Brushes.DarkGreen;

                    result.Inlines.Add(run);
                }

                return result;
            }
        }

        /// <summary>
        /// Evaluates the manual placeholders.
        /// </summary>
        public void EvaluateManualPlaceholders()
        {
            // Token indices refer to TextModuleText as the constructor left it, so this pass
            // depends on the text not having been rewritten since then.
            this.ReplaceManualTokens();
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt;, so DateTime? properties are formatted by the same DateTime
        /// branch as plain DateTime properties.
        /// </summary>
        private Type GetPropertyType(PropertyInfo property)
        {
            var type = property.PropertyType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                type = type.GetGenericArguments()[0];

            return type;
        }

        /// <summary>
        /// Determines the automatic placeholder tokens contained in the input text.
        /// </summary>
        /// <returns>Array of placeholder tokens with the specified type.</returns>
        private IEnumerable<PlaceholderToken> DetermineAutomaticPlaceholderTokens()
        {
            var tokens = new List<PlaceholderToken>();
                
            // '[' opens a token only when none is open and ']' closes it; a nested '[' is kept as
            // text and a ']' without an open token is ignored. Example: "a [x/y] b" yields one
            // GenderText token at index 2 with text "[x/y]".
            var searching = false;
            var placeholder = new StringBuilder();
            var placeholderIndex = 0;
            for (var index = 0; index < this.TextModuleText.Length; index++)
            {
                var character = this.TextModuleText[index];
                if (character == '[' && !searching)
                {
                    placeholder.Clear();
                    placeholder.Append(character);
                    searching = true;
                    placeholderIndex = index;
                }
                else if (character == ']' & searching)
                {
                    placeholder.Append(character);

                    var placeholderText = placeholder.ToString();
                    // Any '/' inside the brackets makes it a gender token; otherwise the bracket
                    // content is taken as a field name.
                    var type = (placeholderText.Contains("/")) ? PlaceholderTokenType.GenderText : PlaceholderTokenType.DatabaseField;
                    var token = new PlaceholderToken(this.classYear, placeholderIndex, placeholderText, type, () => this.RaisePropertyChanged("Preview"));

                    tokens.Add(token);
                    placeholder.Clear();
                    searching = false;
                }
                else
                    placeholder.Append(character);
            }

            // A '[' that is never closed produces no token and is left in the text.
            return tokens.ToArray();
        }

        /// <summary>
        /// Determines the manual placeholders contained in the input text.
        /// </summary>
        /// <returns>Array of placeholder tokens.</returns>
        private IEnumerable<PlaceholderToken> DetermineManualPlaceholderTokens()
        {
            var tokens = new List<PlaceholderToken>();

            // Splits the text into StaticText runs and tag tokens. Example: "Hi <a,b> there" gives
            // StaticText "Hi " at 0, List "<a,b>" at 3 and StaticText " there" at 8.
            var searching = false;
            var findClosingTag = false;
            var placeholder = new StringBuilder();
            var placeholderIndex = 0;
            for (var index = 0; index < this.TextModuleText.Length; index++)
            {
                var character = this.TextModuleText[index];
                // A '<' inside an open tag is kept as part of that tag, because searching is
                // already set.
                if (character == '<' && !searching)
                {
                    // Pending static text is flushed as its own token before the tag starts.
                    if (placeholder.Length > 0)
                    {
                        var token = new PlaceholderToken(this.classYear, placeholderIndex, placeholder.ToString(), PlaceholderTokenType.StaticText, () => this.RaisePropertyChanged("Preview"));
                        tokens.Add(token);

                        placeholder.Clear();
                    }

                    placeholder.Append(character);
                    searching = true;
                    findClosingTag = true;
                    placeholderIndex = index;
                }
                else if (character == '>' & findClosingTag)
                {
                    placeholder.Append(character);

                    var placeholderText = placeholder.ToString();

                    // "<?...?>" is code, a comma-separated tag is a List of choices, and any other
                    // tag is a SpecialList, whose items PlaceholderToken.CurrentPlaceholderItems
                    // resolves by name.
                    var type = (placeholderText.StartsWith("<?") && placeholderText.EndsWith("?>")) ? PlaceholderTokenType.Code :
                               (placeholderText.Contains(",")) ? PlaceholderTokenType.List :
                               PlaceholderTokenType.SpecialList;

                    var token = new PlaceholderToken(this.classYear, placeholderIndex, placeholderText, type, () => this.RaisePropertyChanged("Preview"));

                    tokens.Add(token);
                    placeholder.Clear();

                    searching = false;
                    findClosingTag = false;

                    // The next static run starts right after the '>'.
                    placeholderIndex = index + 1;
                }
                else
                    placeholder.Append(character);
            }

            // Trailing text becomes StaticText; this also covers an unclosed tag, which stays text
            // from its '<' onward.
            if (placeholder.Length > 0)
            {
                var token = new PlaceholderToken(this.classYear, placeholderIndex, placeholder.ToString(), PlaceholderTokenType.StaticText, () => this.RaisePropertyChanged("Preview"));
                tokens.Add(token);
            }

            return tokens.ToArray();
        }

        /// <summary>
        /// Replaces the automatic text tokens.
        /// </summary>
        /// <param name="student">Student which is used.</param>
        private void ReplaceAutomaticTokens(Student student)
        {
            // Materialised because the tokens are filled in first and then walked a second time in
            // reverse.
            var automaticTokens = this.DetermineAutomaticPlaceholderTokens().ToArray();
            foreach (var token in automaticTokens)
            {
                if (token.Type == PlaceholderTokenType.GenderText)
                {
                    var parts = token.Text.Trim('[', ']').Split('/');
                    // Part 0 is used for Strings.Male and part 1 for any other gender. Example:
                    // "[he/she]" for a non-male student gives "she".
                    var genderIndex = student.Gender == Strings.Male ? 0 : 1;

                    // An '@' on any part marks the token as case-exact: the chosen part loses its
                    // leading '@' and skips the capitalisation step below.
                    if (parts.Any(e => e.StartsWith("@")))
                    {
                        token.IgnoreCase = true;
                        token.ReplacementText = parts[genderIndex].TrimStart('@');
                    }
                    else
                        token.ReplacementText = parts[genderIndex];
                }
                else if (token.Type == PlaceholderTokenType.DatabaseField)
                {
                    // Removing the brackets gives the name that is matched against settings,
                    // properties and student data.
                    var fieldName = token.Text.Trim('[', ']');

                    // special fields
                    if (fieldName == "Konferenzdatum 1. HJ")
                        token.ReplacementText = ((DateTime)(Setting.Get("FirstConferenceDate"))).ToShortDateString();
                    else if (fieldName == "Konferenzdatum 2. HJ")
                        token.ReplacementText = ((DateTime)(Setting.Get("SecondConferenceDate"))).ToShortDateString();
                    else if (fieldName == "NextSchoolYear" || fieldName == "Folgeschuljahr")
                    {
                        // The current timestamp is built from the SchoolYear and Term settings;
                        // the token receives the school year of that timestamp advanced by 2.
                        var currentSchoolTimestamp = new SchoolTimestamp((string)(Setting.Get("SchoolYear")), (int)(Setting.Get("Term")));
                        var nextSchoolTimestamp = new SchoolTimestamp(currentSchoolTimestamp.Timestamp + 2);
                        token.ReplacementText = nextSchoolTimestamp.SchoolYear;
                    }
                    else
                    {
                        // first consider fields of student
                        var propertyOfViewModel = typeof(Student)
                                                  .GetProperties()
                                                  .Select(p => new { p, a = p.GetCustomAttributes(typeof(AliasAttribute), false).Cast<AliasAttribute>().ToArray() })
                                                  .Where(a => a.p.Name == fieldName || (a.a.Length > 0 && a.a[0].Text == fieldName))
                                                  .Select(a => a.p)
                                                  .FirstOrDefault();

                        // Matched by property name or by the text of the property's first
                        // AliasAttribute; the first match from GetProperties wins.
                        if (propertyOfViewModel != null)
                        {
                            var propertyType = GetPropertyType(propertyOfViewModel);

                            var value = propertyOfViewModel.GetValue(student, null);
                            string result = null;

                            if (propertyType == typeof(DateTime))
                                result = ((DateTime)value).ToShortDateString();

                            // Values that are not dates use ToString; a null value becomes an
                            // empty string, so the tag vanishes from the text.
                            if (result == null && value != null)
                                result = value.ToString();

                            token.ReplacementText = result ?? string.Empty;
                        }
                        else
                        {
                            // then consider fields of school class
                            propertyOfViewModel = typeof(SchoolClass)
                                                  .GetProperties()
                                                  .Select(p => new { p, a = p.GetCustomAttributes(typeof(AliasAttribute), false).Cast<AliasAttribute>().ToArray() })
                                                  .Where(a => a.p.Name == fieldName || (a.a.Length > 0 && a.a[0].Text == fieldName))
                                                  .Select(a => a.p)
                                                  .FirstOrDefault();

                            // Second fallback: SchoolClass properties with the same matching
                            // rules, read from the student's class.
                            if (propertyOfViewModel != null)
                            {
                                var propertyType = GetPropertyType(propertyOfViewModel);

                                var value = propertyOfViewModel.GetValue(student.SchoolClass, null);
                                string result = null;

                                if (propertyType == typeof(DateTime))
                                    result = ((DateTime)value).ToShortDateString();

                                if (result == null && value != null)
                                    result = value.ToString();

                                token.ReplacementText = result ?? string.Empty;
                            }
                            else
                            {
                                // doesn't work for student because of empty extra values vs. no extra values
                                var data = new StudentDataCollection(new[] { new BusinessLogicLayer.VirtualModels.StudentData(student, null, null, null, true, null, false) });
                                // Third fallback: a one-row StudentDataCollection for this
                                // student, looked up by the field name.
                                var value = data[0][fieldName];
                                if (value != null)
                                {
                                    if (value is DateTime)
                                        token.ReplacementText = ((DateTime)value).ToShortDateString();
                                    else
                                        token.ReplacementText = value.ToString();
                                }
                                else
                                {
                                    // process alias names
                                    var attributeName = data[0].GetDynamicMemberNames().FirstOrDefault(m => data.GetTranslatedFieldName(m) == fieldName);
                                    // Otherwise the dynamic member whose translated name equals
                                    // the field name is looked up.
                                    if (attributeName != null)
                                    {
                                        value = data[0][attributeName];
                                        if (value != null)
                                        {
                                            if (value is DateTime)
                                                token.ReplacementText = ((DateTime)value).ToShortDateString();
                                            else
                                                token.ReplacementText = value.ToString();
                                            // Moves to the next token, skipping the fallback below
                                            // that keeps the tag text.
                                            continue;
                                        }
                                    }

                                    // keep original text in case of no result
                                    token.ReplacementText = token.Text;
                                }
                            }
                        }
                    }
                }
            }

            // Going from last to first keeps the text before each token, and therefore every
            // earlier Index, unchanged. Example: with tokens at 0 and 10, a longer value at 10
            // does not shift the token at 0.
            foreach (var token in automaticTokens.Reverse())
            {
                var start = this.TextModuleText.Substring(0, token.Index);
                var end = this.TextModuleText.Substring(token.Index + token.Text.Length);

                var textMiddleReplacement = token.ReplacementText;
                if (token.Type == PlaceholderTokenType.GenderText)
                {
                    // The preceding text is trimmed of whitespace, '<' and ','; if nothing remains
                    // or it ends with '.' or ':', the value starts a sentence and is capitalised,
                    // otherwise it is lowercased. Example: "Done. [He/She]" gives "He", "and
                    // [He/She]" gives "he".
                    var part = start.TrimEnd(' ', '\r', '\n', '\t', '<', ',');
                    // Case-exact tokens and empty values are inserted as they are.
                    if (!token.IgnoreCase && !string.IsNullOrEmpty(textMiddleReplacement))
                    {
                        if (string.IsNullOrWhiteSpace(part) || part.EndsWith(".") || part.EndsWith(":"))
                            textMiddleReplacement = char.ToUpper(textMiddleReplacement[0]) + textMiddleReplacement.Substring(1);
                        else
                            textMiddleReplacement = char.ToLower(textMiddleReplacement[0]) + textMiddleReplacement.Substring(1);
                    }
                }

                this.TextModuleText = start + textMiddleReplacement + end;
            }
        }

        /// <summary>
        /// Replaces the manual text tokens.
        /// </summary>
        private void ReplaceManualTokens()
        {
            // Walks every manual token, static ones included, from last to first; tokens with no
            // ReplacementText are written back as their Text.
            foreach (var token in this.placeholderTokens.Reverse<PlaceholderToken>())
            {
                var start = this.TextModuleText.Substring(0, token.Index);
                var end = this.TextModuleText.Substring(token.Index + token.Text.Length);

                string textMiddleReplacement;
                if (token.Type == PlaceholderTokenType.Code)
                {
                    const string CodePreamble = @"
                        using System;
                        using System.Text;
                        using System.Linq;
                        using System.Drawing;
                        using System.Windows.Forms;
                        
                        using Jalbebex.Ttg.BusinessLogicLayer;
                        using Jalbebex.Ttg.BusinessLogicLayer.Models;
                        using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
                        
                        namespace CodePlaceholder
                        {
                            public static class Program
                            {                                
                                public static object Run()
                                {
                    ";
                    const string CodeEpilogue = @"                        
                                    return null;
                                }
                            }
                        }
                    ";
                    
                    // Substring(2, Length - 4) strips "<?" and "?>", and the snippet becomes the
                    // body of Run, so it must return its own value; falling through reaches
                    // "return null", which yields empty text.
                    var code = CodePreamble + token.Text.Substring(2, token.Text.Length - 4) + CodeEpilogue;

                    // Compiled with everything the program itself can reference (its own assembly included).
                    var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
                        .Select(path => MetadataReference.CreateFromFile(path));
                    var tree = CSharpSyntaxTree.ParseText(code);
                    // Compiled in memory as a library; Run is later found by the namespace and
                    // class names written in the preamble.
                    var compilation = CSharpCompilation.Create("CodePlaceholder", new[] { tree }, references, new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

                    // Namespaces of the preamble that this machine lacks (Windows Forms without the Windows desktop) are left out.
                    var missingUsings = compilation.GetDiagnostics().Where(d => d.Id == "CS0234" || d.Id == "CS0246")
                        .Select(d => tree.GetRoot().FindNode(d.Location.SourceSpan).FirstAncestorOrSelf<UsingDirectiveSyntax>()).Where(u => u != null).ToList();
                    // Only using directives reported with CS0234 or CS0246 are removed; any other
                    // error is left in place and makes Emit fail.
                    if (missingUsings.Count > 0)
                        compilation = compilation.ReplaceSyntaxTree(tree, tree.GetRoot().RemoveNodes(missingUsings, SyntaxRemoveOptions.KeepNoTrivia).SyntaxTree);

                    using (var assemblyStream = new MemoryStream())
                    {
                        // On failure the message of the first error is inserted into the text in
                        // "<! Error: ... !>" form, in place of the tag.
                        var results = compilation.Emit(assemblyStream);
                        if (!results.Success)
                            textMiddleReplacement = "<! Error: " + results.Diagnostics.First(d => d.Severity == DiagnosticSeverity.Error).GetMessage() + " !>";
                        else
                        {
                            // Every code tag that compiles loads a new assembly into the process.
                            var method = Assembly.Load(assemblyStream.ToArray()).GetType("CodePlaceholder.Program").GetMethod("Run");
                            try
                            {
                                // A null result becomes empty text, and an exception from the call
                                // is inserted as "<! Exception: ... !>" rather than propagated.
                                textMiddleReplacement = method.Invoke(null, null)?.ToString() ?? string.Empty;
                            }
                            catch (Exception e)
                            {
                                textMiddleReplacement = "<! Exception: " + e.Message + " !>";
                            }
                        }
                    }
                }
                else
                    textMiddleReplacement = token.ReplacementText ?? token.Text;

                this.TextModuleText = start + textMiddleReplacement + end;
            }
        }

        /// <summary>
        /// Handles the gotoToPreviousPlaceholder command.
        /// </summary>
        /// <param name="parameter">Expected to be null.</param>
        private void GotoPreviousPlaceholder(object parameter)
        {
            // A reversed copy lets the forward FindIndex search backwards. Example: tokens [S, L1,
            // S, L2] with L2 current reverse to [L2, S, L1, S]; the search from 1 finds L1 at 2.
            var reversPlaceholderTokens = this.placeholderTokens.Reverse<PlaceholderToken>().ToList();

            var currentIndex = reversPlaceholderTokens.IndexOf(this.CurrentPlaceholderToken);

            var previousIndex = reversPlaceholderTokens.FindIndex(currentIndex + 1, t => t.Type == PlaceholderTokenType.List || t.Type == PlaceholderTokenType.SpecialList);
            // Relies on CanGotoPreviousPlaceholder having returned true, since an index of -1
            // would throw here.
            this.CurrentPlaceholderToken = reversPlaceholderTokens[previousIndex];
        }

        /// <summary>
        /// Determines whether the gotoPreviousPlaceholder command can be executed.
        /// </summary>
        /// <param name="parameter">Expected to be null.</param>
        /// <returns>Value indicating whether the command can be executed.</returns>
        private bool CanGotoPreviousPlaceholder(object parameter)
        {
            var reversPlaceholderTokens = this.placeholderTokens.Reverse<PlaceholderToken>().ToList();

            var currentIndex = reversPlaceholderTokens.IndexOf(this.CurrentPlaceholderToken);
            // When the current token is last in the reversed list, it is the first token in the
            // text and nothing precedes it.
            if (currentIndex + 1 >= reversPlaceholderTokens.Count)
                return false;

            var previousIndex = reversPlaceholderTokens.FindIndex(currentIndex + 1, t => t.Type == PlaceholderTokenType.List || t.Type == PlaceholderTokenType.SpecialList);
            return previousIndex != -1;
        }

        /// <summary>
        /// Handles the gotoNextPlaceholder command.
        /// </summary>
        /// <param name="parameter">Expected to be null.</param>
        private void GotoNextPlaceholder(object parameter)
        {
            // With no current token, IndexOf returns -1 and the search starts at the first token.
            var currentIndex = this.placeholderTokens.IndexOf(this.CurrentPlaceholderToken);
            var nextIndex = this.placeholderTokens.FindIndex(currentIndex + 1, t => t.Type == PlaceholderTokenType.List || t.Type == PlaceholderTokenType.SpecialList);
            // Relies on CanGotoNextPlaceholder having returned true, since an index of -1 would
            // throw here.
            this.CurrentPlaceholderToken = this.placeholderTokens[nextIndex];
        }

        /// <summary>
        /// Determines whether the gotoNextPlaceholder command can be executed.
        /// </summary>
        /// <param name="parameter">Expected to be null.</param>
        /// <returns>Value indicating whether the command can be executed.</returns>
        private bool CanGotoNextPlaceholder(object parameter)
        {
            var currentIndex = placeholderTokens.IndexOf(this.CurrentPlaceholderToken);
            // The current token is the last one, so nothing follows it.
            if (currentIndex + 1 >= placeholderTokens.Count)
                return false;

            // Static text and code tokens are skipped; only List and SpecialList tokens can be
            // selected.
            var nextIndex = placeholderTokens.FindIndex(currentIndex + 1, t => t.Type == PlaceholderTokenType.List || t.Type == PlaceholderTokenType.SpecialList);
            return nextIndex != -1;
        }
    }
}
