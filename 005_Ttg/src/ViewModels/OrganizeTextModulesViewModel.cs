/*
 * Collects a new packet, category and group for a list of text modules passed in by the caller,
 * along with an organization mode. The constructor builds the three choice lists from the distinct
 * values found in TextModule.Repository and sorts them. It then puts the NoChangeText sentinel in
 * front of each list and uses it as the initial choice. CanProceed allows the step only once a
 * mode is chosen and at least one of the three choices differs from the sentinel. The selected
 * modules are kept only to report their Count, and Proceed changes nothing and returns true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.BusinessLogicLayer.Models;

namespace Jalbebex.Ttg.ViewModels
{
	public sealed class OrganizeTextModulesViewModel : ViewModelBase, IProceedControl
    {
        /// <summary>
        /// Kept as given by the caller, not copied; Count reads its current size on each access.
        /// </summary>
        private readonly IList<TextModule> selectedTextModules;
        /// <summary>
        /// Sentinel meaning the current value is kept. CanProceed compares it by value, so a real
        /// packet, category or group with exactly this text cannot be told apart from it.
        /// </summary>
        public const string NoChangeText = "Keine Änderung";

        
        public OrganizeTextModulesViewModel(IList<TextModule> selectedTextModules)
        {
            this.selectedTextModules = selectedTextModules;
            // Distinct then OrderBy yields each existing value once in ascending default string
            // order, e.g. packets "B", "A", "B" become ["A", "B"]; ToList gives a mutable list so
            // the sentinel can be inserted.
            this.Packets = TextModule.Repository.Select(t => t.Packet).Distinct().OrderBy(p => p).ToList();
            this.Categories = TextModule.Repository.Select(t => t.Category).Distinct().OrderBy(c => c).ToList();
            this.Groups = TextModule.Repository.Select(t => t.Group).Distinct().OrderBy(g => g).ToList();
            // Inserted after sorting so the sentinel is always the first entry, giving
            // [NoChangeText, "A", "B"] in the example above.
            this.Packets.Insert(0, NoChangeText);
            this.Categories.Insert(0, NoChangeText);
            this.Groups.Insert(0, NoChangeText);
            this.NewPacket = NoChangeText;
            this.NewCategory = NoChangeText;
            this.NewGroup = NoChangeText;
        }


        #region Properties nach außen
        public IList<string> Packets { get; private set; }

        public IList<string> Categories { get; private set; }

        public IList<string> Groups { get; private set; }

        /// <summary>
        /// Null until a mode is picked; CanProceed stays false while it is null.
        /// </summary>
        private OrganizationMode? mode;

        public OrganizationMode? Mode
        {
            get { return this.mode; }
            set
            {
                if (this.mode != value)
                {
                    this.mode = value;
                    this.RaisePropertyChanged("Mode");
                }
            }
        }

        private string newPacket;

        public string NewPacket
        {
            get { return this.newPacket; }
            set
            {
                if (this.newPacket != value)
                {
                    this.newPacket = value;
                    this.RaisePropertyChanged("NewPacket");
                }
            }
        }

        private string newCategory;

        public string NewCategory
        {
            get { return this.newCategory; }
            set
            {
                if (this.newCategory != value)
                {
                    this.newCategory = value;
                    this.RaisePropertyChanged("NewCategory");
                }
            }
        }

        private string newGroup;

        public string NewGroup
        {
            get { return this.newGroup; }
            set
            {
                if (this.newGroup != value)
                {
                    this.newGroup = value;
                    this.RaisePropertyChanged("NewGroup");
                }
            }
        }

        /// <summary>
        /// Example: with Mode set, NewPacket = "A" and category and group left at NoChangeText, it
        /// is true. With all three left at NoChangeText, or any of them blank, it is false.
        /// </summary>
        public bool CanProceed
        {
            get { return this.Mode != null && !string.IsNullOrWhiteSpace(this.NewPacket) && !string.IsNullOrWhiteSpace(this.NewCategory) &&
                         !string.IsNullOrWhiteSpace(this.NewGroup) &&
                         (this.NewPacket != NoChangeText || this.NewCategory != NoChangeText || this.NewGroup != NoChangeText); }
        }

        public int Count
        {
            get { return this.selectedTextModules.Count; }
        }
        #endregion

        #region Methoden nach außen
        /// <summary>
        /// The chosen values are not applied to the selected modules here; the method only reports
        /// success.
        /// </summary>
        public bool Proceed()
        {
            return true;
        }
        #endregion

        #region Methoden nach innen
        /// <summary>
        /// Looks up the property by reflection and returns a German message when NewPacket,
        /// NewCategory or NewGroup is blank; every other name, including Mode, yields null.
        /// </summary>
        protected override string ValidateProperty(string propertyName)
        {
            PropertyInfo prop = GetType().GetProperty(propertyName);

            if (propertyName == "NewPacket")
            {
                var newPacket = (string) prop.GetValue(this, null);
                if (string.IsNullOrWhiteSpace(newPacket))
                    return "Der Inhalt von \"Paket\" darf nicht leer sein";
                else
                    return null;
            }
            if (propertyName == "NewCategory")
            {
                var newCategory = (string)prop.GetValue(this, null);
                if (string.IsNullOrWhiteSpace(newCategory))
                    return "Der Inhalt von \"Kategorie\" darf nicht leer sein";
                else
                    return null;
            }
            if (propertyName == "NewGroup")
            {
                var newGroup = (string)prop.GetValue(this, null);
                if (string.IsNullOrWhiteSpace(newGroup))
                    return "Der Inhalt von \"Gruppe\" darf nicht leer sein";
                else
                    return null;
            }
            return null;
        }
        #endregion
    }
}
