/*
 * A named column with a fixed required flag. IsValid fails only when the column is required and
 * its name is null, empty or whitespace. Change notifications keep bindings on Name and IsValid
 * current.
 */
using System.ComponentModel;

namespace Jalbebex.Ttg.Data
{
    public sealed class Column : INotifyPropertyChanged
    {
        private string name;

        public Column(bool isRequired, string name = null)
        {
            IsRequired = isRequired;
            // A null name becomes empty, so a required column built without a name starts invalid.
            Name = name ?? string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(nameof(Name));
                    // IsValid is computed from Name, so its listeners are notified on every name
                    // change.
                    RaisePropertyChanged(nameof(IsValid));
                }
            }
        }

        public bool IsRequired { get; private set; }

        public bool IsValid => !IsRequired || !string.IsNullOrWhiteSpace(Name);

        public override string ToString()
        {
            return Name;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
