using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// Drives an import from another data source: backup, loading, the choice dialog and saving.
    /// Subclasses supply initialization, loading and the layout import.
    /// </summary>
    public abstract class InternalTransfer : Transfer
    {
        /// <summary>
        /// Returns Success, Failure or Abort. If either load step reports Abort, Abort wins over
        /// Failure.
        /// </summary>
        public override int Start(out TransferResult transferResult)
        {
            // transferResult keeps what base.Start assigned unless students are actually imported.
            base.Start(out transferResult);

            int result = Initialize();

            if (result != Success)
            {
                return result;
            }

            // Backup must be performed
            MainWindow.Instance.Dispatcher.Invoke(() => Backup.CreateEmergencyBackup(true));

            SetProgressTitle("Die Datenübernahme der Schüler wird vorbereitet...");

            IList<SchoolClass> loadSchoolClasses;
            IList<Student> loadStudents;

            // Text modules
            int textModulesResult;
            IList<TextModule> transferTextModules;

            int badStudentCount;

            // Both loads finish before anything is saved. An exception in either ends the transfer
            // with Failure and no data written.
            try
            {
                result = LoadStudents(out loadSchoolClasses, out loadStudents, out badStudentCount);

                int badTextModuleCount;
                textModulesResult = LoadTextModules(out transferTextModules, out badTextModuleCount);
            }
            catch (Exception ex)
            {
                Event.LogException(ex, true);
                return Failure;
            }

            if (result == Success && textModulesResult == Success)
            {
                try
                {
                    // One connection serves all selected imports. It is closed in finally, even
                    // after an exception.
                    DataAccessManager.Provider.OpenConnection(true);

                    int addedStudents, ignoredStudents;
                    var chooseImportDataViewModel = new ChooseImportDataViewModel(HasLayout);
                    var chooseImportDataView = new ChooseImportDataView();

                    Dialog.Show(chooseImportDataViewModel, chooseImportDataView, "Importieren");

                    if (chooseImportDataViewModel.IsStudentImportEnabled)
                    {
                        ImportStudents(loadSchoolClasses, loadStudents, out addedStudents, out ignoredStudents);
                        transferResult = new TransferResult(addedStudents, 0, ignoredStudents, badStudentCount);
                    }

                    if (chooseImportDataViewModel.IsTextModuleImportEnabled)
                    {
                        // The finally guarantees EndMultiUpdate runs even if saving a text module
                        // throws.
                        try
                        {
                            TextModule.BeginMultiUpdate();
                            ImportTextModules(transferTextModules);
                        }
                        finally
                        {
                            TextModule.EndMultiUpdate();
                        }
                    }

                    if (chooseImportDataViewModel.IsLayoutImportEnabled)
                    {
                        ImportLayout();
                    }
                }
                catch (Exception ex)
                {
                    Event.LogException(ex, true);
                    return Failure;
                }
                finally
                {
                    DataAccessManager.Provider.CloseConnection();
                }
            }
            else
            {
                if (result == Abort || textModulesResult == Abort)
                {
                    return Abort;
                }

                return Failure;
            }

            return Success;
        }

        protected abstract bool HasLayout { get; }

        protected abstract int Initialize();

        protected abstract int LoadStudents(out IList<SchoolClass> schoolClasses, out IList<Student> students, out int badStudentCount);

        protected abstract int LoadTextModules(out IList<TextModule> textModules, out int badTextModuleCount);

        protected abstract void ImportLayout();

        /// <summary>
        /// Students already in the repository are removed from the caller's list and counted as
        /// ignored. Classes are saved first, then students, then their ratings, so every reference
        /// exists before it is saved.
        /// </summary>
        private void ImportStudents(IList<SchoolClass> transferSchoolClasses, IList<Student> transferStudents, out int addedStudents, out int ignoredStudents)
        {
            Dictionary<Student, Student> existingStudents = GetExistingBusinessObjects(Student.Repository, transferStudents);
            int progress = 0;

            addedStudents = transferStudents.Count - existingStudents.Count;
            ignoredStudents = existingStudents.Count;

            // Assumes one rating per student and subject. Example: 2 classes, 10 new students and
            // 5 subjects give 2 + 10 + 10 × 5 = 62 steps.
            int maxProgressValue = transferSchoolClasses.Count + (transferStudents.Count - existingStudents.Count) + addedStudents * Subject.Repository.Count;

            foreach (KeyValuePair<Student, Student> pair in existingStudents)
            {
                Student loadedStudent = pair.Key;
                // Removes from the caller's list, so after this call the list holds only the new
                // students.
                transferStudents.RemoveReference(loadedStudent);
            }

            SetProgressTitle("Die Schülerdaten werden übernommen...");
            SetProgressMaximum(maxProgressValue);

            foreach (SchoolClass schoolClass in transferSchoolClasses)
            {
                schoolClass.Save();

                SetProgressValue(++progress);
            }

            foreach (Student student in transferStudents)
            {
                student.Save();

                SetProgressValue(++progress);
            }

            foreach (Student student in transferStudents)
            {
                foreach (Rating rating in student.Ratings)
                {
                    rating.Save();

                    SetProgressValue(++progress);
                }
            }
        }

        private void ImportTextModules(IList<TextModule> transferTextModules)
        {
            SetProgressTitle("Die Datenübernahme der Textbausteine wird vorbereitet...");
            // Zero maximum while existing modules are still being looked up.
            SetProgressMaximum(0);

            // Existing modules are dropped from the caller's list; only new ones are saved.
            IList<TextModule> existingTextModules = GetExistingBusinessObjects(TextModule.Repository, transferTextModules).Keys.ToList();

            foreach (TextModule textModule in existingTextModules)
            {
                transferTextModules.RemoveReference(textModule);
            }

            int progress = 0;
            int maxProgressValue = transferTextModules.Count;

            SetProgressTitle("Die Textbausteindaten werden übernommen...");
            SetProgressMaximum(maxProgressValue);

            foreach (TextModule transferTextModule in transferTextModules)
            {
                transferTextModule.Save();

                SetProgressValue(++progress);
            }
        }
    }
}
