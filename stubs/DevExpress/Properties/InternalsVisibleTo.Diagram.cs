// Stand-in for the friend-assembly grants of the DevExpress libraries to the data access and diagram libraries.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DevExpress.Xpf.DataAccess.v18.2")]
[assembly: InternalsVisibleTo("DevExpress.Xpf.Diagram.v18.2")]
