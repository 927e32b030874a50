// Stand-in for DevExpress.Xpf.Editors.DateNavigator (DevExpress.Xpf.Core.v18.2): a month calendar whose selection change is reported.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class DateNavigator : Control
    {
        private IList<DateTime> selectedDates = new List<DateTime>();

        public event EventHandler SelectedDatesChanged;

        public IList<DateTime> SelectedDates
        {
            get { return selectedDates; }
            set
            {
                selectedDates = value ?? new List<DateTime>();
                SelectedDatesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
