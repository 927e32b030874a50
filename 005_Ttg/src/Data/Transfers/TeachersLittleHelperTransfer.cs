/*
 * Imports students, their school classes, ratings with history, and text modules from a
 * user-chosen .mdb database, using the Jet OLE DB provider. Initialize asks for the file and
 * stores its path in a field that LoadStudents and LoadTextModules then open, so Initialize has to
 * succeed first. Each loader reads whole tables into DataTables, closes the connection and then
 * builds model objects; rows whose model reports an Error are counted instead of added. The return
 * codes are 0 for success, -1 when the user cancels and -2 for database errors. This source
 * carries no layout, so ImportLayout does nothing.
 */
namespace Jalbebex.Ttg.Data.Transfers {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Jalbebex.Ttg.BusinessLogicLayer.Models;
    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.ViewModels;
    using Microsoft.Win32;

    public sealed class TeachersLittleHelperTransfer : InternalTransfer {
        private const string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User Id=admin;Password=;";

        /// <summary>
        /// Holds the full path of the chosen database file; Initialize sets it, and both loaders
        /// use it in their connection string.
        /// </summary>
        private string path;

        protected override bool HasLayout => false;

        protected override int Initialize() {
            var myDocuments = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Software für die Schule\TLH\data\Schools");
            var defaultPath = Directory.Exists(myDocuments) ? myDocuments : MyComputer;

            var initialPath = (string)Setting.Get("TeachersLittleHelperTransfer.LastFolder");

            // The dialog starts in the remembered last folder if that folder still exists.
            // Otherwise it starts in the application-data folder above if that exists, and failing
            // both, in the inherited MyComputer value.
            var dialog = new OpenFileDialog {
                Filter = "Access-Datenbank (*.mdb)|*.mdb",
                FilterIndex = 1,
                InitialDirectory = initialPath != null && Directory.Exists(initialPath) ? initialPath : defaultPath,
                CheckPathExists = true,
                CheckFileExists = true
            };
            bool? success = dialog.ShowDialog();
            if (success == true) {
                this.path = dialog.FileName;

                // Only the folder is remembered, so the next dialog opens where this file was
                // found.
                Setting.Set("TeachersLittleHelperTransfer.LastFolder", Path.GetDirectoryName(this.path));

                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Returns 0 with the filled lists, or -2 after a logged OLE DB error. It returns -1 with
        /// both lists emptied when the user cancels a class-year prompt. Rows whose Student reports
        /// an Error only increase badStudentCount.
        /// </summary>
        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount) {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            this.SetProgressTitle("Die Schüler werden eingelesen...");

            using (DataTable studentTable = new DataTable()) {
                using (DataTable historyTable = new DataTable()) {
                    using (OleDbConnection connection = new OleDbConnection(string.Format(ConnectionString, this.path))) {
                        try {
                            connection.Open();

                            // The inner joins return only students that have both a Beurteilungen
                            // row and an Empfehlungen row. The comma join with Einstellungen is a
                            // cross join, which adds the settings columns to every student row.
                            const string sql = "SELECT Schüler.*, Beurteilungen.*, Empfehlungen.*, Einstellungen.* " +
                              "FROM Einstellungen, (Schüler INNER JOIN Beurteilungen ON Schüler.ID=Beurteilungen.SchülerID) " +
                              "INNER JOIN Empfehlungen ON Schüler.ID=Empfehlungen.SchülerID";

                            using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, connection)) {
                                adapter.Fill(studentTable);
                            }

                            // All history rows are loaded up front and later matched to students
                            // by SchülerID.
                            const string sql2 = "SELECT * FROM Historie";

                            using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql2, connection)) {
                                adapter.Fill(historyTable);
                            }
                        } catch (OleDbException ex) {
                            Event.LogException(ex, true);
                            return -2;
                        } finally {
                            if (connection.State == ConnectionState.Open) {
                                connection.Close();
                            }
                        }
                    }

                    // Progress advances once per joined row, whether the row is valid or not.
                    this.SetProgressMaximum(studentTable.Rows.Count);

                    var value = 0;
                    foreach (DataRow row in studentTable.Rows) {
                        var className = row["Klasse"] as string;
                        int classYear;
                        // Jahrgang must be a string holding a number from 0 to 13. A non-string
                        // value, text such as 7b, or a number such as 14 all lead to asking the
                        // user, and cancelling discards everything read so far.
                        var classYearFailed = !int.TryParse(row["Jahrgang"] as string, out classYear) || classYear < 0 || classYear > 13;
                        if (classYearFailed) {
                            bool cancled;
                            classYear = RequestClassYear(className, out cancled);
                            if (cancled) {
                                schoolClasses.Clear();
                                students.Clear();
                                return -1;
                            }
                        }

                        // Classes are matched by name and year, first among existing classes and
                        // then among those created earlier in this import. As a result, all rows
                        // of a new class 5a with year 5 share one new object.
                        var schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear) ??
                          schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);
                        if (schoolClass == null) {
                            schoolClass = SchoolClass.CreateNew(true);
                            schoolClass.ClassName = className;
                            schoolClass.ClassYear = classYear;
                        }

