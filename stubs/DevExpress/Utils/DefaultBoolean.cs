// Stand-in for DevExpress.Utils (DevExpress.Data.v18.2): a three-state boolean.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
