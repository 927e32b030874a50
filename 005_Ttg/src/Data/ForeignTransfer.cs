/*
 * Base for student imports, where derived classes supply Initialize and LoadStudents and Start
 * runs the whole flow. After the base reset and initialization it forces an emergency backup,
 * loads students and lets the user pick students and choose whether existing ones are updated. It
 * then saves classes, new students with their ratings and updated students inside one open
 * database connection. The calling thread blocks on a wait handle while the dialog runs on the UI
 * dispatcher. The int result is one of the Transfer codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Jalbebex.Rescue;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Data
{
    public abstract class ForeignTransfer : Transfer
    {
        /// <summary>
        /// Set from the selection dialog before ImportStudents runs. It decides whether matched
        /// database students are overwritten or ignored.
        /// </summary>
        private bool allowUpdates;

        public override int Start(out TransferResult transferResult)
        {
            // Blocks until the internal task finishes and splits its tuple into the return code
            // and the transfer result.
            Tuple<int, TransferResult> result = StartInternalAsync().Result;
            transferResult = result.Item2;
            return result.Item1;
        }

        protected abstract int Initialize();

        protected abstract int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount);

        private async Task<Tuple<int, TransferResult>> StartInternalAsync()
        {
            TransferResult transferResult;
            // Clears the shared class-year cache and sets transferResult to null, so every early
            // return below reports null.
            base.Start(out transferResult);

            int result = Initialize();

            if (result != Success)
            {
                return new Tuple<int, TransferResult>(result, transferResult);
            }

            // Backup must be performed
            MainWindow.Instance.Dispatcher.Invoke(() => Backup.CreateEmergencyBackup(true));

            SetProgressTitle("Die Datenübernahme der Schüler wird vorbereitet...");

            IList<SchoolClass> loadSchoolClasses;
            IList<Student> loadStudents;
            int badStudentCount;

            // Exceptions from the derived loader are logged and turned into Failure. A non-Success
            // return code is passed through unchanged.
            try
            {
                result = LoadStudents(out loadSchoolClasses, out loadStudents, out badStudentCount);
            }
            catch (Exception ex)
            {
                Event.LogException(ex, true);
                return new Tuple<int, TransferResult>(Failure, transferResult);
            }

            if (result == Success)
            {
                MultiStudentSelectionViewModel multiStudentSelectionViewModel = null;
                bool? dialogResult = false;

                // The dialog runs on the UI thread. This thread waits on the handle until the
                // dialog callback restarts the progress display, stores the answer and signals.
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                MainWindow.Instance.Dispatcher.Invoke(() =>
                                                        {
                                                            MainWindow.EndProgress();
                                                            
                                                            var viewModel = new MultiStudentSelectionViewModel(loadStudents.ToArray());
                                                            var view = new MultiStudentSelectionView();
                                                            var childWindow = new ChildWindow(viewModel, view, "Übernehmen", "Nicht übernehmen", (r) =>
                                                                                                                                                                {
                                                                                                                                                                    MainWindow.BeginProgress(MainWindow.GetProgressTitle(), 0);
                                                                                                                                                                    dialogResult = r;
                                                                                                                                                                    waitHandle.Set();
                                                                                                                                                                });
                                                            childWindow.Show();
                                                            multiStudentSelectionViewModel = viewModel;
                                                        });

                waitHandle.WaitOne();
                waitHandle.Close();

                // A null or false dialog result means the user declined, and it is reported as
                // Abort.
                if (dialogResult != true)
                {
                    return new Tuple<int, TransferResult>(Abort, transferResult);
                }

                // The view model is read only after the wait, once the callback has run.
                allowUpdates = multiStudentSelectionViewModel.IsUpdateDataEnabled;
                Student[] selectedStudents = multiStudentSelectionViewModel.GetSelectedStudents();
                // Classes are rebuilt from the selected students only, each once and sorted, so
                // classes without a selected student are not saved.
                loadSchoolClasses = selectedStudents.Select(s => s.SchoolClass).Distinct().Sort().ToList();
                loadStudents = selectedStudents.ToList();

                try
                {
                    // The connection is opened before any save and closed in finally, whether the
                    // import succeeds or throws.
                    DataAccessManager.Provider.OpenConnection(true);

                    int addedStudents, updatedStudents, ignoredStudents;
                    ImportStudents(loadSchoolClasses, loadStudents, out addedStudents, out updatedStudents, out ignoredStudents);

                    // badStudentCount comes from LoadStudents and is reported alongside the import
                    // counts.
                    transferResult = new TransferResult(addedStudents, updatedStudents, ignoredStudents, badStudentCount);
                }
                catch (Exception ex)
                {
                    Event.LogException(ex, true);
                    return new Tuple<int, TransferResult>(Failure, transferResult);
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }
            else
            {
                return new Tuple<int, TransferResult>(result, transferResult);
            }

            return new Tuple<int, TransferResult>(Success, transferResult);
        }

        /// <summary>
        /// Splits the transfer students into new and already stored ones, sets the counts and sizes
        /// the progress bar. It then saves classes first, then new students each followed by their
        /// ratings, and last the updated database students.
        /// </summary>
        private void ImportStudents(IList<SchoolClass> transferSchoolClasses, IList<Student> transferStudents, out int addedStudents, out int updatedStudents, out int ignoredStudents)
        {
            Dictionary<Student, Student> existingStudents = GetExistingBusinessObjects(Student.Repository, transferStudents);
            int progress = 0;

            // Counts are fixed before any save. With allowUpdates, matched students count as
            // updated, otherwise as ignored.
            addedStudents = transferStudents.Count - existingStudents.Count;
            updatedStudents = allowUpdates ? existingStudents.Count : 0;
            ignoredStudents = allowUpdates ? 0 : existingStudents.Count;

            // The maximum budgets one step per class, one per new student and one per subject for
            // each new student, plus one per update. Example: 2 classes, 10 students of which 3
            // match, 5 subjects and updates on give 2 + 7 + 7 * 5 + 3 = 47.
            int maxProgressValue = transferSchoolClasses.Count + (transferStudents.Count - existingStudents.Count) + addedStudents * Subject.Repository.Count;

            List<Student> updateStudents = new List<Student>();

            if (allowUpdates)
            {
                maxProgressValue += existingStudents.Count;
            }

            foreach (KeyValuePair<Student, Student> pair in existingStudents)
            {
                Student transferStudent = pair.Key;

                if (allowUpdates)
                {
                    Student dbStudent = pair.Value;
                    // Copies persistent, non-key values onto the database object, so its keys are
                    // kept.
                    CopyPersistentProperties(transferStudent, dbStudent);
                    updateStudents.Add(dbStudent);
                }

                // RemoveReference is applied to each matched transfer student. The added count
                // above treats matched students as not new.
                transferStudents.RemoveReference(transferStudent);
            }

            SetProgressTitle("Die Schülerdaten werden übernommen...");
            SetProgressMaximum(maxProgressValue);

            foreach (SchoolClass schoolClass in transferSchoolClasses)
            {
                // Classes are saved before any student.
                schoolClass.Save();

                SetProgressValue(++progress);
            }

            foreach (Student student in transferStudents)
            {
                student.Save();

                SetProgressValue(++progress);

                foreach (Rating rating in student.Ratings)
                {
                    rating.Save();

                    SetProgressValue(++progress);
                }
            }

            foreach (Student student in updateStudents)
            {
                student.Save();

                SetProgressValue(++progress);
            }
        }
    }
}
