/*
 * Imports students from a dBASE file chosen in a file dialog. Initialize opens the dialog in the
 * folder remembered in settings, else in a fixed folder on drive C when it exists, else in
 * MyComputer. It stores the chosen path and returns 0, or returns -1 when the dialog is not
 * confirmed. LoadStudents needs that path: it reads every record, resolves its class from the
 * KLASSE column, fills Student properties through a fixed column-name table with type conversion,
 * and then derives the contact and address fields. It returns -1 with emptied lists when a
 * class-year request is cancelled, and 0 otherwise.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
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
    public class SibankTransfer : ForeignTransfer
    {
        /// <summary>
        /// Set only by a confirmed Initialize; LoadStudents opens this file.
        /// </summary>
        private string path;

        protected override int Initialize()
        {
            string initialDirectory;

            if (Directory.Exists("C:\\Sibwin"))
                initialDirectory = "C:\\Sibwin";
            else
                initialDirectory = MyComputer;

            // A remembered folder that no longer exists is ignored in favour of the default
            // folder.
            var path = (string) Setting.Get("SibankTransfer.LastFolder");

            var dialog = new OpenFileDialog
            {
                Filter = "dBASE-Datenbank (*.dbf)|*.dbf",
                FilterIndex = 1,
                InitialDirectory = path != null && Directory.Exists(path) ? path : initialDirectory,
                CheckPathExists = true,
                CheckFileExists = true
            };

            if (dialog.ShowDialog() == true)
            {
                this.path = dialog.FileName;
                // Stores the folder, not the file, so the next import starts in the same
                // directory.
                Setting.Set("SibankTransfer.LastFolder", Path.GetDirectoryName(this.path));
                return 0;
            }

            return -1;
        }

        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            // Text fields are decoded with code page 858, and both the file table and the
            // DataTable are disposed after the loop.
            using (var table = Table.Open(path))
            using (DataTable dataTable = table.AsDataTable(Encoding.GetEncoding(858)))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    int classYear;
                    // A null or non-string KLASSE value leaves className null, and that null is
                    // passed on to the year lookup.
                    var className = row["KLASSE"] as string;

                    // ReSharper disable once RedundantAssignment
                    if (!TryGetClassYear(className, out classYear))
                    {
                        bool isCanceled;
                        // RequestClassYear supplies the year when it cannot be derived from the
                        // name; cancelling it discards everything read so far.
                        classYear = RequestClassYear(className, out isCanceled);

                        if (isCanceled)
                        {
                            schoolClasses.Clear();
                            students.Clear();
                            return -1;
                        }
                    }

                    // The repository is searched before the classes created in this run, so each
                    // class and year pair maps to one SchoolClass object.
                    SchoolClass schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear) ??
                                              schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);

                    if (schoolClass == null)
                    {
                        schoolClass = SchoolClass.CreateNew(true);
                        schoolClass.ClassName = className;
                        schoolClass.ClassYear = classYear;
                    }

                    Student student = Student.CreateNew(schoolClass, true);

                    // Every column is offered to GetStudentProperty; unmapped columns and DBNull
                    // cells leave the student unchanged.
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        object value = row[column.ColumnName];

                        if (value == DBNull.Value)
                            continue;

                        PropertyInfo property = GetStudentProperty(column.ColumnName);

                        if (property != null)
                        {
                            try
                            {
                                var stringValue = value as string;

                                // String cells for non-string properties are parsed with the
                                // property type's TypeConverter, for example "12.03.2008" for a
                                // DateTime property.
                                if (stringValue != null && property.PropertyType != typeof(string))
                                {
                                    value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFrom(stringValue);
                                }

                                property.SetValue(student, value, null);
                            }
                            catch (ArgumentException)
                            {
                                // When SetValue rejects the value's type, it is converted to the
                                // property type, or to its underlying type for Nullable
                                // properties. Example: a double cell for a decimal? property
                                // becomes a decimal. If even that conversion is impossible, the
                                // field is left unset.
                                try
                                {
                                    var type = property.PropertyType;

                                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                                    {
                                        type = type.GetGenericArguments()[0];
                                    }

                                    value = Convert.ChangeType(value, type);
                                    property.SetValue(student, value, null);
                                }
                                catch (InvalidCastException)
                                {
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(student.Error))
                    {
                        student.CreateRatings(false);

                        // These indexers require the TITEL_W, NAME_W, VORNAME_W, TITEL_M, NAME_M
                        // and VORNAME_M columns to exist. Missing or non-string values give "Frau"
                        // or "Herr" for the titles and an empty string for the names.
                        student.PrimaryContactTitle = row["TITEL_W"] as string ?? "Frau";
                        student.PrimaryContactLastName = row["NAME_W"] as string ?? string.Empty;
                        student.PrimaryContactFirstName = row["VORNAME_W"] as string ?? string.Empty;

                        student.SecondaryContactTitle = row["TITEL_M"] as string ?? "Herr";
                        student.SecondaryContactLastName = row["NAME_M"] as string ?? string.Empty;
                        student.SecondaryContactFirstName = row["VORNAME_M"] as string ?? string.Empty;

                        if (!string.IsNullOrWhiteSpace(student.Telephone))
                        {
                            student.PrimaryContactTelephone = student.Telephone;
                        }

                        // The ORTSTEIL value is appended to Place before the address is built, so
                        // it appears in the address too. Example: Place "Town" with ORTSTEIL
                        // "District" becomes "Town - District".
                        var place = row["ORTSTEIL"] as string;

                        if (!string.IsNullOrWhiteSpace(place))
                        {
                            student.Place = string.IsNullOrWhiteSpace(student.Place) ? place : string.Format("{0} - {1}", student.Place, place);
                        }

                        // Example: "Main St 1", "12345" and "Springfield" give "Main St 1\r\n12345
                        // Springfield"; with no zip code, Place follows a line break instead.
                        student.PrimaryContactAddress = (!string.IsNullOrWhiteSpace(student.Street) ? student.Street : string.Empty);

                        if (!string.IsNullOrWhiteSpace(student.ZipCode))
                        {
                            student.PrimaryContactAddress += "\r\n" + student.ZipCode;
                        }
                        if (!string.IsNullOrWhiteSpace(student.Place))
                        {
                            student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? "\r\n" : " ") + student.Place;
                        }

                        students.Add(student);
                        // Only newly created classes are returned, each once.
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
                { "NAME", "LastName" },
                { "VORNAME", "FirstName" },
                { "GEBOREN", "Birthday" },
                { "GESCHLECHT", "Gender" },
                { "GEB_ORT", "Birthplace" },
                { "STAAT", "Nationality" },
                { "KONFESSION", "Denomination" },
                { "STRASSE", "Street" },
                { "PLZ", "ZipCode" },
                { "ORT", "Place" },
                { "TELEFON", "Telephone" },
                { "EMPFEHLUNG", "Recommendation" }
            };

            var properties = typeof(Student).GetProperties();

            // Unmapped columns give null, as does a mapped name that no Student property has.
            if (!fieldNames.ContainsKey(studentFieldName))
                return null;

            return properties.FirstOrDefault(p => p.Name == fieldNames[studentFieldName]);
        }
    }
}
