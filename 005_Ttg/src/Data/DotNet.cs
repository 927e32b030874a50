/*
 * Reports whether the installed .NET release number is below a fixed threshold.
 */
using Jalbebex.Ttg.Engine.Core;

namespace Jalbebex.Ttg.Data
{
    public static class DotNet
    {
        public static bool IsLessThan461
        {
            get { return ErrorReport.GetDotNetRelease() < 394254; }
        }
    }
}
