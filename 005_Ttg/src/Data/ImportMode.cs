/*
 * Three import modes, numbered by declaration order: New is 0, Update is 1 and Full is 2.
 */
namespace Jalbebex.Ttg.Data
{
    public enum ImportMode
    {
        New,
        Update,
        Full
    }
}
