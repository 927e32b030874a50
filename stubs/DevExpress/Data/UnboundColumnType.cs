// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): the value type of an unbound column.
namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound,
        Integer,
        Decimal,
        DateTime,
        String,
        Boolean,
        Object
    }
}
