/*
 * Two update modes: Append is 0 and Override is 1, numbered by declaration order.
 */
namespace Jalbebex.Ttg.Data
{
    public enum UpdateMode
    {
        Append,
        Override
    }
}
