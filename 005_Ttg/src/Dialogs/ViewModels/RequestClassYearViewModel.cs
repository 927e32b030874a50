/*
 * Asks for the year of a class and lets the dialog continue only on a valid year. ClassYear is
 * nullable, so the field can be empty. CanProceed accepts 0 to 13 inclusive, and both Proceed and
 * the validation message depend on it.
 */
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    /// <summary>
    /// Fragt nach dem Jahrgang einer Klasse, deren Name keinen Jahrgang erkennen lässt.
    /// </summary>
    public sealed class RequestClassYearViewModel : ViewModelBase, IProceedControl
    {
        private int? classYear;

        public RequestClassYearViewModel(string className)
        {
            this.ClassName = className;
            this.Title = "Jahrgang der Klasse " + className;
        }

        public string ClassName { get; private set; }

        public int? ClassYear
        {
            get { return this.classYear; }
            set
            {
                if (this.classYear != value)
                {
                    this.classYear = value;
                    this.RaisePropertyChanged(nameof(this.ClassYear));
                    // CanProceed is derived from ClassYear, so bindings are told about both.
                    this.RaisePropertyChanged(nameof(this.CanProceed));
                }
            }
        }

        public bool CanProceed
        {
            // Lifted comparisons are false for null, so an empty field fails, as does 14; both 0
            // and 13 pass.
            get { return this.ClassYear >= 0 && this.ClassYear <= 13; }
        }

        public bool Proceed()
        {
            return this.CanProceed;
        }

        protected override string ValidateProperty(string propertyName)
        {
            // Only ClassYear is checked here; other properties go to the base validation.
            if (propertyName == nameof(this.ClassYear) && !this.CanProceed)
            {
                return "Bitte geben Sie einen Jahrgang von 0 bis 13 ein.";
            }

            return base.ValidateProperty(propertyName);
        }
    }
}
