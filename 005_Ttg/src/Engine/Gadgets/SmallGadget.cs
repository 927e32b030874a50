/*
 * Base for gadgets that pass GadgetSize.Small to the Gadget constructor.
 */
namespace Jalbebex.Ttg.Engine.Gadgets
{
    public abstract class SmallGadget : Gadget
    {
        protected SmallGadget() : base(GadgetSize.Small)
        { }
    }
}
