// Stand-in for DevExpress.Xpf.Core.ConditionalFormatting.Native (DevExpress.Xpf.Core.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Core.ConditionalFormatting.Native
{
    public interface IConditionalFormattingClient<T>
    {
    }
}
