/*
 * Reads a .dbf table through NDbfReader into a DataTable, decoding its text with code page 858. If
 * any exception is thrown, it is logged, the out table is set to null and Load returns false.
 */
namespace Jalbebex.Ttg.Data.Transfers.DynamicDatabases {
    using System.Data;
    using System.Text;
    using Engine.Core;
    using NDbfReader;

    public sealed class DbaseDatabase : DatabaseFormat {
        public DbaseDatabase() : base("dBASE-Datenbank", "*.dbf") {
        }

        public override bool Load(string path, out DataTable table) {
            try {
                using (var nativeTable = Table.Open(path)) {
                    table = nativeTable.AsDataTable(Encoding.GetEncoding(858));
                }
            } catch (System.Exception ex) {
                Event.LogException(ex, true);
                table = null;
                return false;
            }
            return true;
        }
    }
}
