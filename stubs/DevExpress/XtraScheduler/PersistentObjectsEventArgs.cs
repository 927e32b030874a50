// Stand-in for DevExpress.XtraScheduler.PersistentObjectsEventArgs (DevExpress.XtraScheduler.v18.2.Core): the changed source objects.
using System;
using System.Collections;

namespace DevExpress.XtraScheduler
{
    public class PersistentObjectsEventArgs : EventArgs
    {
        public PersistentObjectsEventArgs(IList objects)
        {
            Objects = objects;
        }

        public IList Objects { get; }
    }
}
