/*
 * Sealed gadget with only a parameterless constructor; its cell count and behavior come from
 * SmallGadget.
 */
using System.Windows;
using System.Windows.Controls;

using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Gadgets
{
    public sealed class Small : SmallGadget
    {
        #region Öffentliche Konstruktoren

        public Small()
        {
        }

        #endregion Öffentliche Konstruktoren
    }
}
