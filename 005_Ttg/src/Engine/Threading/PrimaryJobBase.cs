/*
 * Holds the primary job now running, or null when none is.
 */
namespace Jalbebex.Ttg.Engine.Threading
{
    public abstract class PrimaryJobBase
    {
        public static PrimaryJobBase Current { get; protected set; }
    }
}
