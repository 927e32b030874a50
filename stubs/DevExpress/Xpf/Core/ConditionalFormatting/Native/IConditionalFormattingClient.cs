// Stand-in for DevExpress.Xpf.Core.ConditionalFormatting.Native (DevExpress.Xpf.Core.v18.2): an element that format conditions apply to.
namespace DevExpress.Xpf.Core.ConditionalFormatting.Native
{
    public interface IConditionalFormattingClient<T>
    {
        bool IsSelected { get; }
    }
}
