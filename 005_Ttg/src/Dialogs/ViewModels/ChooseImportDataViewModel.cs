/*
 * Holds the user's choice of what to import as three independent flags: students, text modules and
 * layout. HasLayout is fixed at construction. CanClose is true only while at least one flag is
 * set, and each flag setter also raises a CanClose change so the closing condition is
 * re-evaluated. Close itself always allows closing.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// View model for the choose import data control.
    /// </summary>
    public sealed class ChooseImportDataViewModel : ViewModelBase, IClosable
    {
        #region Fields

        private bool isStudentImportEnabled;
        private bool isTextModuleImportEnabled;
        private bool isLayoutImportEnabled;

        #endregion

        #region Constructors

        public ChooseImportDataViewModel(bool hasLayout)
        {
            this.HasLayout = hasLayout;
        }

        #endregion

        #region Properties

        public bool HasLayout { get; private set; }

        public bool IsStudentImportEnabled
        {
            get { return this.isStudentImportEnabled; }
            set
            {
                if (this.isStudentImportEnabled != value)
                {
                    this.isStudentImportEnabled = value;
                    this.RaisePropertyChanged("IsStudentImportEnabled");
                    // CanClose is computed from the three flags, so each flag change must announce
                    // it too.
                    this.RaisePropertyChanged("CanClose");
                }
            }
        }

        public bool IsTextModuleImportEnabled
        {
            get { return this.isTextModuleImportEnabled; }
            set
            {
                if (this.isTextModuleImportEnabled != value)
                {
                    this.isTextModuleImportEnabled = value;
                    this.RaisePropertyChanged("IsTextModuleImportEnabled");
                    this.RaisePropertyChanged("CanClose");
                }
            }
        }

        public bool IsLayoutImportEnabled
        {
            get { return this.isLayoutImportEnabled; }
            set
            {
                if (this.isLayoutImportEnabled != value)
                {
                    this.isLayoutImportEnabled = value;
                    this.RaisePropertyChanged("IsLayoutImportEnabled");
                    this.RaisePropertyChanged("CanClose");
                }
            }
        }

        #endregion

        #region IClosable implementation

        public bool CanClose
        {
            // Example: with only text modules selected this is true; clearing that flag makes it
            // false.
            get { return this.IsStudentImportEnabled || this.IsTextModuleImportEnabled || this.IsLayoutImportEnabled; }
        }

        public bool Close()
        {
            // Always agrees to close; within this class, CanClose is the only gate.
            return true;
        }

        #endregion
    }
}
