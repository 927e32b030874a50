// Stand-in for DevExpress.XtraScheduler.PersistentObjectCancelEventHandler (DevExpress.XtraScheduler.v18.2.Core).
namespace DevExpress.XtraScheduler
{
    public delegate void PersistentObjectCancelEventHandler(object sender, PersistentObjectCancelEventArgs e);
}
