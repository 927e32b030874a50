/*
 * Imports school classes and students from a MySQL database into the application's model.
 * Initialize queues a server-settings dialog on the Dispatcher and blocks the calling thread on a
 * ManualResetEvent until the dialog's callback runs, copying the five connection fields only when
 * the user confirms. LoadStudents formats those fields into the connection string, fills a
 * DataTable from a query text loaded through MainData, and maps each row onto a new Student by
 * matching column names to property names via reflection. Initialize must succeed before
 * LoadStudents, because the connection fields are assigned nowhere else.
 */
using MySql.Data.MySqlClient;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Jalbebex.Ttg.Data.Transfers
{
    /// <summary>
    /// Overrides Initialize and LoadStudents from ForeignTransfer; both return 0 on success,
    /// Initialize returns -1 on cancel and LoadStudents -2 on a database error.
    /// </summary>
    public class DanisTransfer : ForeignTransfer
    {
        /// <summary>
        /// The five connection fields stay null until the confirm branch of the Initialize callback
        /// assigns them.
        /// </summary>
        private string server;
        private string port;
        private string database;
        private string userName;
        private string password;

        /// <summary>
        /// The placeholders 0 to 4 are filled in order with server, port, database, user name and
        /// password by LoadStudents.
        /// </summary>
        public const string ConnectionString = "Server={0};Port={1};Database={2};Uid={3};Pwd={4};SslMode=Preferred;";

        /// <summary>
        /// The caller must be on a thread other than the Dispatcher's, otherwise the queued
        /// delegate could never run and WaitOne would never return.
        /// </summary>
        protected override int Initialize()
        {
            var dialogClosedEvent = new ManualResetEvent(false);
            // Stays -1 unless the user confirms, so closing the dialog with a false or null result
            // reports a cancel.
            var result = -1;

            Dispatcher.BeginInvoke(new Action(() =>
            {
                var viewModel = new DanisServerViewModel();
                var view = new DanisServerView();

                viewModel.Load();

                var progressTitle = MainWindow.GetProgressTitle();

                // Restarts the progress display under the title saved before the dialog opened,
                // then signals the waiting thread.
                Action<bool?> action = dialogResult =>
                {
                    MainWindow.BeginProgress(progressTitle, 0);

                    if (dialogResult ?? false)
                    {
                        server = viewModel.Server;
                        port = viewModel.Port;
                        database = viewModel.Database;
                        userName = viewModel.UserName;
                        password = viewModel.Password;

                        viewModel.Save();
                        result = 0;
                    }
                    // Set on both branches so the blocked caller wakes whether the dialog was
                    // confirmed or not.
                    dialogClosedEvent.Set();
                };

                var dialog = new ChildWindow(viewModel, view, "Übernahme starten", "Abbrechen", action);

                // Progress is stopped while the modal dialog is open and restarted by the
                // callback.
                MainWindow.EndProgress();

                dialog.ShowModal();
            }));

            // result is read only after the callback has set the event, so the value written on
            // the Dispatcher thread is final.
            dialogClosedEvent.WaitOne();

            return result;
        }

        protected override int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount)
        {
            schoolClasses = new List<SchoolClass>();
            students = new List<Student>();
            badStudentCount = 0;

            // The query is filled and the connection closed before any row is mapped, so the
            // connection is held only for the query.
            using (var dt = new DataTable())
            {
                using (var connection = new MySqlConnection(string.Format(ConnectionString, server, port, database, userName, password)))
                {
                    try
                    {
                        var query = MainData.LoadText(@"Queries\Danis.sql");

                        connection.Open();

                        using (var adapter = new MySqlDataAdapter(query, connection))
                        {
                            adapter.Fill(dt);
                        }
                    }
                    catch (MySqlException ex)
                    {
                        // Any MySqlException while opening or filling is logged and ends the load
                        // with -2 and empty output lists.
                        Event.LogException(ex, true);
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

                foreach (DataRow row in dt.Rows)
                {
                    // Rows lacking a class name or year are skipped without being counted in
                    // badStudentCount.
                    if ((row["ClassName"] != DBNull.Value) && (row["ClassYear"] != DBNull.Value))
                    {
                        #region Read school class

                        var className = (string)row["ClassName"];
                        // The unboxing cast needs the column to arrive as int; any other type
                        // throws here, outside every catch.
                        var classYear = (int)row["ClassYear"];

                        // Search created school class.
                        var schoolClass = SchoolClass.Repository.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear)
                            ?? schoolClasses.FirstOrDefault(c => c.ClassName == className && c.ClassYear == classYear);

                        // Found neither in the repository nor among classes from earlier rows, so
                        // a new class is created; it joins schoolClasses only once a valid student
                        // uses it, so if the first row for class "5a"/5 is invalid, the next row
                        // for it creates another instance.
                        if (schoolClass == null)
                        {
                            schoolClass = SchoolClass.CreateNew(true);

                            schoolClass.ClassName = className;
                            schoolClass.ClassYear = classYear;
                        }

                        #endregion Read school class

                        #region Read student

                        var student = Student.CreateNew(schoolClass, true);

                        // Every non-null column is offered to the student, including the parent
                        // columns, which change nothing unless a property of the same name exists.
                        foreach (DataColumn column in dt.Columns)
                        {
                            var value = row[column.ColumnName];

                            if (value != DBNull.Value)
                            {
                                var propertyInfo = GetStudentProperty(column.ColumnName);

                                if (propertyInfo != null)
                                {
                                    try
                                    {
                                        // A direct set throws ArgumentException on a type
                                        // mismatch; the retry converts to the property type,
                                        // unwrapping Nullable first, so a long 3 for an int?
                                        // property becomes int 3.
                                        propertyInfo.SetValue(student, value, null);
                                    }
                                    catch (ArgumentException)
                                    {
                                        try
                                        {
                                            Type convertTarget = propertyInfo.PropertyType;

                                            if (convertTarget.IsGenericType && (convertTarget.GetGenericTypeDefinition() == typeof(Nullable<>)))
                                                convertTarget = convertTarget.GetGenericArguments()[0];

                                            value = Convert.ChangeType(value, convertTarget);

                                            propertyInfo.SetValue(student, value, null);
                                        }
                                        catch (InvalidCastException)
                                        {
                                        }
                                    }
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(student.Error))
                        {
                            student.CreateRatings(false);

                            // Mother columns fill the primary contact and father columns the
                            // secondary one; the as-cast turns DBNull or non-string values into
                            // empty strings.
                            student.PrimaryContactTitle = "Frau";
                            student.PrimaryContactLastName = (row["LastNameMother"] as string) ?? string.Empty;
                            student.PrimaryContactFirstName = (row["FirstNameMother"] as string) ?? string.Empty;

                            student.SecondaryContactTitle = "Herr";
                            student.SecondaryContactLastName = (row["LastNameFather"] as string) ?? string.Empty;
                            student.SecondaryContactFirstName = (row["FirstNameFather"] as string) ?? string.Empty;

                            if (!string.IsNullOrWhiteSpace(student.Telephone))
                                student.PrimaryContactTelephone = student.Telephone;

                            // Joins street, zip and place: "Weg 2", "12345", "Ort" gives "Weg 2",
                            // newline, "12345 Ort"; street and place only give street, newline,
                            // place; place only gives "Ort".
                            student.PrimaryContactAddress = string.Empty;
                            if (!string.IsNullOrWhiteSpace(student.Street))
                                student.PrimaryContactAddress += student.Street;
                            if (!string.IsNullOrWhiteSpace(student.ZipCode))
                                student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.Street) ? string.Empty : System.Environment.NewLine) + student.ZipCode;
                            if (!string.IsNullOrWhiteSpace(student.Place))
                                student.PrimaryContactAddress += (string.IsNullOrWhiteSpace(student.ZipCode) ? (string.IsNullOrWhiteSpace(student.Street) ? string.Empty : System.Environment.NewLine) : " ") + student.Place;
                            
                            students.Add(student);

                            // Only classes created during this load are returned; repository
                            // classes reused by a row are not.
                            if (schoolClass.IsNew && !schoolClasses.Contains(schoolClass))
                                schoolClasses.Add(schoolClass);
                        }
                        else
                        {
                            badStudentCount++;
                        }

                        #endregion Read student
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the public Student property whose name matches the column exactly and
        /// case-sensitively, or null; the class columns are excluded because they are already
        /// applied through the school class.
        /// </summary>
        private static PropertyInfo GetStudentProperty(string studentFieldName)
        {
            if (studentFieldName == "ClassName" || studentFieldName == "ClassYear")
                return null;

            return typeof(Student).GetProperties().FirstOrDefault(p => p.Name == studentFieldName);
        }
    }
}
