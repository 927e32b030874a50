/*
 * Models a calendar appointment as a BusinessObject whose persistent properties are the columns of
 * the Appointments table. Every setter stores a value and calls OnPropertyChanged only when the
 * value differs, and that call sets HasChanged outside of loading. A static repository holds
 * loaded and saved instances and is exposed read-only. Load adds a record once, Save writes
 * changed or new objects and registers new ones, and Delete removes stored ones. Save and Delete
 * open the provider's connection only when it is closed and close it again afterwards.
 */
using System;
using System.Data;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
    /// <summary>
    /// A date of the calendar.
    /// </summary>
    [BusinessObject("Appointments")]
    public sealed class Appointment : BusinessObject
    {
        /// <summary>
        /// This repository is kept private and the public Repository wraps the same instance, so
        /// within this class only Load, Save and Delete add or remove entries.
        /// </summary>
        private static readonly Repository<Appointment> repository;

        private string subject;
        private string description;
        private string location;
        private DateTime? start;
        private DateTime? end;
        private bool? allDay;
        private int? label;
        private int? status;
        private int? type;
        private string recurrenceInfo;
        private string reminderInfo;

        /// <summary>
        /// Runs once before the type is first used, so Repository is set before any instance or
        /// static member is touched.
        /// </summary>
        static Appointment()
        {
            repository = new Repository<Appointment>();
            Repository = new ReadOnlyRepository<Appointment>(repository);
        }

        #region Properties

        /// <summary>
        /// Set only by the static constructor.
        /// </summary>
        [NotNull]
        public static ReadOnlyRepository<Appointment> Repository { get; private set; }

        /// <summary>
        /// The column name comes from the property name; the alias is the German name users see.
        /// </summary>
        [Persistent]
        [Alias("Betreff")]
        public string Subject
        {
            get { return subject; }
            set
            {
                // Equal values return early, so assigning the same text again does not mark the
                // object as changed.
                if (subject != value)
                {
                    subject = value;
                    OnPropertyChanged("Subject");
                }
            }
        }

        [Persistent, MaxLength]
        [Alias("Beschreibung")]
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        [Persistent]
        [Alias("Ort")]
        public string Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    location = value;
                    OnPropertyChanged("Location");
                }
            }
        }

        [Persistent]
        [Alias("Beginn")]
        public DateTime? Start
        {
            get { return start; }
            set
            {
                // This is a lifted comparison: null against a date counts as different, and null
                // against null counts as equal.
                if (start != value)
                {
                    start = value;
                    OnPropertyChanged("Start");
                }
            }
        }

        [Persistent]
        [Alias("Ende")]
        public DateTime? End
        {
            get { return end; }
            set
            {
                if (end != value)
                {
                    end = value;
                    OnPropertyChanged("End");
                }
            }
        }

        [Persistent]
        [Alias("Ganztägig")]
        public bool? AllDay
        {
            get { return allDay; }
            set
            {
                if (allDay != value)
                {
                    allDay = value;
                    OnPropertyChanged("AllDay");
                }
            }
        }

        [Persistent]
        [Alias("Beschriftung")]
        public int? Label
        {
            get { return label; }
            set
            {
                if (label != value)
                {
                    label = value;
                    OnPropertyChanged("Label");
                }
            }
        }

        [Persistent]
        [Alias("Status")]
        public int? Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        [Persistent]
        [Alias("Typ")]
        public int? Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        [Persistent, MaxLength]
        [Alias("Wiederholung")]
        public string RecurrenceInfo
        {
            get { return recurrenceInfo; }
            set
            {
                if (recurrenceInfo != value)
                {
                    recurrenceInfo = value;
                    OnPropertyChanged("RecurrenceInfo");
                }
            }
        }

        [Persistent, MaxLength]
        [Alias("Erinnerung")]
        public string ReminderInfo
        {
            get { return reminderInfo; }
            set
            {
                if (reminderInfo != value)
                {
                    reminderInfo = value;
                    OnPropertyChanged("ReminderInfo");
                }
            }
        }

        #endregion

        #region Methods

        public static void LoadRepository()
        {
            DataAccessManager.Provider.LoadRepository<Appointment>();
        }

        [NotNull]
        public static Appointment CreateNew(bool correctNullValues = false)
        {
            // The base constructor gives the new object a fresh Guid and sets IsNew.
            var appointment = new Appointment();

            // Without correction, every persistent value except Id stays null.
            if (correctNullValues)
            {
                CorrectNullValues(appointment);
            }

            return appointment;
        }

        /// <summary>
        /// Overwrites every value, not only the null ones: an existing subject is also reset to
        /// empty. Each assignment that changes a value raises a change notification and sets
        /// HasChanged. A null argument fails on the first assignment.
        /// </summary>
        public static void CorrectNullValues(Appointment appointment)
        {
            appointment.Tags = string.Empty;
            appointment.Subject = string.Empty;
            appointment.Description = string.Empty;
            appointment.Location = string.Empty;
            appointment.Start = MyDateTime.Today;
            appointment.End = MyDateTime.Today;
            appointment.AllDay = false;
            appointment.Label = 0;
            appointment.Status = 0;
            appointment.Type = 0;
            appointment.RecurrenceInfo = string.Empty;
            appointment.ReminderInfo = string.Empty;
        }

        public override void CorrectNullValues()
        {
            CorrectNullValues(this);
        }

        public override string ToString()
        {
            // A null subject yields empty text.
            return Subject ?? string.Empty;
        }

        public override void Load([NotNull] IDataReader reader)
        {
            // A deleted object cannot be reloaded; Delete sets IsDeleted, and only Save clears it
            // again.
            if (IsDeleted)
            {
                throw new InvalidOperationException();
            }

            // Properties are set while IsLoading is true, so they do not set HasChanged; reader
            // columns without a matching writable property are skipped.
            LoadFromDataReader(reader);

            // Loading the same object again refreshes its values but adds it to the repository
            // only the first time.
            if (!IsLoaded)
            {
                repository.Add(this);
                IsLoaded = true;
            }

            // The object now matches its stored record, so it counts as stored and unchanged.
            IsNew = false;
            HasChanged = false;
        }

        public override void Save()
        {
            // Records whether this call found the connection closed, so the finally block closes
            // only a connection that this call opened.
            var isConnectionClosed = !DataAccessManager.Provider.IsConnectionOpen;
            try
            {
                if (isConnectionClosed)
                {
                    DataAccessManager.Provider.OpenConnection(true);
                }

                // A new object is written even if nothing changed since its creation; an unchanged
                // stored object causes no database call.
                if (HasChanged || IsNew)
                {
                    DataAccessManager.Provider.SaveBusinessObject(this);
                    HasChanged = false;
                }

                // This runs after the write, so if SaveBusinessObject throws, a new object stays
                // out of the repository and is still marked new.
                if (IsNew)
                {
                    repository.Add(this);
                    IsNew = false;
                }

                // Saving a deleted object writes it again as a new record, because Delete leaves
                // IsNew set to true.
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
            // Repeated Delete calls do nothing.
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

                // An object that was never stored has no record to remove and is not in the
                // repository.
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

            // Reached only if the database call did not throw; the flags then mark the object as
            // deleted and, for a later Save, as new.
            IsNew = true;
            IsDeleted = true;
            HasChanged = false;
        }

        #endregion
    }
}
