/*
 * Abstract base for two-cell gadgets; it passes 2 to Gadget, which computes the minimized width
 * from it.
 */
using System.Windows;
using System.Windows.Controls;

using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Gadgets
{
    public abstract class BigGadget : Gadget
    {
        #region Öffentliche Konstruktoren

        protected BigGadget()
            : base(2)
        {
        }

        #endregion Öffentliche Konstruktoren
    }
}
