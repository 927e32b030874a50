// Stand-in for the friend-assembly grant of DevExpress.Xpf.Diagram to DevExpress.Xpf.DataAccess.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.Xpf.DataAccess.v18.2")]
