/*
 * Imports students from an in-memory DataTable whose columns are tied to Student properties
 * through a ColumnMapping. The constructor stores the table and mapping, Initialize has nothing to
 * prepare, and LoadStudents walks every row: it resolves the row's class, builds a Student from
 * the mapped columns, and either keeps it or counts it as bad. SourceColumns and TargetColumns are
 * parallel lists. A target column's Name addresses a DataTable column, and the source column at
 * the same index supplies the name matched against a Student property's AliasAttribute.
 * LoadStudents returns -1 with emptied lists when a class-year request is cancelled, and 0
 * otherwise.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.Data.Transfers;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;

#endregion

namespace Jalbebex.Ttg.Data.Transfers
{
    public sealed class DynamicTransfer : ForeignTransfer
    {
        #region Constructors

        /// <summary>
        /// Both arguments are validated before being kept, so the methods below use the fields
        /// without further null checks.
        /// </summary>
        public DynamicTransfer(DataTable table, ColumnMapping columnMapping)
        {
            Release.Validate<ArgumentNullException>(table != null, null);
            Release.Validate<ArgumentNullException>(columnMapping != null, null);

            this.table = table;
            this.columnMapping = columnMapping;
        }

        #endregion

        /// <summary>
        /// The table arrives through the constructor, so there is no setup to do, and 0 lets
        /// loading proceed.
        /// </summary>
        protected override int Initialize()
        {
            return 0;
        }

        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            foreach (DataRow row in table.Rows)
            {
                // Takes the index of the source column named Klasse and reads the target column at
                // that same index, so the mapping must contain such a source column; First throws
                // otherwise. Example: if Klasse is the third source column, the third target
                // column names the DataTable column holding the class.
                var classNameColumnIndex = columnMapping.SourceColumns.IndexOf(columnMapping.SourceColumns.First(c => c.Name == "Klasse"));
                var classNameColumn = columnMapping.TargetColumns[classNameColumnIndex];
                object value = row[classNameColumn.Name];
                // A null, DBNull or non-string cell falls back to the table's name as the class
                // name.
                var className = value as string ?? table.TableName;
                int classYear;

                // When the year cannot be derived from the class name, RequestClassYear supplies
                // it; a cancellation there aborts the whole import.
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

                // Checks existing classes first, then the ones created earlier in this run, so
                // rows of the same class and year share one SchoolClass.
                SchoolClass schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear) ??
                                          schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);

                if (schoolClass == null)
                {
                    schoolClass = SchoolClass.CreateNew(true);
                    schoolClass.ClassName = className;
                    schoolClass.ClassYear = classYear;
                }

                Student student = Student.CreateNew(schoolClass, true);

                foreach (Column targetColumn in columnMapping.TargetColumns)
                {
                    // Target columns without a name have no DataTable column to read and are
                    // skipped.
                    if (string.IsNullOrWhiteSpace(targetColumn.Name))
                        continue;

                    value = row[targetColumn.Name];

                    if (value == null || value == DBNull.Value)
                        continue;

                    // Every value is turned into a string so the parsing below works the same way
                    // for any column type.
                    value = value.ToString();

                    var property = GetStudentProperty(targetColumn);

                    // ClassName is skipped because the class was already assigned through
                    // schoolClass.
                    if (property != null && property.Name != "ClassName")
                    {
                        if (property.Name == "Gender")
                        {
                            var invalidGenderData = true;

                            // The comparisons ignore case. For example, "Männlich" becomes "m",
                            // "W" becomes "w", and any other text such as "x" falls through to the
                            // default "m".
                            if (string.Compare((string) value, "männlich", true) == 0 || string.Compare((string) value, "m", true) == 0)
                            {
                                value = "m";
                                invalidGenderData = false;
                            }

                            if (string.Compare((string) value, "weiblich", true) == 0 || string.Compare((string) value, "w", true) == 0)
                            {
                                value = "w";
                                invalidGenderData = false;
                            }

                            if (invalidGenderData)
                            {
                                value = "m";
                            }
                        }

                        if (property.Name == "Birthday")
                        {
                            DateTime birthday;

                            // An unparseable birthday is replaced with MyDateTime.Today rather
                            // than left unset.
                            if (!DateTime.TryParse((string) value, out birthday))
                            {
                                birthday = MyDateTime.Today;
                            }

                            value = birthday;
                        }

                        if (property.Name == "Absence" || property.Name == "AbsenceWithoutExcuse" || property.Name == "Delay")
                        {
                            decimal hours;

                            // Unparseable hour values become 0.
                            if (!decimal.TryParse((string) value, out hours))
                            {
                                hours = 0.0M;
                            }

                            value = hours;
                        }

                        // Properties not handled above receive the raw string.
                        property.SetValue(student, value, null);
                    }
                }

                // Only students without an error are kept; the rest only raise badStudentCount.
                if (string.IsNullOrEmpty(student.Error))
                {
                    student.CreateRatings(false);

                    // The student's last name is copied to both contacts, but the telephone number
                    // only to the primary contact.
                    if (!string.IsNullOrWhiteSpace(student.LastName))
                    {
                        student.PrimaryContactLastName = student.LastName;
                        student.SecondaryContactLastName = student.LastName;
                    }

                    if (!string.IsNullOrWhiteSpace(student.Telephone))
                    {
                        student.PrimaryContactTelephone = student.Telephone;
                    }

                    // Example: Street "Main St 1", ZipCode "12345" and Place "Springfield" give
                    // "Main St 1\r\n12345 Springfield". Without a zip code the result is "Main St
                    // 1\r\nSpringfield".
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
                    // Classes already in the repository are not returned, and a new class is added
                    // only once even though many rows share it.
                    if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                        schoolClasses.Add(schoolClass);
                }
                else
                {
                    badStudentCount++;
                }
            }

            return 0;
        }

        private PropertyInfo GetStudentProperty(Column targetColumn)
        {
            // Maps the target column back to its source column by index, then returns the first
            // Student property whose AliasAttribute text equals that source name, or null when
            // none matches.
            var index = columnMapping.TargetColumns.IndexOf(targetColumn);
            var sourceColumn = columnMapping.SourceColumns[index];

            foreach (var property in typeof(Student).GetProperties())
            {
                var attribute = (AliasAttribute)property.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault();

                if (attribute != null && attribute.Text == sourceColumn.Name)
                {
                    return property;
                }
            }

            return null;
        }

        private readonly DataTable table;
        private readonly ColumnMapping columnMapping;
    }
}
