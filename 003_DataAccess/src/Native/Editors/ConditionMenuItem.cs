/*
 * An immutable menu entry holding a value, its display caption and a command typed to T. All three
 * are fixed in the constructor and exposed only through getters. Value is stored as object even
 * though the command takes T.
 */
using DevExpress.Mvvm;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class ConditionMenuItem<T> {
        readonly object value;
        readonly string caption;
        readonly ICommand<T> command;

        public ConditionMenuItem(object value, string caption, ICommand<T> command) {
            this.value = value;
            this.caption = caption;
            this.command = command;
        }

        public object Value {
            get { return value; }
        }

        public string Caption {
            get { return caption; }
        }

        public ICommand<T> Command {
            get { return command; }
        }
    }
}
