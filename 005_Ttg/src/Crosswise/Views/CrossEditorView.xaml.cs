/*
 * Window that hosts the crosswise editor. It restores its saved window state on creation and saves
 * it again when closed. A mouse-up handler moves the selection between entities, keeping
 * IsSelected and CurrentEntity consistent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.Crosswise.ViewModels;
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Crosswise.Views
{
    public partial class CrossEditorView : Window
    {
        public CrossEditorView()
        {
            InitializeComponent();
            // Saving is hooked before loading, so the state is persisted on close whether or not
            // loading found anything.
            Closed += (s, a) =>
            {
                AppConfig.SaveWindowState(this);
            };
            AppConfig.LoadWindowState(this);
        }

        private void EntityPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            if ((sender is ContentControl theContentControl) && (theContentControl.Content is CrossEntityViewModel theEntity)
                && (DataContext is CrossEditorViewModel theViewModel))
            {
                // The old entity is cleared before the new one is set, so at most one stays
                // selected. Clicking the same entity clears it and then sets it again.
                if (theViewModel.CurrentEntity != null) { theViewModel.CurrentEntity.IsSelected = false; }
                theViewModel.CurrentEntity = theEntity;
                if (theViewModel.CurrentEntity != null) { theViewModel.CurrentEntity.IsSelected = true; }
            }
        }
    }
}
