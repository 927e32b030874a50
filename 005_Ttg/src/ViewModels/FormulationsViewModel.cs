/*
 * Holds an editable copy of five text values taken from the shared Formulations.Instance object
 * and writes them back only when Proceed is called. The constructor snapshots A through E, and
 * each setter raises a change notification only when the value really changes. CanProceed allows
 * the step only when all five are non-blank, and ValidateProperty gives a per-field message for
 * blank input. Edits made before Proceed leave Formulations.Instance untouched.
 */
using System;
using System.Reflection;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;


namespace Jalbebex.Ttg.ViewModels
{
	public sealed class FormulationsViewModel : ViewModelBase, IProceedControl
    {
        /// <summary>
        /// Copies go through the property setters, so the values become the starting text of the
        /// fields; a null coming from Formulations.Instance stays null and makes CanProceed false.
        /// </summary>
        public FormulationsViewModel()
        {
            this.A = Formulations.Instance.A;
            this.B = Formulations.Instance.B;
            this.C = Formulations.Instance.C;
            this.D = Formulations.Instance.D;
            this.E = Formulations.Instance.E;
        }


        #region Properties nach außen
        private string a;

        /// <summary>
        /// The setter compares strings with !=, which compares by value, so assigning the same text
        /// again raises no notification.
        /// </summary>
        public string A
        {
            get { return this.a; }
            set
            {
                if (this.a != value)
                {
                    this.a = value;
                    this.RaisePropertyChanged("A");
                }
            }
        }

        private string b;

        public string B
        {
            get { return this.b; }
            set
            {
                if (this.b != value)
                {
                    this.b = value;
                    this.RaisePropertyChanged("B");
                }
            }
        }

        private string c;

        public string C
        {
            get { return this.c; }
            set
            {
                if (this.c != value)
                {
                    this.c = value;
                    this.RaisePropertyChanged("C");
                }
            }
        }

        private string d;

        public string D
        {
            get { return this.d; }
            set
            {
                if (this.d != value)
                {
                    this.d = value;
                    this.RaisePropertyChanged("D");
                }
            }
        }

        private string e;

        public string E
        {
            get { return this.e; }
            set
            {
                if (this.e != value)
                {
                    this.e = value;
                    this.RaisePropertyChanged("E");
                }
            }
        }

        /// <summary>
        /// True only when all five fields hold at least one non-whitespace character; for example A
        /// = "  " makes it false even if B to E are filled.
        /// </summary>
        public bool CanProceed
        {
            get
            {
                return !String.IsNullOrWhiteSpace(this.A) && !String.IsNullOrWhiteSpace(this.B) &&
                       !String.IsNullOrWhiteSpace(this.C) && !String.IsNullOrWhiteSpace(this.D) &&
                       !String.IsNullOrWhiteSpace(this.E);
            }
        }
        #endregion

        #region Methoden nach außen
        /// <summary>
        /// Writes the five local values back in one pass and always reports success; it does not
        /// check CanProceed itself.
        /// </summary>
        public bool Proceed()
        {
            Formulations.Instance.A = this.A;
            Formulations.Instance.B = this.B;
            Formulations.Instance.C = this.C;
            Formulations.Instance.D = this.D;
            Formulations.Instance.E = this.E;
            return true;
        }
        #endregion

        #region Methoden nach innen
        /// <summary>
        /// Returns a message for a blank value of A to E and null for any other property name, so a
        /// non-null result marks the field as invalid.
        /// </summary>
        protected override string ValidateProperty(string propertyName)
        {
            PropertyInfo prop = GetType().GetProperty(propertyName);

            // The reflected value is read only inside this branch, where the name is one of the
            // five declared string properties.
            if (propertyName == "A" || propertyName == "B" || propertyName == "C" || propertyName == "D" || propertyName == "E")
            {
                if (String.IsNullOrWhiteSpace((string) prop.GetValue(this, null)))
                    return "Bitte geben Sie einen Text ein";
                else
                    return null;
            }
            return null;
        }
        #endregion
    }
}
