/*
 * A mutable boolean wrapper that raises PropertyChanged for Value so bindings can observe a flag.
 * It starts false unless the constructor is given a default.
 */
using System.ComponentModel;

namespace Jalbebex.Ttg.Data
{
    public class BoolValue : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool value;

        public BoolValue()
        {
            value = false;
        }

        public BoolValue(bool defaultValue)
        {
            value = defaultValue;
        }

        public bool Value
        {
            get => value;
            set
            {
                // Assigning the current value again raises no event.
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
