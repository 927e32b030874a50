/*
 * Builds the choice of packet and categories for printing the text module overview from the loaded
 * text modules, and keeps that choice between sessions. The packet list starts with the
 * all-packets wildcard, and every category starts selected. Load applies the stored packet and the
 * stored selection, and Save writes both back as strings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Die Auswahl für den Druck der Textbausteinübersicht: ein Paket (oder alle) und die Kategorien.
    /// </summary>
    public sealed class TextModulePrepressViewModel : ViewModelBase, IPersistent
    {
        private string currentPacket;

        public TextModulePrepressViewModel()
        {
            // Null or empty packets are dropped, and the rest are deduplicated and sorted after
            // the wildcard; for example, modules with packets B, A, B and none give the wildcard,
            // A, B.
            Packets = new ReadOnlyCollection<string>(new[] { Wildcard.AllPackets }.Concat(TextModule.Repository.Select(t => t.Packet).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p)).ToList());
            // Categories are not filtered, so a null or empty category becomes an entry of its
            // own.
            Categories = new ReadOnlyCollection<SelectableObject<string>>(TextModule.Repository.Select(t => t.Category).Distinct().OrderBy(c => c).Select(c => new SelectableObject<string>(c, true)).ToList());
            // The field is assigned directly, so no change notification is raised during
            // construction.
            currentPacket = Wildcard.AllPackets;
        }

        public ReadOnlyCollection<string> Packets { get; private set; }

        public ReadOnlyCollection<SelectableObject<string>> Categories { get; private set; }

        public string CurrentPacket
        {
            get { return currentPacket; }
            set
            {
                if (currentPacket != value)
                {
                    currentPacket = value;
                    RaisePropertyChanged(nameof(CurrentPacket));
                }
            }
        }

        public bool Load()
        {
            var packet = (string)LoadValue("CurrentPacket");
            // A stored packet that no longer exists leaves the wildcard selected.
            if (packet != null && Packets.Contains(packet))
                CurrentPacket = packet;
            var categories = (string)LoadValue("SelectedCategories");
            if (categories != null)
            {
                // Names are matched exactly: a category missing from the stored list is
                // deselected, and stored names without a category are ignored. An empty stored
                // string deselects all categories except one named empty.
                var selected = new HashSet<string>(categories.Split('|'));
                foreach (var category in Categories)
                    category.IsSelected = selected.Contains(category.Object);
            }
            return true;
        }

        public bool Save()
        {
            SaveValue("CurrentPacket", CurrentPacket);
            // The selected names are joined by '|', so categories A and C give "A|C", and no
            // selection gives an empty string.
            SaveValue("SelectedCategories", string.Join("|", Categories.Where(c => c.IsSelected).Select(c => c.Object)));
            return true;
        }
    }
}
