using System;
using System.ComponentModel;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Framework
{
    /// <summary>
    /// Erzeugt aus der übergebenen Instanz ein Objekt, welches mit einem Flag versehen ist.
    /// </summary>
    /// <typeparam name="T">Type des zu flag-enden Objektes.</typeparam>
    public class FlagableObject<T> : INotifyPropertyChanged where T : class
    {
        private object flag;

        /// <param name="flag">Mit dem Flag wird dem Objekt eine zusätzliche Information mitgegeben.</param>
        public FlagableObject(T @object, object flag = null)
        {
            // Object is never null, so ToString can always forward to it.
            Release.Validate<ArgumentNullException>(@object != null);

            Object = @object;
            // This goes through the setter, but no handler can be attached yet, so no event is
            // raised.
            Flag = flag;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Object { get; private set; }

        /// <summary>
        /// Mit dem Flag wird dem Objekt eine zusätzliche Information mitgegeben.
        /// </summary>
        public object Flag
        {
            get { return flag; }
            set
            {
                // This is a reference comparison, so two boxed equal values, such as 5 and 5,
                // differ and still raise PropertyChanged.
                if (flag == value)
                    return;

                flag = value;
                RaisePropertyChanged(nameof(Flag));
            }
        }

        public override string ToString()
        {
            return Object.ToString()
                ;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed in between from turning the call into a null
            // reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this,
                    new PropertyChangedEventArgs(propertyName));
        }
    }
}
