/*
 * Backs a wait dialog that shows a description, a progress bar and an estimated remaining time.
 * The bar starts indeterminate with a maximum of 100, and the estimate is recomputed every time
 * Value changes.
 */
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.UI.ViewModels
{
    public sealed class WaitViewModel : ViewModelBase
    {
        #region fields/constructors

        private readonly long startTicks;
        private bool isIndeterminate;
        private int maxValue;
        private int value;

        public WaitViewModel(string title, string description = null)
        {
            Release.Validate<System.ArgumentNullException>(title != null);
            Title = title;
            Description = description ?? "Bitte warten...";
            IsIndeterminate = true;
            MaxValue = 100;
            // Start time for the estimate, so the elapsed time includes everything since the
            // dialog was created.
            startTicks = MyDateTime.Now.Ticks;
        }

        #endregion

        #region properties

        public string Description { get; private set; }

        public bool IsIndeterminate
        {
            get { return isIndeterminate; }
            set
            {
                if (isIndeterminate != value)
                {
                    isIndeterminate = value;
                    RaisePropertyChanged("IsIndeterminate");
                }
            }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue != value)
                {
                    maxValue = value;
                    RaisePropertyChanged("MaxValue");
                }
            }
        }

        public int Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                    // Duration depends on Value, so it is re-announced along with it.
                    RaisePropertyChanged("Duration");
                }
            }
        }

        public string Duration
        {
            get
            {
                var ticks = MyDateTime.Now.Ticks - startTicks;
                // No estimate is shown without progress, which also avoids dividing by zero, or
                // during the first five seconds.
                if (Value == 0 || System.TimeSpan.FromTicks(ticks).TotalSeconds < 5)
                {
                    return string.Empty;
                }
                // Linear extrapolation: the average time per unit so far, times the units left.
                // For example, 20 s elapsed at Value 10 of 100 gives 2 s × 90 = 180 s, shown as 3
                // minutes. At Value 25 it gives 60 s, which is under 90 and so shown in seconds.
                var totalSeconds = System.TimeSpan.FromTicks((ticks / Value) * (MaxValue - Value)).TotalSeconds;
                return totalSeconds >= 90 ? "Restdauer: ca. " + System.Convert.ToInt32(System.Math.Round(totalSeconds / 60, System.MidpointRounding.AwayFromZero)) + " Minuten"
                                          : "Restdauer: ca. " + System.Convert.ToInt32(totalSeconds) + " Sekunden";
            }
        }

        #endregion

        #region methods

        public void Close()
        {
            RaiseRequestClose();
        }

        #endregion
    }
}
