/*
 * Imports students with their classes, subject ratings and term history, plus text modules and a
 * report header layout, from a classic Access (.mdb) database into the application's models.
 * Initialize asks the user for the database file and stores its path in a field. LoadStudents,
 * ImportLayout and LoadTextModules each open their own Jet OLE DB connection from that path, so
 * Initialize has to succeed before any of them runs. Each loader reads whole tables into
 * DataTables, closes the connection, and then maps the rows. Column names become Student
 * properties or Subject records through two lookup helpers, and special cases such as addresses,
 * school types and text placeholders are handled explicitly.
 */
namespace Jalbebex.Ttg.Data.Transfers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Win32;
    using DevExpress.XtraReports.UI;
    using Jalbebex.Ttg.Engine.Core;
    using Jalbebex.Ttg.Engine.Diagnostics;
    using Jalbebex.Ttg.Engine.IO;
    using Jalbebex.Ttg.BusinessLogicLayer.Models;
    using Jalbebex.Ttg.Extensions;

    /// <summary>
    /// Dieser Transfer führt den Import von Daten der Access-Datenbank von "Teacher's Little Helper Klassisch" (TLHK) in Ttg durch.
    /// </summary>
    public sealed class TeachersLittleHelperClassicTransfer : InternalTransfer
    {
        /// <summary>
        /// Jet 4.0 OLE DB connection template; {0} is replaced with the .mdb path chosen in
        /// Initialize, and all three loaders build their connections from it.
        /// </summary>
        private const string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User Id=admin;Password=;";

        /// <summary>
        /// Full path of the selected database file; null until Initialize returns 0, and every
        /// loader formats it into the connection string.
        /// </summary>
        private string path;

        /// <summary>
        /// Always true, so this transfer declares that it has a layout step, which ImportLayout
        /// implements.
        /// </summary>
        protected override bool HasLayout { get { return true; } }

        /// <summary>
        /// Lets the user pick the .mdb file; returns 0 and stores the path when the pick is
        /// confirmed, and -1 when it is not, leaving the path unset.
        /// </summary>
        protected override int Initialize()
        {
            // Falls back to MyComputer when the usual installation folder of the source program
            // does not exist.
            var defaultFolder = Directory.Exists(@"C:\TLHKlassisch") ? @"C:\TLHKlassisch" : MyComputer;
            // The folder of the last successful pick is read from the settings and preferred while
            // it still exists; otherwise the default folder is used.
            var lastFolder = (string)Setting.Get("TeachersLittleHelperClassicTransfer.LastFolder");
            var fileDialog = new OpenFileDialog
            {
                Filter = "Access-Datenbank (*.mdb)|*.mdb",
                FilterIndex = 1,
                InitialDirectory = lastFolder != null && Directory.Exists(lastFolder) ? lastFolder : defaultFolder,
                CheckPathExists = true,
                CheckFileExists = true,
            };
            // ShowDialog returns a nullable bool here; only an explicit true counts, so both
            // cancelling and closing the dialog end in -1.
            if (fileDialog.ShowDialog() == true)
            {
                this.path = fileDialog.FileName;
                // Only the directory is remembered, so the next dialog opens in the same folder.
                Setting.Set("TeachersLittleHelperClassicTransfer.LastFolder", Path.GetDirectoryName(this.path));
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Reads the Schüler and Historie tables and builds one Student per row, with its class and
        /// ratings. Returns 0 on success and -2 when reading the database fails, after logging the
        /// exception. Returns -1 with both lists emptied when the class-year prompt sets its out
        /// flag. Students whose Error text is not empty are left out and counted in
        /// badStudentCount.
        /// </summary>
        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;
            this.SetProgressTitle("Die Schüler werden eingelesen...");
            // Both tables are loaded completely before any mapping starts, so the connection is
            // already closed during the per-row work and the history can be scanned repeatedly in
            // memory.
            using (var studentsTable = new DataTable())
            using (var historyTable = new DataTable())
            {
                // Each loader opens its own connection on the stored path; the finally block
                // closes it whether filling succeeds or fails.
                using (var oleDbConnection = new OleDbConnection(string.Format(ConnectionString, this.path)))
                {
                    try
                    {
                        oleDbConnection.Open();
                        using (var oleDbStudentsAdapter = new OleDbDataAdapter(@"SELECT * FROM Schüler", oleDbConnection))
                        {
                            oleDbStudentsAdapter.Fill(studentsTable);
                        }

                        using (var oleDbHistoryAdapter = new OleDbDataAdapter(@"SELECT * FROM Historie", oleDbConnection))
                        {
                            oleDbHistoryAdapter.Fill(historyTable);
                        }
                    }
                    catch (OleDbException odex)
                    {
                        // Any OLE DB failure while opening or filling aborts the whole student
                        // import before a single row is mapped.
                        Event.LogException(odex, true);
                        return -2;
                    }
                    finally
                    {
                        if (oleDbConnection.State == ConnectionState.Open)
                        {
                            oleDbConnection.Close();
                        }
                    }
                }

                // Progress advances once per source row, counting accepted and rejected students
                // alike.
                this.SetProgressMaximum(studentsTable.Rows.Count);
                var count = 0;
                foreach (DataRow studentRow in studentsTable.Rows)
                {
                    // A DBNull class name becomes null through the as cast and is used as null in
                    // the class lookups below.
                    var className = studentRow[@"Klasse"] as string;

                    // Die Klasse muss nicht unbedingt vorher bekannt sein, sondern muss ggf. vom Benutzer erst einmal erfasst werden.
                    var classYear = studentRow.Table.Columns.Contains(@"Jahrgang") ? studentRow[@"Jahrgang"] as byte? : null;
                    // The as cast yields null for a missing Jahrgang column, a null cell or a
                    // non-byte value; in each case the year has to come from the user prompt.
                    if (classYear == null)
                    {
                        bool isStudentCountSet;
                        // The prompt is called for each row whose year is unknown; when its out
                        // flag is set, everything collected so far is discarded and -1 ends the
                        // load.
                        classYear = (byte)Transfer.RequestClassYear(className, out isStudentCountSet);
                        if (isStudentCountSet)
                        {
                            schoolClasses.Clear();
                            students.Clear();
                            return -1;
                        }
                    }

                    // Lookup order is existing classes in the repository, then classes created
                    // earlier in this run, then a new one. Example: two rows with Klasse "4a",
                    // year 4 and no stored 4a/4 create one new class, which the second row finds
                    // in schoolClasses. A new class is only remembered there once a valid student
                    // in it has been kept.
                    var schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);
                    if (schoolClass == null)
                    {
                        schoolClass = schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);
                        if (schoolClass == null)
                        {
                            // Die Klasse muss neu angelegt werden.
                            schoolClass = SchoolClass.CreateNew(true);
                            schoolClass.ClassName = className;
                            schoolClass.ClassYear = (int?)classYear;
                        }
                    }

                    // Ratings are created before any values are copied, because the rating updates
                    // below look up existing Rating objects by subject and skip subjects that have
                    // none.
                    var student = Student.CreateNew(schoolClass, true);
                    student.CreateRatings(false);
                    #region Übernahme der 1:1-Werte

                    // First pass: every non-null cell whose column name is in the
                    // GetStudentProperty map is assigned by reflection without conversion, so the
                    // property type has to accept the value type the provider delivers.
                    foreach (DataColumn column in studentsTable.Columns)
                    {
                        var val = studentRow[column.ColumnName];
                        if (val != DBNull.Value)
                        {
                            var prop = GetStudentProperty(column.ColumnName);
                            if (prop != null)
                            {
                                prop.SetValue(student, val, null);
                            }
                        }
                    }

                    #endregion

                    #region Übernahme der Sonderfälle

                    // A missing or non-date registration date becomes today's date.
                    student.RegistrationDate = studentRow["Anmeldedatum"] as DateTime? ?? MyDateTime.Today;

                    // Absence values are handed on as text; a null cell becomes an empty string
                    // before SetAbsence and SetAbsenceWithoutExcuse.
                    var absence = studentRow["Versaeumnistage"] as string ?? string.Empty;
                    student.SetAbsence(absence);
                    var absenceWithoutExcuse = studentRow["Unentschuldigt"] as string ?? string.Empty;
                    student.SetAbsenceWithoutExcuse(absenceWithoutExcuse);

                    // The interests text is only kept if the student already has a rating with
                    // exactly this subject title; otherwise it is dropped.
                    var existingRating = student.Ratings.FirstOrDefault(r => r.Subject.Title == "Besondere Interessen und Fähigkeiten");
                    var interest = studentRow["Interessen"] as string;
                    if (existingRating != null && interest != null)
                    {
                        existingRating.Current = interest;
                    }

                    // Validation comes after the direct copy. A row whose mapped values leave
                    // Error non-empty skips every remaining step and only increases
                    // badStudentCount.
                    if (string.IsNullOrEmpty(student.Error))
                    {
                        // Säubern und Filtern der Schulformen
                        string[] filter = { "Oberschule", "Hauptschule", "Realschule", "Gymnasium" };
                        string[] wrong = { "der Oberschule", "der Hauptschule", "der Realschule", "des Gymnasiums" };
                        // Calling Trim requires Trend, Request and Recommendation to be non-null
                        // at this point.
                        student.Trend = student.Trend.Trim();
                        student.Request = student.Request.Trim();
                        student.Recommendation = student.Recommendation.Trim();
                        // Genitive forms are mapped to the bare school type by position in the
                        // parallel arrays. For example, "der Realschule" has index 2 and becomes
                        // "Realschule"; values not in the list stay unchanged.
                        var index = Array.IndexOf(wrong, student.Trend);
                        if (index >= 0)
                        {
                            student.Trend = filter[index];
                        }

                        index = Array.IndexOf(wrong, student.Request);
                        if (index >= 0)
                        {
                            student.Request = filter[index];
                        }

                        index = Array.IndexOf(wrong, student.Recommendation);
                        if (index >= 0)
                        {
                            student.Recommendation = filter[index];
                        }

                        // Weiterführung der Übernahme der Sonderfälle
                        student.Decision = student.Recommendation;
                        // Contact titles are fixed: the mother's name column feeds the primary
                        // contact and the father's name column the secondary one, and a missing
                        // name becomes an empty string.
                        student.PrimaryContactTitle = "Frau";
                        student.PrimaryContactLastName = studentRow["NameMutter"] as string ?? string.Empty;
                        student.SecondaryContactTitle = "Herr";
                        student.SecondaryContactLastName = studentRow["NameVater"] as string ?? string.Empty;

                        // A non-blank student telephone overwrites the primary contact telephone;
                        // a blank number leaves it untouched.
                        if (!string.IsNullOrWhiteSpace(student.Telephone))
                        {
                            student.PrimaryContactTelephone = student.Telephone;
                        }

                        // The primary address is only built while it is still blank, from Street,
                        // ZipCode and Place. Street "A", ZipCode "12345" and Place "B" give
                        // "A\r\n12345 B"; without a zip code the result is "A\r\nB", and without a
                        // street it starts with the line break.
                        if (string.IsNullOrWhiteSpace(student.PrimaryContactAddress))
                        {
                            student.PrimaryContactAddress = !string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty;
                            if (!string.IsNullOrWhiteSpace(student.ZipCode))
                            {
                                student.PrimaryContactAddress += "\r\n" + student.ZipCode;
                            }

                            if (!string.IsNullOrWhiteSpace(student.Place))
                            {
                                student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                            }
                        }

                        #endregion

                        #region Übernahme der Fächer
                        
                        // Second pass over the same columns: a non-null cell whose column resolves
                        // to a Subject with an existing rating becomes that rating's current
                        // value, and the student's history rows fill in earlier terms.
                        foreach (DataColumn column in studentsTable.Columns)
                        {
                            var val = studentRow[column.ColumnName];
                            if (val != DBNull.Value)
                            {
                                var subject = this.GetSubject(column.ColumnName);
                                if (subject != null)
                                {
                                    var rating = student.Ratings.FirstOrDefault(r => r.Subject == subject);
                                    if (rating != null)
                                    {
                                        // The direct casts require subject columns to hold text
                                        // and ID to hold an int.
                                        rating.Current = (string)val;
                                        var studentId = (int)studentRow["ID"];
                                        // Every history row is scanned for every mapped subject
                                        // column, matching on the same ID as the student row.
                                        foreach (DataRow historyRow in historyTable.Rows)
                                        {
                                            var historyId = (int)historyRow["ID"];
                                            if (studentId == historyId)
                                            {
                                                var classYearHistory = historyRow["Jahrgang"] as byte?;
                                                var classTermHistory = historyRow["Halbjahr"] as byte?;
                                                var classYearCurrent = student.SchoolClass.GetClassYear();
                                                var classTermCurrent = student.SchoolClass.GetClassTerm();

                                                // History rows with a null or non-byte year or term
                                                // are ignored.
                                                if (classYearHistory != null && classTermHistory != null)
                                                {
                                                    // The entry for the class's current year and term is
                                                    // skipped because that value was just set as
                                                    // Current. For example, a class in year 4, term 2
                                                    // ignores history rows with Jahrgang 4 and Halbjahr
                                                    // 2.
                                                    if (classYearHistory == classYearCurrent && classTermHistory == classTermCurrent)
                                                    {
                                                        continue;
                                                    }

                                                    // Only subjects that also exist as a column in
                                                    // Historie receive history values; a null cell is
                                                    // stored as an empty string rather than skipped.
                                                    if (historyTable.Columns.Contains(column.ColumnName))
                                                    {
                                                        var historyVal = historyRow[column.ColumnName];
                                                        if (historyVal == DBNull.Value)
                                                        {
                                                            historyVal = null;
                                                        }

                                                        rating.SetValue((byte)classYearHistory, (byte)classTermHistory, historyVal != null ? historyVal.ToString() : string.Empty);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #endregion

                        students.Add(student);
                        // Only newly created classes are reported, each of them once, and only
                        // after one of their students has been accepted.
                        if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                        {
                            schoolClasses.Add(schoolClass);
                        }
                    }
                    else
                    {
                        badStudentCount++;
                    }

                    this.SetProgressValue(++count);
                }

                #region Nachbereitung für die Übernahme der Fächer und Werte

                // After all rows, each pair of a title subject and its grade subject gets its year
                // 3 and year 4 visibility from the imported ratings; a pair that lacks either
                // subject is left alone.
                var subjectTitle = Subject.Repository.FirstOrDefault(s => s.Title == @"Erstsprache Titel");
                var subjectValue = Subject.Repository.FirstOrDefault(s => s.Title == @"Erstsprache Note");
                if (subjectTitle != null && subjectValue != null)
                {
                    this.SetVisibility(subjectTitle, subjectValue);
                }

                subjectTitle = Subject.Repository.FirstOrDefault(s => s.Title == @"Freies Fach 1 Titel");
                subjectValue = Subject.Repository.FirstOrDefault(s => s.Title == @"Freies Fach 1 Note");
                if (subjectTitle != null && subjectValue != null)
                {
                    this.SetVisibility(subjectTitle, subjectValue);
                }

                #endregion
            }

            return 0;
        }

        /// <summary>
        /// Shows both subjects in years 3 and 4 only if every rating of either subject has
        /// non-blank values for both terms of year 3 and both terms of year 4. If there is no such
        /// rating, All yields true and the subjects are shown. All four visibility flags always end
        /// up with the same value.
        /// </summary>
        private void SetVisibility(Subject subjectTitle, Subject subjectValue)
        {
            var isSchoolTrendReport = Rating.Repository.ToArray().Where(r => r.Subject == subjectTitle || r.Subject == subjectValue).All(r => !string.IsNullOrWhiteSpace(r.GetValue(3, 1)) && !string.IsNullOrWhiteSpace(r.GetValue(3, 2)) && !string.IsNullOrWhiteSpace(r.GetValue(4, 1)) && !string.IsNullOrWhiteSpace(r.GetValue(4, 2)));
            subjectTitle.IsVisible3 = subjectTitle.IsVisible4 = subjectValue.IsVisible3 = subjectValue.IsVisible4 = isSchoolTrendReport;
        }

        /// <summary>
        /// Combines the flags bitwise: bold and underline give Bold | Underline, and all false
        /// leaves Regular.
        /// </summary>
        private FontStyle GetFontStyle(bool isBold, bool isItalic, bool isUnderline)
        {
            var result = FontStyle.Regular;
            if (isBold)
            {
                result |= FontStyle.Bold;
            }

            if (isItalic)
            {
                result |= FontStyle.Italic;
            }

            if (isUnderline)
            {
                result |= FontStyle.Underline;
            }

            return result;
        }

        /// <summary>
        /// Takes fonts, header texts and logo settings from the Schule table, writes them into a
        /// copy of the header report template, and stores the school and class lead names as
        /// settings. Unlike the other loaders, it logs an OLE DB error and rethrows it instead of
        /// returning a code.
        /// </summary>
        protected override void ImportLayout()
        {
            this.SetProgressTitle("Das Layout wird übernommen...");
            
            var generalTable = new DataTable();
            using (var oleDbConnection = new OleDbConnection(string.Format(ConnectionString, this.path)))
            {
                try
                {
                    oleDbConnection.Open();
                    using (var oleDbGeneralAdapter = new OleDbDataAdapter(@"SELECT * FROM Schule", oleDbConnection))
                    {
                        oleDbGeneralAdapter.Fill(generalTable);
                    }
                }
                catch (OleDbException odex)
                {
                    Event.LogException(odex, true);
                    throw;
                }
                finally
                {
                    if (oleDbConnection.State == ConnectionState.Open)
                    {
                        oleDbConnection.Close();
                    }
                }
            }

            // The template is always read from the static folder and saved under the same file
            // name in the dynamic folder, so each run starts from the unmodified template.
            var srcPath = Path.Combine(RelativeFolder.StaticReportHeaderTemplates, @"Klassisch Kopfbereich.repx");
            var dstPath = Path.Combine(Folder.DynamicReportHeaderTemplates, @"Klassisch Kopfbereich.repx");
            // Only the first row of Schule is used, so the table needs at least one row; each
            // value is read with as, which turns DBNull or an unexpected type into null.
            var schulName = generalTable.Rows[0]["Schriftart"] as string;
            var schulFont = generalTable.Rows[0]["Schriftgröße"] as byte?;
            var schulB = generalTable.Rows[0]["Fett"] as bool?;
            var schulI = generalTable.Rows[0]["Kursiv"] as bool?;
            var schulU = generalTable.Rows[0]["Unterstrichen"] as bool?;

            var linetext1 = generalTable.Rows[0]["Kopfzeile1"] as string;
            var linename1 = generalTable.Rows[0]["Schriftart1"] as string;
            var linesize1 = generalTable.Rows[0]["Schriftgröße1"] as byte?;
            var lineB1 = generalTable.Rows[0]["Fett1"] as bool?;
            var lineI1 = generalTable.Rows[0]["Kursiv1"] as bool?;
            var lineU1 = generalTable.Rows[0]["Unterstrichen1"] as bool?;

            var linetext2 = generalTable.Rows[0]["Kopfzeile2"] as string;
            var linename2 = generalTable.Rows[0]["Schriftart2"] as string;
            var linesize2 = generalTable.Rows[0]["Schriftgröße2"] as byte?;
            var lineB2 = generalTable.Rows[0]["Fett2"] as bool?;
            var lineI2 = generalTable.Rows[0]["Kursiv2"] as bool?;
            var lineU2 = generalTable.Rows[0]["Unterstrichen2"] as bool?;

            var staffName = generalTable.Rows[0]["SchriftartZ"] as string;
            var staffFont = generalTable.Rows[0]["SchriftgrößeZ"] as byte?;
            var staffB = generalTable.Rows[0]["FettZ"] as bool?;
            var staffI = generalTable.Rows[0]["KursivZ"] as bool?;
            var staffU = generalTable.Rows[0]["UnterstrichenZ"] as bool?;

            var name = generalTable.Rows[0]["SchriftartKopfteil"] as string;
            // The logo flags default to false when they are missing.
            var logo1 = (generalTable.Rows[0]["Grafik1"] as bool?) ?? false;
            var logo2 = (generalTable.Rows[0]["Grafik2"] as bool?) ?? false;
            var path1 = generalTable.Rows[0]["Pfad1"] as string;
            var path2 = generalTable.Rows[0]["Pfad2"] as string;

            var schoolHead = generalTable.Rows[0]["Schulleitung"] as string;
            var classHead = generalTable.Rows[0]["Klassenleitung"] as string;

            var layout = new XtraReport();
            using (var stream = MainData.LoadFile(srcPath))
            {
                layout.LoadLayout(stream);
            }

            // Header controls are looked up by name in the Detail band of the loaded template, and
            // any control that is not found is skipped.
            var header = layout.Bands[BandKind.Detail];
            if (header != null)
            {
                var schoolName = header.Controls["Schulname"]; // Sollte mit dem Namen der älteren XRLabels identisch sein.
                // A font is applied only when the control, the face name and the size are all
                // present; the byte size becomes the point size, and missing style flags count as
                // false.
                if (schoolName != null && schulName != null && schulFont != null)
                {
                    schoolName.Font = new Font(schulName, (float)(byte)schulFont, this.GetFontStyle(schulB ?? false, schulI ?? false, schulU ?? false));
                }

                var lineText1 = header.Controls["Kopfzeile1"]; // Sollte mit dem Namen der älteren XRLabels identisch sein.
                if (lineText1 != null && linename1 != null && linesize1 != null)
                {
                    lineText1.Font = new Font(linename1, (float)(byte)linesize1, this.GetFontStyle(lineB1 ?? false, lineI1 ?? false, lineU1 ?? false));
                    // The header line text is only set together with its font; a null text empties
                    // the label.
                    lineText1.Text = linetext1 ?? string.Empty;
                }

                var lineText2 = header.Controls["Kopfzeile2"]; // Sollte mit dem Namen der älteren XRLabels identisch sein.
                if (lineText2 != null && linename2 != null && linesize2 != null)
                {
                    lineText2.Font = new Font(linename2, (float)(byte)linesize2, this.GetFontStyle(lineB2 ?? false, lineI2 ?? false, lineU2 ?? false));
                    lineText2.Text = linetext2 ?? string.Empty;
                }

                var staff = header.Controls["Zeugnis"]; // Sollte mit dem Namen der älteren XRLabels identisch sein.
                if (staff != null && staffName != null && staffFont != null)
                {
                    staff.Font = new Font(staffName, (float)(byte)staffFont, this.GetFontStyle(staffB ?? false, staffI ?? false, staffU ?? false));
                }

                var studentName = header.Controls["Schülername"]; // Sollte mit dem Namen der älteren XRLabels identisch sein.
                if (studentName != null && name != null)
                {
                    // Only the face name is replaced here, keeping the template's size, style and
                    // unit; when the control has no font, a 16 point default is used instead.
                    studentName.Font = studentName.Font != null ? new Font(name, studentName.Font.Size, studentName.Font.Style, studentName.Font.Unit) : new Font(name, 16);
                }

                // The school year, term and class cells of the header table, like the birth date
                // label after them, get the same face with their own size and style, falling back
                // to 10 points.
                var boxHeader1 = header.Controls["KopfzeileTabelle1"];
                if (boxHeader1 != null)
                {
                    var rowHeader = boxHeader1.Controls["KopfzeileZeile1"];
                    if (rowHeader != null)
                    {
                        var year = rowHeader.Controls["Schuljahr"];
                        if (year != null)
                        {
                            year.Font = year.Font != null ? new Font(name, year.Font.Size, year.Font.Style, year.Font.Unit) : new Font(name, 10);
                        }

                        var term = rowHeader.Controls["Halbjahr"];
                        if (term != null)
                        {
                            term.Font = term.Font != null ? new Font(name, term.Font.Size, term.Font.Style, term.Font.Unit) : new Font(name, 10);
                        }

                        var cls = rowHeader.Controls["Klasse"];
                        if (cls != null)
                        {
                            cls.Font = cls.Font != null ? new Font(name, cls.Font.Size, cls.Font.Style, cls.Font.Unit) : new Font(name, 10);
                        }
                    }
                }

                var boxHeader2 = header.Controls["Geburtsdatum"];
                if (boxHeader2 != null)
                {
                    boxHeader2.Font = boxHeader2.Font != null ? new Font(name, boxHeader2.Font.Size, boxHeader2.Font.Style, boxHeader2.Font.Unit) : new Font(name, 10);
                }

                var picture1 = header.Controls["Bild1"];
                if (picture1 != null)
                {
                    // The picture controls are cast to XRPictureBox. An image is loaded only when
                    // its flag is set and the stored file exists; otherwise any image from the
                    // template is cleared.
                    if (logo1)
                    {
                        ((XRPictureBox)picture1).Image = File.Exists(path1) ? Image.FromFile(path1) : null;
                    }
                    else
                    {
                        ((XRPictureBox)picture1).Image = null;
                    }
                }

                var picture2 = header.Controls["Bild2"];
                if (picture2 != null)
                {
                    if (logo2)
                    {
                        ((XRPictureBox)picture2).Image = File.Exists(path2) ? Image.FromFile(path2) : null;
                    }
                    else
                    {
                        ((XRPictureBox)picture2).Image = null;
                    }
                }
            }

            // Saving also happens when the Detail band is missing, and the template is then copied
            // unchanged.
            layout.SaveLayout(dstPath);

            // Blank names leave the existing SchoolLead and ClassLead settings untouched.
            if (!string.IsNullOrWhiteSpace(schoolHead))
            {
                Setting.Set("SchoolLead", schoolHead);
            }

            if (!string.IsNullOrWhiteSpace(classHead))
            {
                Setting.Set("ClassLead", classHead);
            }

            generalTable.Dispose();
        }

        /// <summary>
        /// Reads Textbausteine and turns each row into a TextModule under a fixed packet name.
        /// Returns 0 on success and -2 on an OLE DB error, which is not logged here, unlike in
        /// LoadStudents. Modules with a non-empty Error are counted in badTextModuleCount instead
        /// of being added.
        /// </summary>
        protected override int LoadTextModules(out IList<TextModule> textModules, out int badTextModuleCount)
        {
            textModules = new List<TextModule>();
            badTextModuleCount = 0;
            using (var textModulesDataTable = new DataTable())
            {
                using (var oleDbConnection = new OleDbConnection(string.Format(ConnectionString, this.path)))
                {
                    try
                    {
                        oleDbConnection.Open();
                        using (var oleDbTextModulesAdapter = new OleDbDataAdapter(@"SELECT * FROM Textbausteine", oleDbConnection))
                        {
                            oleDbTextModulesAdapter.Fill(textModulesDataTable);
                        }
                    }
                    catch (OleDbException)
                    {
                        return -2;
                    }
                    finally
                    {
                        if (oleDbConnection.State == ConnectionState.Open)
                        {
                            oleDbConnection.Close();
                        }
                    }
                }

                foreach (DataRow textModuleRow in textModulesDataTable.Rows)
                {
                    var textModule = TextModule.CreateNew(true);

                    #region Übernahme der Sonderfälle

                    var groupNumber = textModuleRow["Gruppe"] as byte?;
                    textModule.Packet = @"TLH-Klassisch";
                    textModule.Category = textModuleRow["Fach"] as string;
                    // The group is stored as text, so byte 3 becomes "3"; a missing group stays
                    // null.
                    textModule.Group = groupNumber != null ? groupNumber.ToString() : null;
                    textModule.Number = textModuleRow["Nr"] as int?;
                    textModule.Text = textModuleRow["Text"] as string;
                    #endregion

                    if (string.IsNullOrEmpty(textModule.Error))
                    {
                        var text = textModule.Text;
                        Release.Require(text != null);
                        // Replacement only runs when the text contains a '#'. Markers are
                        // case-sensitive: a capital letter gives the capitalised token and a small
                        // letter the lower-case one, so "#E lernt gern." becomes "[Er/Sie] lernt
                        // gern.". No token contains '#', so the order of the replacements does not
                        // matter.
                        if (text.IndexOf(@"#") >= 0)
                        {
                            // Ersetzung von Adressplatzhaltern
                            text = text.Replace(@"#V", "[Vorname]");
                            text = text.Replace(@"#N", "[Nachname]");
                            text = text.Replace(@"#E", "[Er/Sie]");
                            text = text.Replace(@"#e", "[er/sie]");
                            text = text.Replace(@"#S", "[Seine/Ihre]");
                            text = text.Replace(@"#s", "[seine/ihre]");
                            text = text.Replace(@"#R", "[Seiner/Ihrer]");
                            text = text.Replace(@"#r", "[seiner/ihrer]");
                            text = text.Replace(@"#I", "[Sein/Ihr]");
                            text = text.Replace(@"#i", "[sein/ihr]");
                            text = text.Replace(@"#M", "[Ihm/Ihr]");
                            text = text.Replace(@"#m", "[ihm/ihr]");
                            textModule.Text = text;
                        }

                        textModules.Add(textModule);
                    }
                    else
                    {
                        badTextModuleCount++;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Translates a Schüler column name into the matching public Student property through a
        /// fixed map. An unmapped column, or a mapped name with no such property, returns null, and
        /// the caller then skips the column. The map and the property list are rebuilt on every
        /// call.
        /// </summary>
        private static PropertyInfo GetStudentProperty(string studentFieldName)
        {
            var fieldNames = new Dictionary<string, string>
            {
                { @"Nachname", "LastName" },
                { @"Vorname", "FirstName" },
                { @"Geburtstag", "Birthday" },
                { @"Geschlecht", "Gender" },
                { @"Rufname", "ProperName" },
                { @"Geburtsort", "Birthplace" },
                { @"Staatsangehörigkeit", "Nationality" },
                { @"Religionszugehörigkeit", "Denomination" },
                { @"Strasse", "Street" },
                { @"PLZ", "ZipCode" },
                { @"Ort", "Place" },
                { @"Telefon", "Telephone" },
                { @"Elternanschrift", "ParentAddress" },
                { @"Begründung", "Reason" },
                { @"Notiz", "Note" },
                { @"Beratungsdatum", "ConsultationDate" },
                { @"Beratungsuhrzeit", "ConsultationTime" },
                { @"EmpfehlungSchulform", "Trend" },
                { @"SchulnameEmpfehlung", "TargetSchool" },
                { @"Schulform2", "Recommendation" },
            };

            var properties = typeof(Student).GetProperties();
            if (fieldNames.ContainsKey(studentFieldName))
            {
                return properties.FirstOrDefault(p => p.Name == fieldNames[studentFieldName]);
            }

            return null;
        }

        /// <summary>
        /// Maps a Schüler column to a Subject by title. Renamed columns use their subject title,
        /// NoteFreiesFach is looked up under its own target title, and any other column is tried
        /// under its own name, so a column such as Nachname only yields a subject if one has that
        /// title. Returns null when no subject in the repository has the title.
        /// </summary>
        private Subject GetSubject(string columnName)
        {
            string sourceSubjectTitle = null;
            string targetSubjectTitle = null;
            switch (columnName)
            {
                case @"Sachkunde":
                    sourceSubjectTitle = @"Sachunterricht";
                    break;

                case @"GestaltWerken":
                    sourceSubjectTitle = @"Gestaltendes Werken";
                    break;

                case @"TextilesGestalten":
                    sourceSubjectTitle = @"Textiles Gestalten";
                    break;

                case @"Fremdsprache":
                    sourceSubjectTitle = @"Englisch";
                    break;

                case @"Erstsprache":
                    sourceSubjectTitle = @"Erstsprache Note";
                    break;

                case @"TextErstsprache":
                    sourceSubjectTitle = @"Erstsprache Titel";
                    break;

                case @"Interessen":
                    sourceSubjectTitle = @"Interessen, Fähigkeiten, Fertigkeiten";
                    break;

                case @"Lesen":
                    sourceSubjectTitle = @"Lesen und mit Texten umgehen";
                    break;

                case @"Sprechen":
                    sourceSubjectTitle = @"Sprechen und Zuhören";
                    break;

                case @"Schreiben":
                    sourceSubjectTitle = @"Schreiben, Texte verfassen";
                    break;

                case @"Raum":
                    sourceSubjectTitle = @"Raum und Form";
                    break;

                case @"Messen":
                    sourceSubjectTitle = @"Größen und Messen";
                    break;

                case @"Rechnen":
                    sourceSubjectTitle = @"Zahlen und Operationen";
                    break;

                case @"Arbeitsgemeinschaften":
                    sourceSubjectTitle = @"Teilnahme an folgenden Arbeitsgemeinschaften/Fördermaßnahmen";
                    break;

                case @"NoteFreiesFach":
                    targetSubjectTitle = @"Freie Note 1";
                    break;

                default:
                    sourceSubjectTitle = columnName;
                    break;
            }

            Release.Require(sourceSubjectTitle != null || targetSubjectTitle != null);
            if (sourceSubjectTitle == null)
            {
                return Subject.Repository.FirstOrDefault(s => s.Title == targetSubjectTitle);
            }

            return Subject.Repository.FirstOrDefault(s => s.Title == sourceSubjectTitle);
        }
    }
}
