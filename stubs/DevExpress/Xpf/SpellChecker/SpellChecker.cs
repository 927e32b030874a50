// Stand-in for DevExpress.Xpf.SpellChecker (DevExpress.Xpf.SpellChecker.v18.2): plain state, no rendering.
namespace DevExpress.Xpf.SpellChecker
{
    public class SpellChecker
    {
    }
}
