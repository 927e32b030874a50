// Stand-in for DevExpress.Data (DevExpress.Data.v18.2): a data source whose field names can be shown localized or plain.
namespace DevExpress.Data
{
    public interface ILocalizableDataSource
    {
        void EnableLocalization();

        void DisableLocalization();
    }
}
