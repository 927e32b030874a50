/*
 * One named column of a master-detail query, holding a back reference to its query and a Shadowed
 * flag that raises PropertyChanged.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class MasterDetailColumn : INotifyPropertyChanged {
        readonly MasterDetailQuery query;
        readonly string name;
        bool shadowed;
        public MasterDetailColumn(MasterDetailQuery query, string name) {
            this.query = query;
            this.name = name;
        }

        public MasterDetailQuery Query {
            get { return query; }
        }

        public string Name {
            get { return name; }
        }

        public bool Shadowed {
            get { return this.shadowed; }
            // Raises PropertyChanged with the name "Shadowed" on every set, even when the value
            // does not change.
            set {
                this.shadowed = value;
                OnPropertyChanged(ExpressionHelper.GetPropertyName(() => Shadowed));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) {
            if(PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
