/*
 * Builds a new text module from the target TextBox when the trigger fires and opens it in a modal
 * child window for editing. The selected text becomes the module's text, or the whole text if
 * nothing is selected. The active packet is used unless it is the all-packets wildcard. The
 * category comes from a Rating or Subject found in the box's Tag.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.Actions
{
    public sealed class SaveAsTextModuleAction : TargetedTriggerAction<TextBox>
    {
        #region --- Protected methods ---

        protected override void Invoke(object parameter)
        {
            // 1. Neues Textmodul aufbereiten
            var control = Target;
            var rating = control.Tag is Rating ? (Rating)control.Tag : null;
            var subject = control.Tag is Subject ? (Subject)control.Tag : null;
            var textModule = TextModule.CreateNew(true);

            if (Data.Active.Packet != null && Data.Active.Packet != Wildcard.AllPackets)
            {
                textModule.Packet = Data.Active.Packet;
            }

            // A Rating tag gives its subject's title and a Subject tag gives its own title; any
            // other Tag leaves the category null.
            textModule.Category = rating != null
                ? rating.Subject.Title
                : subject != null
                    ? subject.Title
                    : null;

            textModule.Text = string.IsNullOrEmpty(control.SelectedText) ? control.Text : control.SelectedText;
            textModule.IsFavorite = false;

            var textModuleVM = new TextModuleViewModel(textModule);
            var textModuleView = new TextModuleView();

            // 2. ChildWindow anlegen
            var window = new ChildWindow(textModuleVM, textModuleView, Strings.Close, null, null);
            // The window gets the close label, and null for the second label and for the callback.
            window.ShowModal();
        }

        #endregion
    }
}
