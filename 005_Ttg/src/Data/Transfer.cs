/*
 * Shared base for transfers. It defines the result codes and holds the UI dispatcher used to drive
 * the main window's progress display from a worker thread. Its helpers match imported business
 * objects to stored ones, copy their persistent values, and parse or ask the user for a class
 * year. A static cache of the class years the user entered is shared by all instances and cleared
 * by each Start call, so each class name is asked for at most once per transfer unless the user
 * cancels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Dialogs.ViewModels;
using Jalbebex.Ttg.Dialogs.Views;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Data
{
    public abstract class Transfer
    {
        protected const string MyComputer = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";

        /// <summary>
        /// Return codes: Success is zero and every failure kind is negative.
        /// </summary>
        public const int Success = 0;
        public const int Abort = -1;
        public const int Failure = -2;
        public const int ForcedAbort = -3;

        /// <summary>
        /// Maps a class name to the year the user entered. Only accepted answers are stored.
        /// </summary>
        private static readonly Dictionary<string, int> ClassYearRequests;

        static Transfer()
        {
            ClassYearRequests = new Dictionary<string, int>();

            // dBASE-Dateien der Schulverwaltungen sind in Codepage 858 geschrieben.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Captures the main window's dispatcher, so instances can only be created once
        /// MainWindow.Instance is set.
        /// </summary>
        protected Transfer()
        {
            Dispatcher = MainWindow.Instance.Dispatcher;
        }

        protected Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Overrides call this first. It resets the class-year cache so answers from an earlier
        /// transfer are not reused.
        /// </summary>
        public virtual int Start(out TransferResult transferResult)
        {
            ClassYearRequests.Clear();
            transferResult = null;

            return Success;
        }

        /// <summary>
        /// Matches by Equals in a nested loop and maps each transfer object to its database
        /// counterpart. Each database object is paired with the first equal transfer object. If
        /// that one is already mapped, later equal transfer objects are not tried and the first
        /// database match is kept. Transfer objects with no equal stored object are absent, so the
        /// result has at most as many entries as transferBusinessObjects.
        /// </summary>
        protected static Dictionary<T, T> GetExistingBusinessObjects<T>(IEnumerable<T> databaseBusinessObjects, IList<T> transferBusinessObjects)
            where T : BusinessObject
        {
            var existingBusinessObjects = new Dictionary<T, T>();

            foreach (T databaseBusinessObject in databaseBusinessObjects)
            {
                foreach (T transferBusinessObject in transferBusinessObjects)
                {
                    if (databaseBusinessObject.Equals(transferBusinessObject))
                    {
                        if (existingBusinessObjects.ContainsKey(transferBusinessObject))
                        {
                            break;
                        }

                        existingBusinessObjects.Add(transferBusinessObject, databaseBusinessObject);
                        break;
                    }
                }
            }

            return existingBusinessObjects;
        }

        /// <summary>
        /// Reads the properties of the source's runtime type and copies only those marked
        /// Persistent and not marked as a primary or foreign key. Null source values are skipped,
        /// so the target keeps its current value there. The target must be of a type that declares
        /// each copied property.
        /// </summary>
        protected static void CopyPersistentProperties(BusinessObject source, BusinessObject target)
        {
            Release.Validate<ArgumentNullException>(source != null);
            Release.Validate<ArgumentNullException>(target != null);

            foreach (PropertyInfo propertyInfo in source.GetType().GetProperties()) 
            {
                if (propertyInfo.GetCustomAttributes(typeof(PersistentAttribute), true).FirstOrDefault() != null)
                {
                    object primaryKeyAttribute = propertyInfo.GetCustomAttributes(typeof(PrimaryKeyAttribute), true).FirstOrDefault();
                    object foreignKeyAttribute = propertyInfo.GetCustomAttributes(typeof(ForeignKeyAttribute), true).FirstOrDefault();

                    if (primaryKeyAttribute == null && foreignKeyAttribute == null)
                    {
                        object value = propertyInfo.GetValue(source);

                        if (value != null)
                        {
                            propertyInfo.SetValue(target, value);
                        }
                    }
                }
            }
        }

        protected static bool TryGetClassYear(string className, out int classYear)
        {
            classYear = 0;

            if (string.IsNullOrWhiteSpace(className))
            {
                return false;
            }

            // Collects the leading digits only: "10a" gives 10, while "a10" gives none and returns
            // false.
            string firstDigits = className.TakeWhile(Char.IsDigit).Aggregate(string.Empty, (current, c) => current + c);

            if (firstDigits != string.Empty)
            {
                // A digit run too long for int makes int.Parse throw OverflowException.
                classYear = int.Parse(firstDigits);

                // Outside 0 to 13 the method returns false but leaves the parsed number in
                // classYear. For example, "14b" yields 14 and false.
                return classYear >= 0 && classYear <= 13;
            }

            return false;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Threading.ManualResetEvent.#ctor(System.Boolean)")]
        protected static int RequestClassYear(string className, out bool canceled)
        {
            if (ClassYearRequests.ContainsKey(className))
            {
                canceled = false;

                return ClassYearRequests[className];
            }

            var childWindowWaitHandle = new ManualResetEvent(false);

            int classYear = 0;
            bool cancel = false;

            MainWindow.Instance.Dispatcher.Invoke(() => {
                                                            // The progress display is ended for the dialog and
                                                            // restarted at 0 with its current title in the
                                                            // callback.
                                                            MainWindow.EndProgress();
                                                            
                                                            var viewModel = new RequestClassYearViewModel(className);
                                                            var view = new RequestClassYearView();
                                                            var childWindow = new ChildWindow(viewModel, view, Strings.Ok, Strings.Cancel, result => {
                                                                                                                                                                MainWindow.BeginProgress(MainWindow.GetProgressTitle(), 0);
                                                                                                                                                                if (result == true)
                                                                                                                                                                {
                                                                                                                                                                    Release.Require(viewModel.ClassYear != null);
                                                                                                                                                                    classYear = viewModel.ClassYear.Value;

                                                                                                                                                                    // Guards against a second add for the same name,
                                                                                                                                                                    // which would make Dictionary.Add throw.
                                                                                                                                                                    if (!ClassYearRequests.ContainsKey(className))
                                                                                                                                                                    {
                                                                                                                                                                        ClassYearRequests.Add(className, classYear);
                                                                                                                                                                    }
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    cancel = true;
                                                                                                                                                                }

                                                                                                                                                                childWindowWaitHandle.Set();
                                                                                                                                                            });
                                                            childWindow.ShowModal();
                                                        });
            
            // classYear and cancel are read only after the callback has set the handle.
            childWindowWaitHandle.WaitOne();
            canceled = cancel;

            return classYear;
        }

        /// <summary>
        /// Each progress setter rejects invalid input and then marshals the update synchronously to
        /// the UI thread through the dispatcher captured in the constructor.
        /// </summary>
        protected void SetProgressValue(int value)
        {
            Release.Validate<ArgumentOutOfRangeException>(value >= 0);
            Dispatcher.Invoke(() => MainWindow.SetProgressValue(value));
        }

        protected void SetProgressMaximum(int maxValue)
        {
            Release.Validate<ArgumentOutOfRangeException>(maxValue >= 0);
            Dispatcher.Invoke(() => MainWindow.SetProgressMaximum(maxValue));
        }

        protected void SetProgressTitle(string title)
        {
            Release.Validate<ArgumentNullException>(title != null);
            Dispatcher.Invoke(() => MainWindow.SetProgressTitle(title));
        }
    }
}
