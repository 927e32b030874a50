/*
 * Represents a stored text module with packet, category, group, number, text and usage, plus a
 * color flag and a favorite mark. Every loaded or saved module is kept in a static repository that
 * only this class changes, while other code reads it through the Repository wrapper. Load adds a
 * module on its first load, Save writes it and adds it when new, and Delete removes both its row
 * and its entry. A static counter nests multi updates and raises MultiUpdateEnded once the
 * outermost one ends. Two modules are equal when they are the same object, share an Id or hold the
 * same content.
 */
using System;
using System.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
    [BusinessObject("TextModules")]
    public sealed class TextModule : BusinessObject, IEquatable<TextModule>
    {
        /// <summary>
        /// Writable store that only this class fills and empties; outside code sees it through
        /// Repository.
        /// </summary>
        private static readonly Repository<TextModule> repository;
        /// <summary>
        /// Nesting depth of BeginMultiUpdate calls not yet ended; shared by all text modules.
        /// </summary>
        private static int multiUpdateCount;

        private string packet;
        private string category;
        private string group;
        private int? number;
        private string text;
        private string usage;
        private int? flag;
        private bool? isFavorite;

        /// <summary>
        /// Runs before any static member is used, so Repository is set before anyone can read it.
        /// </summary>
        static TextModule()
        {
            repository = new Repository<TextModule>();
            Repository = new ReadOnlyRepository<TextModule>(repository);
        }

        /// <summary>
        /// Occurs when the last of several nested multi updates has ended.
        /// </summary>
        public static event EventHandler MultiUpdateEnded;

        #region Properties

        [NotNull]
        public static ReadOnlyRepository<TextModule> Repository { get; private set; }

        /// <summary>
        /// Gets a value indicating whether many text modules are being changed at once.
        /// </summary>
        public static bool IsMultiUpdate
        {
            // True from the first BeginMultiUpdate until its matching EndMultiUpdate; after two
            // Begins and one End it is still true.
            get { return multiUpdateCount > 0; }
        }

        [Persistent]
        [Alias("Paket")]
        public string Packet
        {
            get { return packet; }
            set
            {
                // Assigning the current value raises nothing and leaves HasChanged alone; a real
                // change goes through OnPropertyChanged, which marks the module changed unless it
                // is being loaded. The other setters follow the same pattern.
                if (packet != value)
                {
                    packet = value;
                    OnPropertyChanged("Packet");
                }
            }
        }

        [Persistent]
        [Alias("Kategorie")]
        public string Category
        {
            get { return category; }
            set
            {
                if (category != value)
                {
                    category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        [Persistent]
        [Alias("Gruppe")]
        public string Group
        {
            get { return group; }
            set
            {
                if (group != value)
                {
                    group = value;
                    OnPropertyChanged("Group");
                }
            }
        }

        [Persistent]
        [Alias("Nummer")]
        public int? Number
        {
            get { return number; }
            set
            {
                if (number != value)
                {
                    number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        [Persistent, MaxLength]
        [Alias("Text")]
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        [Persistent, MaxLength]
        [Alias("Verwendung")]
        public string Usage
        {
            get { return usage; }
            set
            {
                if (usage != value)
                {
                    usage = value;
                    OnPropertyChanged("Usage");
                }
            }
        }

        [Persistent]
        public int? Flag
        {
            get { return flag; }
            set
            {
                if (flag != value)
                {
                    flag = value;
                    OnPropertyChanged("Flag");
                    // The five color properties are computed from Flag, so bound views learn of
                    // their change only through these extra notifications.
                    OnPropertyChanged("IsYellow");
                    OnPropertyChanged("IsGreen");
                    OnPropertyChanged("IsBlue");
                    OnPropertyChanged("IsViolet");
                    OnPropertyChanged("IsRed");
                }
            }
        }

        [Persistent]
        [Alias("Favorit")]
        public bool? IsFavorite
        {
            get { return isFavorite; }
            set
            {
                if (isFavorite != value)
                {
                    isFavorite = value;
                    OnPropertyChanged("IsFavorite");
                }
            }
        }

        /// <summary>
        /// Has no field of its own; it reads Flag on every call.
        /// </summary>
        public bool IsYellow
        {
            get { return Flag == TextModuleFlag.Yellow; }
        }

        public bool IsGreen
        {
            get { return Flag == TextModuleFlag.Green; }
        }

        public bool IsBlue
        {
            get { return Flag == TextModuleFlag.Blue; }
        }

        public bool IsViolet
        {
            get { return Flag == TextModuleFlag.Violet; }
        }

        public bool IsRed
        {
            get { return Flag == TextModuleFlag.Red; }
        }

        #endregion

        #region Methods

        public static void LoadRepository()
        {
            // Reading the records is left to the current data access provider.
            DataAccessManager.Provider.LoadRepository<TextModule>();
        }

        /// <summary>
        /// Starts changing many text modules at once; listeners of the repository wait for <see cref="MultiUpdateEnded"/>.
        /// </summary>
        public static void BeginMultiUpdate()
        {
            // Each call needs a matching EndMultiUpdate, otherwise the count never returns to zero
            // and MultiUpdateEnded is never raised.
            multiUpdateCount++;
        }

        public static void EndMultiUpdate()
        {
            // An End without a Begin is ignored, so the count never goes below zero and no extra
            // event is raised.
            if (multiUpdateCount == 0)
            {
                return;
            }

            multiUpdateCount--;

            // Only the outermost End raises the event: Begin, Begin, End, End takes the count 1,
            // 2, 1, 0 and raises it once, at the last call.
            if (multiUpdateCount == 0)
            {
                // Copying the delegate first keeps the null check and the call on the same handler
                // list; the sender is null because the event is static.
                var handler = MultiUpdateEnded;
                if (handler != null)
                {
                    handler(null, EventArgs.Empty);
                }
            }
        }

        [NotNull]
        public static TextModule CreateNew(bool correctNullValues = false)
        {
            // The base constructor gives the module a new Guid and marks it new; its persistent
            // properties stay null until corrected or set.
            var textModule = new TextModule();

            if (correctNullValues)
            {
                CorrectNullValues(textModule);
            }

            return textModule;
        }

        public static void CorrectNullValues(TextModule textModule)
        {
            // Each assignment goes through a setter, so values that change here mark the module as
            // changed and raise PropertyChanged; Tags is reset too, though it belongs to the base
            // class. A null module throws NullReferenceException here.
            textModule.Tags = string.Empty;
            textModule.Packet = string.Empty;
            textModule.Category = string.Empty;
            textModule.Group = string.Empty;
            textModule.Number = 0;
            textModule.Text = string.Empty;
            textModule.Usage = string.Empty;
            textModule.Flag = TextModuleFlag.None;
            textModule.IsFavorite = false;
        }

        public override void CorrectNullValues()
        {
            CorrectNullValues(this);
        }

        public override string ToString()
        {
            // Never returns null; a module without text shows as an empty string.
            return Text ?? string.Empty;
        }

        public override string ValidatePropertyValue(string propertyName, object propertyValue)
        {
            // The caption is the German name of the property, or its plain name when none is
            // found.
            var caption = GetLocalizedName(propertyName);

            // Packet, Category and Text must not be null or empty; a text of only spaces still
            // passes, since IsNullOrEmpty is used. The cast expects a string value for these three
            // names.
            if ((propertyName == "Packet" || propertyName == "Category" || propertyName == "Text") && string.IsNullOrEmpty((string)propertyValue))
            {
                return string.Format(Strings.ValueMustNotBeEmpty, caption);
            }

            // Number may be 0 but not null.
            if (propertyName == "Number" && propertyValue == null)
            {
                return string.Format(Strings.ValueMustNotBeEmpty, caption);
            }

            // All other properties go to the base check, which accepts any value.
            return base.ValidatePropertyValue(propertyName, propertyValue);
        }

        public override void Load([NotNull] IDataReader reader)
        {
            // A deleted module must not be loaded again; it becomes loadable after Save clears
            // IsDeleted.
            if (IsDeleted)
            {
                throw new InvalidOperationException();
            }

            LoadFromDataReader(reader);

            // Only the first load adds the module to the repository, so reloading a loaded one
            // refreshes its values without a second entry.
            if (!IsLoaded)
            {
                repository.Add(this);
                IsLoaded = true;
            }

            // After loading, the module matches its stored record, so it is neither new nor
            // changed.
            IsNew = false;
            HasChanged = false;
        }

        public override void Save()
        {
            // Remembers whether the connection was closed so the finally block closes only a
            // connection opened here; one opened by the caller stays open for further calls.
            var isConnectionClosed = !DataAccessManager.Provider.IsConnectionOpen;
            try
            {
                if (isConnectionClosed)
                {
                    DataAccessManager.Provider.OpenConnection(true);
                }

                // A stored module that has not changed is not written again; a new one is always
                // written.
                if (HasChanged || IsNew)
                {
                    DataAccessManager.Provider.SaveBusinessObject(this);
                    // Cleared only after SaveBusinessObject returns, so a failed write keeps the
                    // module marked as changed and new.
                    HasChanged = false;
                }

                // Added after the write, so a module that failed to save never enters the
                // repository.
                if (IsNew)
                {
                    repository.Add(this);
                    IsNew = false;
                }

                // Saving a deleted module, which Delete left marked new, writes it as new and
                // makes it a live module again.
                IsDeleted = false;
            }
            finally
            {
                if (isConnectionClosed)
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }
        }

        public override void Delete()
        {
            // A second Delete does nothing.
            if (IsDeleted)
            {
                return;
            }

            var isConnectionClosed = !DataAccessManager.Provider.IsConnectionOpen;
            try
            {
                if (isConnectionClosed)
                {
                    DataAccessManager.Provider.OpenConnection(true);
                }

                // A module that was never saved has no row and no repository entry to remove; the
                // entry goes only after the row is deleted, so a failing delete leaves it in
                // place.
                if (!IsNew)
                {
                    DataAccessManager.Provider.DeleteBusinessObject(this);
                    repository.RemoveReference(this);
                }
            }
            finally
            {
                if (isConnectionClosed)
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }

            // Marked new again, so a later Save inserts it afresh and puts it back into the
            // repository.
            IsNew = true;
            IsDeleted = true;
            HasChanged = false;
        }

        /// <summary>
        /// Compares the content that makes a module unique: Packet, Category, Group, Number and
        /// Text, with ordinal, case-sensitive string comparison. Usage, Flag, IsFavorite, Tags and
        /// Id are ignored, and null differs from an empty string.
        /// </summary>
        public bool IsDuplicateOf(TextModule textModule)
        {
            Release.Validate<ArgumentNullException>(textModule != null);

            return Packet == textModule.Packet &&
                   Category == textModule.Category &&
                   Group == textModule.Group &&
                   Number == textModule.Number &&
                   Text == textModule.Text;
        }

        #endregion

        #region Equals and GetHashCode implementation

        public override bool Equals(object textModule)
        {
            // Null or any other type is never equal.
            return textModule is TextModule && Equals((TextModule)textModule);
        }

        public bool Equals(TextModule textModule)
        {
            if (textModule == null)
            {
                return false;
            }

            // Two modules with different Ids but the same packet, category, group, number and text
            // are equal, through IsDuplicateOf.
            return ReferenceEquals(this, textModule) || Id.Equals(textModule.Id) || IsDuplicateOf(textModule);
        }

        /// <summary>
        /// With a constant hash all modules share one bucket in hashed collections, which then rely
        /// on Equals alone.
        /// </summary>
        public override int GetHashCode()
        {
            // Equal modules may share only the Id or only the content, so no field is common to all equal pairs.
            return 0;
        }

        #endregion
    }
}