                        var student = Student.CreateNew(schoolClass, true);
                        student.CreateRatings(false);

                        // Every non-null column whose name GetStudentProperty knows is copied by
                        // reflection. The raw value is assigned unchanged, so its type must match
                        // the type of the Student property.
                        foreach (DataColumn column in studentTable.Columns) {
                            var fieldValue = row[column.ColumnName];
                            if (fieldValue == DBNull.Value) {
                                continue;
                            }

                            var property = GetStudentProperty(column.ColumnName);
                            if (property != null) {
                                property.SetValue(student, fieldValue, null);
                            }
                        }

                        student.SetAbsence(row["Versäumniszeit"] != DBNull.Value ? row["Versäumniszeit"].ToString() : string.Empty);
                        student.SetAbsenceWithoutExcuse(row["Unentschuldigt"] != DBNull.Value ? row["Unentschuldigt"].ToString() : string.Empty);

                        // A student whose Error is not empty is only counted as bad. None of the
                        // following steps run for it, and its class is not added.
                        if (string.IsNullOrEmpty(student.Error)) {
                            student.Trend = student.Trend.Trim();
                            student.Request = student.Request.Trim();
                            student.Recommendation = student.Recommendation.Trim();
                            // A stored picture is decoded, resized with
                            // StudentViewModel.ResizeImage to 264 by 340, and saved back as JPEG
                            // bytes.
                            if (row["Bild"] != DBNull.Value) {
                                var blob = (byte[])row["Bild"];
                                if (blob != null) {
                                    using (var stream = new MemoryStream(blob)) {
                                        using (var sourceImage = Image.FromStream(stream)) {
                                            using (var croppedImage = StudentViewModel.ResizeImage(sourceImage, new Size(264, 340))) {
                                                using (var ms = new MemoryStream()) {
                                                    croppedImage.Save(ms, ImageFormat.Jpeg);
                                                    student.Picture = ms.ToArray();
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The recommendation, mapped from the Schulform 2 column, also becomes
                            // the initial decision.
                            student.Decision = student.Recommendation;

                            // The mother columns fill the primary contact and the father columns
                            // fill the secondary one. Frau and Herr are used as titles when no
                            // string is present.
                            student.PrimaryContactTitle = row["Anrede Mutter"] as string ?? "Frau";
                            student.PrimaryContactLastName = row["Nachname Mutter"] as string ?? string.Empty;
                            student.PrimaryContactFirstName = row["Vorname Mutter"] as string ?? string.Empty;

                            student.SecondaryContactTitle = row["Anrede Vater"] as string ?? "Herr";
                            student.SecondaryContactLastName = row["Nachname Vater"] as string ?? string.Empty;
                            student.SecondaryContactFirstName = row["Vorname Vater"] as string ?? string.Empty;

                            if (!string.IsNullOrWhiteSpace(student.Telephone)) {
                                student.PrimaryContactTelephone = student.Telephone;
                            }

                            // The address is built as the street, then a line break, then the zip
                            // code and place joined by a space. For example, Hauptstr. 1, 12345
                            // and Stadt give Hauptstr. 1\r\n12345 Stadt. Without a zip code, the
                            // place follows the line break directly.
                            student.PrimaryContactAddress = !string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty;

                            if (!string.IsNullOrWhiteSpace(student.ZipCode)) {
                                student.PrimaryContactAddress += "\r\n" + student.ZipCode;
                            }

                            if (!string.IsNullOrWhiteSpace(student.Place)) {
                                student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                            }

                            // Importiere auch die letzte Beurteilung
                            foreach (DataColumn column in studentTable.Columns) {
                                var fieldValue = row[column.ColumnName];
                                if (fieldValue == DBNull.Value) {
                                    continue;
                                }
                                // Rating text columns are paired with title columns by replacing
                                // Text with Titel, so Fach Text 3 is paired with Fach Titel 3. The
                                // title is trimmed and stripped of trailing colons, so Deutsch:
                                // becomes Deutsch, and it then selects the student's rating by
                                // subject title.
                                if (column.ColumnName.StartsWith("Fach Text") || column.ColumnName.StartsWith("Beurteilung Text")) {
                                    var titleColumnName = column.ColumnName.Replace("Text", "Titel");
                                    var titleColumn = studentTable.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName == titleColumnName);
                                    if (titleColumn != null) {
                                        var titleValue = row[titleColumn.ColumnName] as string;
                                        if (titleValue != null) {
                                            titleValue = titleValue.Trim().TrimEnd(':');
                                            var rating = student.Ratings.FirstOrDefault(r => r.Subject.Title == titleValue);
                                            if (rating != null) {
                                                rating.Current = (string)fieldValue;

                                                // For the matched rating, each history row of the
                                                // same student adds the value of the same column for
                                                // its year and half-year. A Halbjahr of 1. Halbjahr
                                                // gives 1, any other text gives 2, and a DBNull
                                                // value gives an empty string. Rows whose Jahrgang
                                                // is not a numeric string are skipped, and both ID
                                                // columns must hold int values for the casts.
                                                foreach (DataRow historyRow in historyTable.Rows.Cast<DataRow>().Where(r => (int)r["SchülerID"] == (int)row["Schüler.ID"])) {
                                                    var year = historyRow["Jahrgang"] as string;
                                                    var period = historyRow["Halbjahr"] as string;
                                                    int @try;
                                                    if (year != null && period != null && int.TryParse(year, out @try)) {
                                                        var period2 = period == "1. Halbjahr" ? 1 : 2;
                                                        var value2 = historyRow[column.ColumnName];
                                                        if (value2 == DBNull.Value) {
                                                            value2 = null;
                                                        }
                                                        var history = value2 != null ? value2.ToString() : string.Empty;
                                                        rating.SetValue(@try, period2, history);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            students.Add(student);
                            // A class is added to the returned list at most once, and only when it
                            // is IsNew and at least one valid student has joined it.
                            if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass)) {
                                schoolClasses.Add(schoolClass);
                            }
                        } else {
                            badStudentCount++;
                        }

                        this.SetProgressValue(++value);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads every row of Textbausteine into TextModule objects and returns -2, without
        /// logging, on an OLE DB error. Modules whose Error is not empty are counted in
        /// badTextModuleCount instead of being returned.
        /// </summary>
        protected override int LoadTextModules(out IList<TextModule> textModules, out int badTextModuleCount) {
            textModules = new List<TextModule>();
            badTextModuleCount = 0;

            using (DataTable table = new DataTable()) {
                using (OleDbConnection connection = new OleDbConnection(string.Format(ConnectionString, this.path))) {
                    try {
                        connection.Open();

                        const string sql = "SELECT * FROM Textbausteine";

                        using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, connection)) {
                            adapter.Fill(table);
                        }
                    } catch (OleDbException) {
                        return -2;
                    } finally {
                        if (connection.State == ConnectionState.Open) {
                            connection.Close();
                        }
                    }
                }

                foreach (DataRow row in table.Rows) {
                    var textModule = TextModule.CreateNew(true);
                    textModule.Packet = row["Paket"] as string;
                    textModule.Category = row["Fach"] as string;
                    textModule.Group = row["Gruppe"] as string;
                    // Nummer is taken only when the column holds an int; any other type yields
                    // null.
                    textModule.Number = row["Nummer"] as int?;
                    textModule.Text = row["Text"] as string;

                    if (string.IsNullOrEmpty(textModule.Error)) {
                        textModules.Add(textModule);
                    }
                    else {
                        badTextModuleCount++;
                    }
                }
            }

            return 0;
        }

        protected override void ImportLayout() {
        }

        /// <summary>
        /// Maps a column name from the student query to a Student property by name; for example,
        /// PLZ resolves to ZipCode. It returns null for unmapped names, or when Student has no
        /// property of the mapped name, so the caller skips that column. The map is rebuilt on
        /// every call.
        /// </summary>
        private static PropertyInfo GetStudentProperty(string studentFieldName) {
            var fieldNames = new Dictionary<string, string> {
                { "Nachname", "LastName" },
                { "Vorname", "FirstName" },
                { "Geburtsdatum", "Birthday" },
                { "Geschlecht", "Gender" },
                { "Rufname", "ProperName" },
                { "Geburtsort", "Birthplace" },
                { "Staatsangehörigkeit", "Nationality" },
                { "Religion", "Denomination" },
                { "Straße", "Street" },
                { "PLZ", "ZipCode" },
                { "Ort", "Place" },
                { "Telefon", "Telephone" },
                { "Handy", "Cell" },
                { "E-Mail", "Email" },
                { "Notiz", "Note" },
                { "Schulform 1", "Trend" },
                { "Schulform 2", "Recommendation" },
                { "Beratungsdatum", "ConsultationDate" },
                { "Beratungsuhrzeit", "ConsultationTime" },
                { "Begründung", "Reason" },
                { "Elternwunsch", "Request" },
                { "Name der Schule", "TargetSchool" },
                { "Anmeldedatum", "RegistrationDate" }
            };

            var propertyInfos = typeof(Student).GetProperties();

            if (!fieldNames.ContainsKey(studentFieldName)) {
                return null;
            }

            return propertyInfos.FirstOrDefault(p => p.Name == fieldNames[studentFieldName]);
        }
    }
}
