/*
 * Imports school classes and students from an Excel 97–2003 workbook that the user picks.
 * Initialize must succeed first, because it stores the file path that LoadStudents reads.
 * LoadStudents reads one worksheet through the Jet OLE DB provider into a DataTable. Each row is
 * then turned into a Student, using GetStudentProperty to map German column headers to properties
 * by reflection, and linked to an existing, earlier-created or new SchoolClass. Both methods
 * return status codes: 0 for success, -1 when the user cancels, and -2 when reading the workbook
 * fails.
 */
namespace Jalbebex.Ttg.Data.Transfers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Jalbebex.Ttg.BusinessLogicLayer.Models;
    using Jalbebex.Ttg.Engine.Core;

    public class MagellanTransfer : ForeignTransfer
    {
        /// <summary>
        /// The {0} placeholder takes the file path. HDR=Yes makes the first sheet row the column
        /// names that the mapping below matches on, and IMEX=1 reads mixed-type columns as text.
        /// </summary>
        const string ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=""Excel 8.0;HDR=Yes;IMEX=1"";OLE DB Services=-1";

        /// <summary>
        /// Set only when Initialize succeeds, and read by LoadStudents, so Initialize must run
        /// before it.
        /// </summary>
        string path;

        /// <summary>
        /// Returns 0 after the user picks a file, remembering its folder for the next run, or -1
        /// when the dialog is cancelled.
        /// </summary>
        protected override int Initialize()
        {
            string directory = (string)Setting.Get("MagellanTransfer.LastFolder");

            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "Excel-Datei (*.xls)|*.xls",
                FilterIndex = 1,
                InitialDirectory = directory != null && Directory.Exists(directory) ? directory : MyComputer,
                CheckPathExists = true,
                CheckFileExists = true
            };

            // ShowDialog returns a nullable bool, and GetValueOrDefault treats null the same as
            // cancel.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                this.path = dialog.FileName;
                Setting.Set("MagellanTransfer.LastFolder", Path.GetDirectoryName(this.path));
                return 0;
            }
            else
            {
                return -1;
            }
        }
        
        /// <summary>
        /// Every out parameter is assigned before any return, so callers get lists that are empty
        /// but not null, even on failure.
        /// </summary>
        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            // Used when the sheet has no Klasse cell; for example, a file named "5a.xls" gives the
            // class name "5a".
            var schoolClassNameFromFileName = Path.GetFileNameWithoutExtension(this.path);

            using (var dataTable = new DataTable())
            {
                using (var connection = new OleDbConnection(string.Format(ConnectionString, this.path)))
                {
                    try
                    {
                        connection.Open();

                        // The restriction array limits the schema rows to TABLE entries, which
                        // include worksheets and named ranges.
                        DataTable schemaTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                        if (schemaTable != null && schemaTable.Rows.Count > 0)
                        {
                            // Worksheet names end in $, or in $' when quoted because they contain
                            // spaces, so they are preferred over named ranges. Otherwise the first
                            // schema row is used.
                            var tableName = (schemaTable.Select("TABLE_NAME LIKE '%$' OR TABLE_NAME LIKE '%$'''").FirstOrDefault() ?? schemaTable.Rows[0])["TABLE_NAME"].ToString();

                            using (var dataAdapter = new OleDbDataAdapter(string.Format("SELECT * FROM [{0}]", tableName), connection))
                            {
                                // With no tables, the DataTable stays empty and the method returns
                                // 0 with empty lists.
                                dataAdapter.Fill(dataTable);
                            }
                        }
                    }
                    catch (OleDbException ex)
                    {
                        Event.LogException(ex, true);
                        // Only OleDbException is caught; it is logged and reported as -2.
                        return -2;
                    }
                    finally
                    {
                        if (connection.State == ConnectionState.Open)
                        {
                            connection.Close();
                        }
                    }
                }

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The "as string" cast yields null for DBNull or non-text cells, for example a
                    // numeric class read as double, so the file name is used instead.
                    var schoolClassNameFromTable = dataTable.Columns.Contains("Klasse") ? dataRow["Klasse"] as string : null;
                    var schoolClassName = schoolClassNameFromTable ?? schoolClassNameFromFileName;
                    int classYear;

                    // When no class year can be derived from the name, the user is asked.
                    // Cancelling discards the rows already imported and returns -1.
                    if (!TryGetClassYear(schoolClassName, out classYear))
                    {
                        bool cancelled;

                        classYear = RequestClassYear(schoolClassName, out cancelled);

                        if (cancelled)
                        {
                            schoolClasses.Clear();
                            students.Clear();
                            return -1;
                        }
                    }

                    // Lookup order is the repository, then classes created earlier in this import,
                    // then a new class, so rows of one class share a single object.
                    var schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == schoolClassName && c.ClassYear == classYear);

                    if (schoolClass == null)
                    {
                        schoolClass = schoolClasses.FirstOrDefault(c => c.ClassName == schoolClassName && c.ClassYear == classYear);

                        if (schoolClass == null)
                        {
                            schoolClass = SchoolClass.CreateNew(true);
                            schoolClass.ClassName = schoolClassName;
                            schoolClass.ClassYear = classYear;
                        }
                    }

                    // The student is created before validation; rejected ones are only counted.
                    var student = Student.CreateNew(schoolClass, true);

                    foreach (DataColumn column in dataTable.Columns)
                    {
                        var cellValue = dataRow[column.ColumnName];

                        // Empty cells are skipped, so those properties keep their defaults.
                        if (cellValue != DBNull.Value)
                        {
                            PropertyInfo studentProperty = GetStudentProperty(column.ColumnName);

                            if (studentProperty != null)
                            {
                                // Excel liefert Zahlen (PLZ, Telefon) als double und Daten als DateTime.
                                var propertyType = Nullable.GetUnderlyingType(studentProperty.PropertyType) ?? studentProperty.PropertyType;

                                // Conversion failures are swallowed and leave the property unset.
                                // For example, a PLZ of 12345.0 converts to the string "12345".
                                try
                                {
                                    studentProperty.SetValue(student, Convert.ChangeType(cellValue, propertyType), null);
                                }
                                catch (FormatException)
                                {
                                }
                                catch (InvalidCastException)
                                {
                                }
                            }
                        }
                    }

                    // Gender is not in the header mapping and is handled here. Values are
                    // lower-cased; any value other than männlich/m or weiblich/w leaves Gender
                    // unchanged.
                    var excelGender = dataTable.Columns.Contains("Geschlecht") ? dataRow["Geschlecht"] as string : null;

                    if (excelGender != null)
                    {
                        excelGender = excelGender.ToLower();

                        if (excelGender == "männlich" || excelGender == "m")
                        {
                            student.Gender = "m";
                        }

                        if (excelGender.ToLower() == "weiblich" || excelGender == "w")
                        {
                            student.Gender = "w";
                        }
                    }

                    // A non-empty Error rejects the student: it is counted as bad, not added, and
                    // its class is not added on its behalf.
                    if (string.IsNullOrEmpty(student.Error))
                    {
                        student.CreateRatings(false);

                        // The Ortsteil value is appended to Place; for example, Place "Bonn" and
                        // Ortsteil "Beuel" give "Bonn - Beuel".
                        var excelPlane = dataTable.Columns["Ortsteil"] != null ? dataRow["Ortsteil"] as string : null;

                        if (!string.IsNullOrWhiteSpace(excelPlane))
                        {
                            student.Place = string.IsNullOrWhiteSpace(student.Place) ? excelPlane : string.Format("{0} - {1}", student.Place, excelPlane);
                        }

                        student.PrimaryContactLastName = student.LastName;
                        student.SecondaryContactLastName = student.LastName;

                        if (!string.IsNullOrWhiteSpace(student.Telephone))
                        {
                            student.PrimaryContactTelephone = student.Telephone;
                        }

                        // The address is built as Street, a line break, then ZipCode and Place
                        // separated by a space, for example "Hauptstr. 1\r\n53111 Bonn". Without a
                        // zip code, Place starts the second line itself.
                        student.PrimaryContactAddress = !string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty;

                        if (!string.IsNullOrWhiteSpace(student.ZipCode))
                        {
                            student.PrimaryContactAddress = student.PrimaryContactAddress + "\r\n" + student.ZipCode;
                        }

                        if (!string.IsNullOrWhiteSpace(student.Place))
                        {
                            student.PrimaryContactAddress = student.PrimaryContactAddress + (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                        }

                        students.Add(student);

                        // Only classes flagged IsNew are returned, each once, even when many
                        // students belong to one class.
                        if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                        {
                            schoolClasses.Add(schoolClass);
                        }
                    }
                    else
                    {
                        badStudentCount++;
                    }    
                }
            }

            return 0;
        }

        /// <summary>
        /// Header names must match a dictionary key exactly and case-sensitively. Unmapped headers,
        /// such as Klasse, Geschlecht or Ortsteil, give null and are ignored by the caller. The
        /// dictionary and the property list are rebuilt on every call, which happens once per
        /// non-empty cell.
        /// </summary>
        static PropertyInfo GetStudentProperty(string studentFieldName)
        {
            var magellanToTtgPropertyNames = new Dictionary<string, string>()
            {
                { "Nachname", "LastName" },
                { "Vorname", "FirstName" },
                { "Geburtsdatum", "Birthday" },
                { "Geburtsort", "Birthplace" },
                { "Staatsangeh 1", "Nationality" },
                { "Konfession", "Denomination" },
                { "Straße", "Street" },
                { "PLZ", "ZipCode" },
                { "Ort", "Place" },
                { "Telefon", "Telephone" },
                { "Email", "Email" },
                { "Mobil", "Cell" },
            };

            var ttgPropertyInfos = typeof(Student).GetProperties();

            // A mapped name with no matching Student property also yields null, through
            // FirstOrDefault.
            return magellanToTtgPropertyNames.ContainsKey(studentFieldName) ? ttgPropertyInfos.FirstOrDefault(p => p.Name == magellanToTtgPropertyNames[studentFieldName]) : null;
        }
    }
}
