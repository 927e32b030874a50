/*
 * Declares an empty public class that has no members or behavior.
 */
namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class Stub {
    }
}
