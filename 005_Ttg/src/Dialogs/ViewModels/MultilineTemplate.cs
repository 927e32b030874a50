/*
 * Six placeholder token kinds, numbered from StaticText as 0 to Code as 5 by declaration order.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
    public enum PlaceholderTokenType
    {
        StaticText,

        DatabaseField,

        GenderText,

        List,

        SpecialList,

        Code
    }
}
