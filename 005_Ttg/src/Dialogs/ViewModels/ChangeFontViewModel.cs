/*
 * Lets the user pick templates and a font for them, and refuses to proceed with a font that cannot
 * render all four styles. The constructor wraps each template in a selectable item and preselects
 * an optional one, and the select-all and select-none commands flip every item. Load restores the
 * last used font, and Save stores the current one under the same key. CanProceed requires at least
 * one selected template, and Proceed then tests the font.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;

using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public class ChangeFontViewModel : ViewModelBase, IPersistent, IProceedControl
    {
        private string selectedFont;

        private ICommand selectAllCommand;
        private ICommand selectNoneCommand;

        public ChangeFontViewModel(IEnumerable<TemplateInfo> templates, TemplateInfo selectedTemplate = null)
        {
            Templates = new ReadOnlyCollection<SelectableObject<TemplateInfo>>(
                templates.Select(t => new SelectableObject<TemplateInfo>(t)).ToList());

            // The preselected template is found with ==, and only the first match is marked. When
            // it is absent from the list, nothing is selected.
            if (selectedTemplate != null)
            {
                SelectableObject<TemplateInfo> template = Templates.FirstOrDefault(t => t.Object == selectedTemplate);
                if (template != null)
                {
                    template.IsSelected = true;
                }
            }
        }

        public ReadOnlyCollection<SelectableObject<TemplateInfo>> Templates { get; private set; }

        public string SelectedFont
        {
            get { return selectedFont; }
            set
            {
                if (selectedFont != value)
                {
                    selectedFont = value;
                    RaisePropertyChanged("SelectedFont");
                }
            }
        }

        public ICommand SelectAllCommand
        {
            get { return selectAllCommand ?? (selectAllCommand = new RelayCommand(SelectAll)); }
        }

        public ICommand SelectNoneCommand
        {
            get { return selectNoneCommand ?? (selectNoneCommand = new RelayCommand(SelectNone)); }
        }

        public bool Load()
        {
            // A null value falls back to Calibri. A stored value that is not a string makes the
            // cast throw.
            SelectedFont = (string)LoadValue("LastUsedFont") ?? "Calibri";
            return true;
        }

        public bool Save()
        {
            SaveValue("LastUsedFont", SelectedFont);
            return true;
        }

        private void SelectAll(object parameter)
        {
            foreach (var template in Templates)
            {
                template.IsSelected = true;
            }
        }

        private void SelectNone(object parameter)
        {
            foreach (var template in Templates)
            {
                template.IsSelected = false;
            }
        }

        public bool CanProceed
        {
            get
            {
                return Templates.Any(t => t.IsSelected);
            }
        }

        public bool Proceed()
        {
            try
            {
                // The fonts are built only as a test and are disposed at once. System.Drawing
                // throws ArgumentException when the family lacks one of the requested styles,
                // which sends control to the catch.
                using (Font Normal = new Font(SelectedFont, 11, FontStyle.Regular))
                using (Font Bold = new Font(SelectedFont, 11, FontStyle.Bold))
                using (Font Italic = new Font(SelectedFont, 11, FontStyle.Italic))
                using (Font Underline = new Font(SelectedFont, 11, FontStyle.Underline))
                {
                }
            }
            catch (ArgumentException)
            {
                // After the message lists the four required styles, returning false reports the
                // failure to the caller.
                Dialog.ShowInfo("Die gewählte Schriftart wird nicht unterstützt", "Es werden nur Schriftarten unterstützt, die über folgende Stile verfügen: normal, fett, kursiv und unterstrichen.");
                return false;
            }

            return true;
        }
    }
}
