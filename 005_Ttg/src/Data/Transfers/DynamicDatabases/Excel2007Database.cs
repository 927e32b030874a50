/*
 * Loads the first worksheet of an .xlsx workbook into a DataTable named after the file, using the
 * ACE OLE DB provider. HasHeaders decides whether the first sheet row supplies the column names.
 */
namespace Jalbebex.Ttg.Data.Transfers.DynamicDatabases {
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using Engine.Core;

    public sealed class Excel2007Database : DatabaseFormat {
        private const string ConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 12.0 Xml;HDR={1}\";";

        public Excel2007Database() : base("Excel 2007-Datenbank", "*.xlsx") {
        }

        public override bool Load(string path, out DataTable table) {
            var tableName = Path.GetFileNameWithoutExtension(path);

            using (var connection = new OleDbConnection(string.Format(ConnectionString, path, this.HasHeaders ? "YES" : "NO"))) {
                try {
                    connection.Open();
                    // The schema lists worksheets as names ending in $, or, when quoted, in $',
                    // such as Sheet1$ or 'My Sheet$'. Other entries, such as named ranges, are
                    // filtered out, and the first match is used.
                    var sheetName = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }).Select("TABLE_NAME LIKE '%$' OR TABLE_NAME LIKE '%$'''")[0]["TABLE_NAME"];

                    using (var dataAdapter = new OleDbDataAdapter(string.Format("SELECT * FROM [{0}]", sheetName), connection)) {
                        table = new DataTable(tableName);
                        dataAdapter.Fill(table);
                    }
                } catch (OleDbException ex) {
                    // Only OLE DB errors are caught here; they are logged, and Load returns false
                    // with a null table.
                    Event.LogException(ex, true);
                    table = null;
                    return false;
                } finally {
                    if (connection.State == ConnectionState.Open) {
                        connection.Close();
                    }
                }
            }
            return true;
        }
    }
}
