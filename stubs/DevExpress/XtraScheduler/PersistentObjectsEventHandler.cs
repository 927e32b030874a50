// Stand-in for DevExpress.XtraScheduler.PersistentObjectsEventHandler (DevExpress.XtraScheduler.v18.2.Core).
namespace DevExpress.XtraScheduler
{
    public delegate void PersistentObjectsEventHandler(object sender, PersistentObjectsEventArgs e);
}
