/*
 * Loads the first worksheet of an .xls workbook into a DataTable named after the file, using the
 * Jet OLE DB provider. HasHeaders chooses whether the first sheet row supplies the column names.
 * Load returns false with a null table when the schema is missing, when no sheet is found, or when
 * an OLE DB error occurs.
 */
namespace Jalbebex.Ttg.Data.Transfers.DynamicDatabases {
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using Engine.Core;

    public sealed class ExcelDatabase : DatabaseFormat {
        private const string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"Excel 8.0;HDR={1};IMEX=1\";";

        public ExcelDatabase() : base("Excel-Datenbank", "*.xls") {
        }

        public override bool Load(string path, out DataTable table) {
            var tableName = Path.GetFileNameWithoutExtension(path);

            using (var connection = new OleDbConnection(string.Format(ConnectionString, path, this.HasHeaders ? "Yes" : "No"))) {
                try {
                    connection.Open();
                    var dataTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                    // A missing schema, like a missing sheet name below, leads to false without
                    // logging, unlike an OleDbException.
                    if (dataTable == null) {
                        table = null;
                        return false;
                    }

                    string sheetName = null;
                    foreach (var row in dataTable.Rows) {
                        var name = ((DataRow)row)["TABLE_NAME"] as string;
                        // Quotes are stripped only for this test, so 'My Sheet$' counts as a
                        // sheet. The untrimmed name goes into the bracketed query, and the first
                        // matching row wins.
                        if (name != null && name.Trim('\'', '"').EndsWith("$")) {
                            sheetName = name;
                            break;
                        }
                    }

                    if (sheetName == null) {
                        table = null;
                        return false;
                    }

                    using (var dataAdapter = new OleDbDataAdapter(string.Format("SELECT * FROM [{0}]", sheetName), connection)) {
                        table = new DataTable(tableName);
                        dataAdapter.Fill(table);
                    }
                } catch (OleDbException ex) {
                    Event.LogException(ex, true);
                    table = null;
                    return false;
                } finally {
                    // The connection is closed whether loading succeeded or failed, and the using
                    // block then disposes it.
                    if (connection.State == ConnectionState.Open) {
                        connection.Close();
                    }
                }
            }
            return true;
        }
    }
}
