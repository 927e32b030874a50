namespace Jalbebex.Rescue.Views
{
    using System.Windows.Controls;

    using Jalbebex.Rescue.ViewModels;

    /// <summary>
    /// Used to select an emergency backup.
    /// </summary>
    public partial class EmergencyBackupView : UserControl
    {
        /// <summary>
        /// Initializes a new <see cref="EmergencyBackupView"/> instance.
        /// </summary>
        public EmergencyBackupView()
        {
            // No DataContext is set here, so the hosting code must assign the view model.
            InitializeComponent();
        }
    }
}
