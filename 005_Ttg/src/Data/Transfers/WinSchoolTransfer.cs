/*
 * Imports one class of students from a dBASE file chosen in a file dialog, using the file name
 * without its extension as the class name for every row. Initialize opens the dialog in the last
 * folder remembered in settings, or in MyComputer. It stores the chosen path and returns 0, or
 * returns -1 if the dialog is not confirmed. LoadStudents needs that path: for each record it
 * resolves the class, copies mapped columns directly into Student properties, normalizes gender,
 * and then derives the primary contact and address fields. It returns -1 with emptied lists when a
 * class-year request is cancelled, and 0 otherwise.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using NDbfReader;
using Jalbebex.Ttg.BusinessLogicLayer.Models;

#endregion

namespace Jalbebex.Ttg.Data.Transfers
{
    public class WinSchoolTransfer : ForeignTransfer
    {
        #region Constants

        private const string ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties=dBASE IV;User ID=Admin;Password=;";

        #endregion

        /// <summary>
        /// Holds the file chosen in Initialize; LoadStudents reads it and derives the class name
        /// from it.
        /// </summary>
        private string path;

        protected override int Initialize()
        {
            // A remembered folder that no longer exists is ignored in favour of MyComputer.
            var path = (string) Setting.Get("WinSchoolTransfer.LastFolder");

            var dialog = new OpenFileDialog
            {
                Filter = "dBASE-Datenbank (*.dbf)|*.dbf",
                FilterIndex = 1,
                InitialDirectory = path != null && Directory.Exists(path) ? path : MyComputer,
                CheckPathExists = true,
                CheckFileExists = true
            };

            if (dialog.ShowDialog() == true)
            {
                this.path = dialog.FileName;
                Setting.Set("WinSchoolTransfer.LastFolder", Path.GetDirectoryName(this.path));
                return 0;
            }

            return -1;
        }

        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;
            // Example: a file named "5a.dbf" puts every student into class "5a".
            var className = Path.GetFileNameWithoutExtension(path);

            using (var table = Table.Open(path))
            using (DataTable dataTable = table.AsDataTable(Encoding.GetEncoding(858)))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    int classYear;

                    // ReSharper disable once RedundantAssignment
                    if (!TryGetClassYear(className, out classYear))
                    {
                        bool isCanceled;
                        classYear = RequestClassYear(className, out isCanceled);

                        if (isCanceled)
                        {
                            schoolClasses.Clear();
                            students.Clear();
                            return -1;
                        }
                    }

                    // Existing classes are searched first, then the ones created in this run, so
                    // all rows share one SchoolClass.
                    SchoolClass schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear) ??
                                              schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);

                    if (schoolClass == null)
                    {
                        schoolClass = SchoolClass.CreateNew(true);
                        schoolClass.ClassName = className;
                        schoolClass.ClassYear = classYear;
                    }

                    Student student = Student.CreateNew(schoolClass, true);

                    // Cell values are assigned without conversion, so each mapped column's type
                    // must already match its Student property.
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        object value = row[column.ColumnName];

                        if (value == DBNull.Value)
                            continue;

                        PropertyInfo property = GetStudentProperty(column.ColumnName);

                        if (property != null)
                            property.SetValue(student, value, null);
                    }

                    // GESCHLECHT is not in the column map, so gender is set only here, before the
                    // error check. Lower-cased values "männlich" or "m" give "m", and "weiblich"
                    // or "w" give "w". Other text leaves Gender unchanged, while a missing or
                    // non-string cell gives "m".
                    var gender = row["GESCHLECHT"] as string;

                    if (gender != null)
                    {
                        gender = gender.ToLower();

                        if (gender == "männlich" || gender == "m")
                        {
                            student.Gender = "m";
                        }

                        if (gender.ToLower() == "weiblich" || gender == "w")
                        {
                            student.Gender = "w";
                        }
                    }
                    else
                    {
                        student.Gender = "m";
                    }

                    if (string.IsNullOrEmpty(student.Error))
                    {
                        student.CreateRatings(false);

                        // E_NAME and E_VORNAME must exist as columns; missing or non-string values
                        // become empty strings.
                        student.PrimaryContactLastName = row["E_NAME"] as string ?? string.Empty;
                        student.PrimaryContactFirstName = row["E_VORNAME"] as string ?? string.Empty;

                        // E_TELEFON already maps to PrimaryContactTelephone, so the student's own
                        // number is used only when that is empty.
                        if (string.IsNullOrWhiteSpace(student.PrimaryContactTelephone) && !string.IsNullOrWhiteSpace(student.Telephone))
                        {
                            student.PrimaryContactTelephone = student.Telephone;
                        }

                        // The parent's street, zip code and place are joined first. Example: "Main
                        // St 1", "12345" and "Springfield" give "Main St 1\r\n12345 Springfield",
                        // while an empty street drops the line break.
                        var street = row["E_STRAßE"] as string ?? string.Empty;
                        var zipCode = row["E_PLZ"] as string ?? string.Empty;
                        var place = row["E_WOHNORT"] as string ?? string.Empty;

                        student.PrimaryContactAddress = street + (string.IsNullOrWhiteSpace(street) ? string.Empty : "\r\n") +
                                                        zipCode + (string.IsNullOrWhiteSpace(zipCode) ? string.Empty : " ") +
                                                        place;

                        // Only when the parent address comes out blank is it rebuilt from the
                        // student's own street, zip code and place.
                        if (string.IsNullOrWhiteSpace(student.PrimaryContactAddress))
                        {
                            student.PrimaryContactAddress = (!string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty);

                            if (!string.IsNullOrWhiteSpace(student.ZipCode))
                            {
                                student.PrimaryContactAddress += "\r\n" + student.ZipCode;
                            }
                            if (!string.IsNullOrWhiteSpace(student.Place))
                            {
                                student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                            }
                        }

                        students.Add(student);
                        // Only new classes are returned, and only once.
                        if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                            schoolClasses.Add(schoolClass);
                    }
                    else
                    {
                        // Students with an error are counted but not returned.
                        badStudentCount++;
                    }
                }
            }

            return 0;
        }

        private static PropertyInfo GetStudentProperty(string studentFieldName)
        {
            // Keys are DBF column names and values are Student property names; the table is
            // rebuilt on each call.
            var fieldNames = new Dictionary<string, string>
            {
                // S = Schüler/Student, E = Erziehungsberechtigter/Parent
                { "S_NAME", "LastName" },
                { "S_VORNAME", "FirstName" },
                { "S_GEBURTSD", "Birthday" },
                { "S_GEBURTSO", "Birthplace" },
                { "S_STAATSAN", "Nationality" },
                { "S_KONFESSI", "Denomination" },
                { "S_STRAßE", "Street" },
                { "S_PLZ", "ZipCode" },
                { "S_ORT", "Place" },
                { "S_TELEFON", "Telephone" },
                { "E_TELEFON", "PrimaryContactTelephone" }
            };

            var properties = typeof(Student).GetProperties();

            // Columns outside the table give null, as does a mapped name that Student does not
            // have.
            if (!fieldNames.ContainsKey(studentFieldName))
                return null;

            return properties.FirstOrDefault(p => p.Name == fieldNames[studentFieldName]);
        }
    }
}
