// Stand-in for DevExpress.Xpf.Core.Internal (DevExpress.Xpf.Core.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.Core.Internal
{
    public class ReflectionHelper
    {
    }
}
