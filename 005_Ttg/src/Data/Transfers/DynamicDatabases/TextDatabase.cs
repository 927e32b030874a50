/*
 * Reads a delimited text file into a DataTable whose columns are all strings, with one row per
 * parsed record. GetSeparator picks the delimiter from the first line, TextFieldParser splits
 * quoted fields, and the first record fixes the column count. With HasHeaders, the first record is
 * turned into column names and then removed. Errors are logged and reported as false, but the out
 * table then still holds whatever rows were read before the failure.
 */
namespace Jalbebex.Ttg.Data.Transfers.DynamicDatabases {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using Engine.Core;
    using Microsoft.VisualBasic.FileIO;

    public sealed class TextDatabase : DatabaseFormat {
        private const string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=\"text;HDR=Yes;FMT=Delimited\";";

        public TextDatabase() : base("Text-Datenbank", "*.txt;*.csv") {
        }

        public override bool Load(string path, out DataTable table) {
            var tableName = Path.GetFileNameWithoutExtension(path);
            table = new DataTable(tableName);

            try {
                // The whole file is read here so that GetSeparator can inspect its first line. An
                // empty file makes lines[0] throw IndexOutOfRangeException, which the catch below
                // turns into false.
                var lines = File.ReadAllLines(path);
                using (var file = File.OpenText(path)) {
                    var parser = new TextFieldParser(file) {
                        Delimiters = new[] { this.GetSeparator(lines) },
                        HasFieldsEnclosedInQuotes = true
                    };

                    while (!parser.EndOfData) {
                        string[] fields;
                        try {
                            fields = parser.ReadFields();
                        } catch (MalformedLineException ex) {
                            Event.LogException(ex, true);
                            return false;
                        }

                        if (fields == null) {
                            break;
                        }

                        // Columns are created from the first record only and named Feld 1, Feld 2
                        // and so on. A later record with more fields throws
                        // IndexOutOfRangeException at dataRow[i] and aborts the load, while a
                        // shorter record leaves its trailing cells DBNull.
                        if (table.Columns.Count == 0) {
                            for (var i = 0; i < fields.Length; i++) {
                                table.Columns.Add("Feld " + (i + 1), typeof(string));
                            }
                        }

                        var dataRow = table.NewRow();
                        for (var i = 0; i < fields.Length; i++) {
                            dataRow[i] = fields[i];
                        }
                        dataRow.EndEdit();
                        table.Rows.Add(dataRow);
                    }
                }

                // Header values replace the generated names, and blank values keep them, so a
                // header line Name;;Ort yields the columns Name, Feld 2 and Ort. Two equal header
                // values raise DuplicateNameException, which is caught below.
                if (this.HasHeaders && table.Rows.Count > 0) {
                    foreach (DataColumn column in table.Columns) {
                        var value = (string)table.Rows[0][column.ColumnName];
                        if (!string.IsNullOrWhiteSpace(value)) {
                            column.ColumnName = value;
                        }
                    }
                    table.Rows.RemoveAt(0);
                }
            } catch (IOException ex) {
                Event.LogException(ex, true);
                return false;
            } catch (IndexOutOfRangeException ex) {
                Event.LogException(ex, true);
                return false;
            } catch (DuplicateNameException ex) {
                Event.LogException(ex, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts tab, semicolon and comma in the first line and returns whichever occurs most.
        /// Ties go to the earlier character, because only a strictly larger count replaces the
        /// choice. For a;b;c,d the result is ';', with 2 semicolons against 1 comma. If none of the
        /// three is present, it returns the NUL character as a string.
        /// </summary>
        private string GetSeparator(string[] lines) {
            var separators = new[] { '\t', ';', ',' };
            var defaultSeparator = '\0';
            var numberOfFields = 0;
            foreach (var separator in separators) {
                var s = separator;
                var separatorsCount = lines[0].Count(c => c == s);
                if (separatorsCount <= numberOfFields) {
                    continue;
                }
                numberOfFields = separatorsCount;
                defaultSeparator = separator;
            }

            return defaultSeparator.ToString();
        }

        private IEnumerable<string> ParseRow(string row, char separator, ref string text) {
            List<string> columns = new List<string>();

            bool openQuotes = false;
            foreach (string split in row.Split(new[] { separator })) {
                if (openQuotes) {
                    if (split.EndsWith("\"")) {
                        text += separator + split.Substring(0, split.Length - 1);
                        columns.Add(text);
                        text = string.Empty;
                        openQuotes = false;
                    } else {
                        text += separator + split;
                    }
                } else {
                    if (split.StartsWith("\"") && split.EndsWith("\"")) {
                        if (split.EndsWith("\"\"") && !split.EndsWith("\"\"\"") && split != "\"\"") {
                            openQuotes = true;
                            text = split;
                        } else {
                            columns.Add(split.Substring(1, split.Length - 2));
                        }
                    } else {
                        if (split.StartsWith("\"") && !split.EndsWith("\"")) {
                            openQuotes = true;
                            text += split.Substring(1);
                        } else {
                            columns.Add(split);
                            text = string.Empty;
                        }
                    }
                }
            }

            return columns.ToArray();
        }
    }
}
