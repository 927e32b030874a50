// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): gives display names for the fields of a data source.
namespace DevExpress.Data
{
    public interface IDisplayNameProvider
    {
        string GetDataSourceDisplayName();

        string GetFieldDisplayName(string[] fieldAccessors);
    }
}
