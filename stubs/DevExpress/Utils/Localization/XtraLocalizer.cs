// Stand-in for DevExpress.Utils.Localization (DevExpress.Data.v18.2): the active localizer of a set of user texts.
namespace DevExpress.Utils.Localization
{
    public abstract class XtraLocalizer<T>
    {
        public static XtraLocalizer<T> Active { get; set; }

        public abstract string GetLocalizedString(T id);
    }
}
