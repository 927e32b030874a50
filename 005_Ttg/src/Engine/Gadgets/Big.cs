/*
 * Sealed gadget two cells wide; its size and maximize behavior come entirely from BigGadget and
 * Gadget.
 */
using System.Windows;
using System.Windows.Controls;

using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Gadgets
{
    public sealed class Big : BigGadget
    {
        #region Öffentliche Konstruktoren

        public Big()
        {
        }

        #endregion Öffentliche Konstruktoren
    }
}
