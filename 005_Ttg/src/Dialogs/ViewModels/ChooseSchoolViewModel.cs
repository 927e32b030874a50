using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// stellt ein MVVM-Modell zur Auswahl einer Schule im TTG 8000 GO dar
    /// </summary>
    public sealed class ChooseSchoolViewModel : ViewModelBase
    {
        #region Public fields

        /// <summary>
        /// Enthält die Namen der Schulen
        /// </summary>
        public ReadOnlyCollection<String> SchoolNames { get; private set; }

        #endregion

        #region Private fields

        private readonly Dictionary<String, String> schools;
        private String selectedSchoolName;

        #endregion

        #region Constructor

        /// <summary>
        /// erzeugt ein neues MVVM-Modell zur Auswahl einer Schule im TTG 8000 GO
        /// </summary>
        public ChooseSchoolViewModel()
        {
            this.schools = new Dictionary<String, String>();
            this.LoadSchools();

            // a fixed snapshot, so it must be built after LoadSchools
            this.SchoolNames = new ReadOnlyCollection<String>(this.schools.Select(s => s.Key).ToArray());
            // prefers the name built in LoadSchools from that type and state, else the first
            // school; stays null when the file lists no schools
            this.SelectedSchoolName = this.SchoolNames.FirstOrDefault(s => s == "Grundschule Niedersachsen") ?? this.SchoolNames.FirstOrDefault();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// ruft den Namen der ausgewählten Schule ab oder legt diesen fest
        /// </summary>
        public String SelectedSchoolName
        {
            get { return this.selectedSchoolName; }
            set
            {
                if (this.selectedSchoolName != value)
                {
                    this.selectedSchoolName = value;
                    this.RaisePropertyChanged(nameof(this.SelectedSchoolName));
                    // SelectedArchiveFileName is looked up from the selected name, so bindings to
                    // it must refresh too
                    this.RaisePropertyChanged(nameof(this.SelectedArchiveFileName));
                }
            }
        }

        /// <summary>
        /// ruft den Archivdateinamen der ausgewählten Schule ab
        /// </summary>
        public String SelectedArchiveFileName => this.SelectedSchoolName != null ? this.schools[this.SelectedSchoolName] : null;

        #endregion

        #region Private functions

        private void LoadSchools()
        {
            // Schulen laden
            foreach (var school in XDocument.Load(Path.Combine(Folder.StaticDataObsolete, "Schools.xml")).Root.Elements("School"))
            {
                var stateElement = school.Element("State");
                var schoolTypeElement = school.Element("SchoolType");
                var archiveFileNameElement = school.Element("ArchiveFileName");
                // key is school type, a space, then state, so "Grundschule" and "Niedersachsen"
                // give "Grundschule Niedersachsen"; a duplicate pair makes Add throw, and a
                // missing element throws on .Value
                this.schools.Add(schoolTypeElement.Value + " " + stateElement.Value, archiveFileNameElement.Value);
            }
        }

        #endregion
    }
}
