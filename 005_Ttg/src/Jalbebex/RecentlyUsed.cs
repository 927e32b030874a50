using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Jalbebex
    .Ttg.Data
{
    /// <summary>
    ///		Manage the recently used entities.
    ///		Stored in local configuration.
    /// </summary>
    public static class RecentlyUsed
    {
        /// <summary>
        /// Also the number of configuration keys, numbered 1 to 15.
        /// </summary>
        public const int Maximum = 15;

        static RecentlyUsed()
        {
            LastUsedTextModules = new ObservableCollection<TextModule>();
            // A read-only view over the same collection, so callers see every change but cannot
            // edit it.
            TextModules = new ReadOnlyObservableCollection<TextModule>(
                LastUsedTextModules);
        }

        public static ReadOnlyObservableCollection<TextModule> TextModules { get; private set; }

        public static void AddTextModule(TextModule textModule)
        {
            Release.Validate<ArgumentNullException>(textModule != null);
            Release.Validate<ArgumentException>(!textModule.IsDeleted);

            // Move to first?
            if (LastUsedTextModules.ContainsReference(textModule))
            {
                // The handler is already attached here, so only the position changes and it stays
                // subscribed once.
                LastUsedTextModules.RemoveReference(textModule);

                LastUsedTextModules.Insert(0, textModule);
            }

            // Insert as first?
            else
            {
                // Make room?
                if (LastUsedTextModules.Count >= Maximum)
                {
                    var last = LastUsedTextModules[LastUsedTextModules.Count - 1];

                    // Detach before dropping, so the static handler no longer reacts to the
                    // evicted module.
                    last.PropertyChanged -= TextModulePropertyChanged;
                    LastUsedTextModules.RemoveReference(last);
                }

                textModule.PropertyChanged += TextModulePropertyChanged;
                LastUsedTextModules.Insert(0, textModule);
            }
        }

        public static void Load()
        {
            // Detach every handler before clearing; the reload subscribes each entry again.
            foreach (var textModule in LastUsedTextModules)
            {
                textModule.PropertyChanged -= TextModulePropertyChanged;
            }

            LastUsedTextModules.Clear();

            LoadTextModules();
        }

        public static void Save()
        {
            SaveTextModules();
        }

        private static void LoadTextModules()
        {
            var loaded = new List<TextModule>();

            for (var i = 1; i <= Maximum; i++)
            {
                var key = "RecentlyUsed.TextModule." + i;
                var id = (Guid?)AppConfig.GetValue(key);

                if (id == null)
                {
                    // The first missing key ends the list. Ids no longer in the repository are
                    // skipped without stopping.
                    break;
                }

                var textModule = TextModule.Repository.FirstOrDefault(
                    t => t.Id == id.GetValueOrDefault());

                if (textModule != null)
                {
                    loaded.Add(textModule);
                }
            }

            // Add the oldest first so the most recent ends up in front.
            for (var i = loaded.Count - 1; i >= 0; i--)
            {
                // Each add inserts at index 0, so adding oldest first restores the saved order:
                // keys 1..3 holding A, B, C are added as C, B, A and end up A, B, C.
                AddTextModule(loaded[i]);
            }
        }

        private static void SaveTextModules()
        {
            for (var i = 0; i < LastUsedTextModules.Count; i++)
            {
                var key = "RecentlyUsed.TextModule." + (i + 1);
                var textModule = LastUsedTextModules[i];

                AppConfig.SetValue(key, textModule.Id);
            }
        }

        private static void TextModulePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A module that becomes deleted removes itself from the list.
            if (sender is TextModule && args != null && args.PropertyName == "IsDeleted")
            {
                var textModule = (TextModule)sender;

                if (textModule.IsDeleted)
                {
                    textModule.PropertyChanged -= TextModulePropertyChanged;
                    LastUsedTextModules.RemoveReference(textModule);
                }
            }
        }

        private static readonly ObservableCollection<TextModule> LastUsedTextModules;
    }
}
