/*
 * A WPF behavior for a TextBox that fixes the word just typed when a word-ending key is released.
 * The constructor loads tab-separated word pairs into a dictionary. TextBoxKeyUp scans back from
 * the caret to the previous whitespace to find the word. It first repairs two wrong casing
 * patterns, then looks the word up in the dictionary ignoring case, and swaps it in through the
 * selection. Init and Free guard the KeyUp and Unloaded subscriptions with two flags. Loaded calls
 * Init again, so the handlers come back after an unload.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace Jalbebex.Ttg.Engine.Behaviors
{
    public sealed class AutoCorrectBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Replacement text keyed by the word as written in the file; TextBoxKeyUp compares keys
        /// ignoring case.
        /// </summary>
        private readonly Dictionary<string, string> dictionary;
        /// <summary>
        /// True while KeyUp and Unloaded are subscribed; Free resets it so a later Loaded can
        /// subscribe again.
        /// </summary>
        private bool isInitialized;
        private bool isFree;
        
        public AutoCorrectBehavior()
        {
            var filename = "AutoCorrect.dic";
            var mainFile = Path.Combine(Folder.DynamicData, filename);
            // A file under Folder.DynamicData takes precedence; MainData.LoadLines is used only
            // when that file does not exist.
            var lines = File.Exists(mainFile) ? File.ReadAllLines(mainFile) : MainData.LoadLines(filename);
            // Blank lines are skipped, and only lines that split on tabs into exactly two
            // non-empty parts are kept. Keys are trimmed and grouped, so the first of any
            // duplicate key wins. For example "teh\tthe" maps "teh" to "the".
            this.dictionary = lines.Where(line => !string.IsNullOrWhiteSpace(line)).Select(line => line.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(values => values.Length == 2).GroupBy(values => values[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObjectLoaded;
            // Subscribes now as well as on Loaded; the isInitialized guard keeps the second call
            // from adding the handlers twice.
            Init();
        }

        protected override void OnDetaching()
        {
            Free();
            this.AssociatedObject.Loaded -= AssociatedObjectLoaded;
            base.OnDetaching();
        }
        
        private void AssociatedObjectLoaded(object sender, RoutedEventArgs args)
        {
            // After an Unloaded has run Free, this is what re-subscribes when the box is shown
            // again.
            Init();
        }

        private void AssociatedObjectUnloaded(object sender, RoutedEventArgs args)
        {
            Free();
        }

        private void Init()
        {
            if (!this.isInitialized)
            {
                this.AssociatedObject.Unloaded += AssociatedObjectUnloaded;
                this.AssociatedObject.KeyUp += TextBoxKeyUp;
                this.isInitialized = true;
                this.isFree = false;
            }
        }

        private void Free()
        {
            if (this.isInitialized && !this.isFree)
            {
                this.AssociatedObject.KeyUp -= TextBoxKeyUp;
                this.AssociatedObject.Unloaded -= AssociatedObjectUnloaded;
                this.isFree = true;
                this.isInitialized = false;
            }
        }
        
        private void TextBoxKeyUp(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Space ||
                args.Key == Key.Return ||
                args.Key == Key.Tab ||
                (args.Key == Key.D9 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)) ||
                (args.Key == Key.D7 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)) ||
                (args.Key == Key.D1 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)) ||
                (args.Key == Key.Oem2 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)) || // ?
                (args.Key == Key.Oem4 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)) || // {
                args.Key == Key.OemComma ||
                args.Key == Key.OemPeriod ||
                (args.Key == Key.D2 && args.KeyboardDevice.Modifiers.IsFlagSet(ModifierKeys.Shift)))     // @
            {
                var text = this.AssociatedObject.Text;
                var separatedIndex = -1;
                // The caret sits after the separator just typed, so caret-1 is the separator and
                // caret-2 is the word's last character. Return steps back one more to skip the
                // two-character line break.
                int lengthOffset = 2;
                if (args.Key == Key.Return)
                {
                    lengthOffset++;
                }

                var builder = new StringBuilder();
                // Walks left from the word's last character and prepends each character until it
                // reaches whitespace or the start of the text. With "hello teh " and the caret at
                // 10, the scan starts at index 8, stops at the space at 5, and gives the word
                // "teh" starting at 6.
                for (int i = this.AssociatedObject.CaretIndex - lengthOffset; i >= 0; i--)
                {
                    var @char = text[i];
                    if (Char.IsWhiteSpace(@char))
                    {
                        separatedIndex = i + 1;
                        break;
                    }
                    
                    builder.Insert(0, @char);
                }

                // No whitespace was found, so the word starts at the beginning of the text.
                if (separatedIndex < 0)
                {
                    separatedIndex = 0;
                }

                if (builder.Length > 0)
                {
                    string autoCorrected = null;
                    // Two leading capitals followed only by lowercase letters are fixed, so
                    // "HEllo" becomes "Hello". Words of length two are left alone.
                    if (builder.Length > 2 && Char.IsUpper(builder[0]) && Char.IsUpper(builder[1]))
                    {
                        if (builder.ToString().Substring(2).All(Char.IsLower))
                        {
                            autoCorrected = builder[0].ToString().ToUpper() + builder.ToString().Substring(1).ToLower();
                        }
                    }
                    
                    // A lowercase first letter followed only by capitals is inverted to title
                    // case, so "hELLO" becomes "Hello".
                    if (autoCorrected == null && builder.Length > 1 && Char.IsLower(builder[0]))
                    {
                        
                        if (builder.ToString().Substring(1).All(Char.IsUpper))
                        {
                            autoCorrected = builder[0].ToString().ToUpper() + builder.ToString().Substring(1).ToLower();
                        }
                    }
                    
                    if (autoCorrected != null)
                    {
                        builder = new StringBuilder(autoCorrected);
                    }
                    
                    // A linear, case-insensitive search of the dictionary. If the word starts with
                    // a capital and is longer than one character, the replacement's first letter
                    // is capitalised, so "Teh" with the pair teh→the gives "The".
                    foreach (var pair in this.dictionary)
                    {
                        var isTitle = Char.IsUpper(builder[0]) && builder.Length > 1;
                        if (pair.Key.ToLower() == builder.ToString().ToLower())
                        {
                            autoCorrected = isTitle ? pair.Value[0].ToString().ToUpper() + pair.Value.Substring(1) : pair.Value;
                            break;
                        }
                    }
                    
                    if (autoCorrected != null)
                    {
                        // Selects the original word, which is as long as builder because the
                        // casing fixes keep the length, and replaces it through SelectedText.
                        this.AssociatedObject.SelectionStart = separatedIndex;
                        this.AssociatedObject.SelectionLength = builder.Length;
                        this.AssociatedObject.SelectedText = autoCorrected;
                        // The +1 puts the caret past the separator that triggered the correction.
                        this.AssociatedObject.SelectionStart = separatedIndex + autoCorrected.Length + 1;
                        this.AssociatedObject.SelectionLength = 0;
                    }
                }
            }
        }
    }
}
