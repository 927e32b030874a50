// Stand-in for DevExpress.XtraScheduler.PersistentObjectCancelEventArgs (DevExpress.XtraScheduler.v18.2.Core): one source object, cancelable.
using System.ComponentModel;

namespace DevExpress.XtraScheduler
{
    public class PersistentObjectCancelEventArgs : CancelEventArgs
    {
        public PersistentObjectCancelEventArgs(object obj)
        {
            Object = obj;
        }

        public object Object { get; }
    }
}
