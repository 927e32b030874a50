/*
 * Moves students' rating values between their Current field and per-year, per-term history slots,
 * adjusts archived classes, and shows the promotion dialog. Each batch routine opens one provider
 * connection, saves every changed record, and closes the connection in a finally block.
 * ShowDialogAsync saves and closes the active workspace, then shows the modal dialog. Its close
 * callback deletes classes without students and reloads the workspace.
 */
using System;
using System.Linq;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Text.Resources;
using Jalbebex.Ttg.ViewModels;
using Jalbebex.Ttg.Views;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Bietet eine Reihe von Methoden und Eigenschaften für den Datenzugriff im Zusammenhang mit der Versetzung.</summary>
  public static partial class Promotion
  {
    /// <summary>Überträgt die aktuellen Notenspiegeleinträge in die Historie.</summary>
    /// <param name="singleStudent">Der Schüler, von dessen Noten nur eine Kopie erstellt wird.</param>
    /// <param name="showProgressBar">Gibt an, ob ein Fortschrittsdialog angezeigt wird.</param>
    public static void CopyToHistory(Student singleStudent = null, bool showProgressBar = true)
    {
      // A given student limits the run to that student; otherwise all students are copied to an
      // array, whose length sets the progress maximum.
      var students = singleStudent != null ? new[] { singleStudent } : Student.Repository.ToArray();

      // With showProgressBar false the dialog is null; using accepts null, and the progress step
      // below checks for it.
      using (var wait = showProgressBar ? new WaitDialog("Die Inhalte werden in die Historie geschrieben...", false) { MaxValue = students.Length } : null)
      {
        try
        {
          // The finally block closes this single batch connection even when a save throws.
          DataAccessManager.Provider.OpenConnection(true);
          foreach (var student in students)
          {
            // When the loaded Ratings count equals the subject count, the list is used as is;
            // otherwise the repository is queried. Example: 12 subjects with 11 loaded ratings
            // trigger the query.
            var ratings = student.Ratings.Count == Subject.Repository.Count ? student.Ratings : Rating.Repository.Where(r => r.Student == student);
            var currentYear = student.SchoolClass.GetClassYear();
            var currentTerm = student.SchoolClass.GetClassTerm();
            foreach (var rating in ratings)
            {
              // NOTE: Hack um das setzen von Current in der Historie auf Value zu forcieren.

              if (rating.HasCurrentValue)
              {
                // A current value is copied into the history slot of the class year and term.
                rating.SetValue(currentYear, currentTerm, rating.Current);
              }
              else
              {
                // Without one, the stored history value for that slot becomes Current instead.
                var value = rating.GetValue(currentYear, currentTerm);
                rating.Current = value;
              }

              rating.Save();
            }
            if (wait != null)
            {
              // One progress step per student, matching MaxValue.
              wait.Value++;
            }
          }
        }
        finally
        {
          DataAccessManager.Provider.CloseConnection();
        }
      }
    }

    /// <summary>
    /// Same steps as CopyToHistory, except the term is fixed at 1 rather than read from the class,
    /// and a setting is written afterwards.
    /// </summary>
    public static void EarlyYearCopyToHistory(Student singleStudent = null, bool showProgressBar = true)
    {
      var students = singleStudent != null ? new[] { singleStudent } : Student.Repository.ToArray();

      using (var wait = showProgressBar ? new WaitDialog("Die Inhalte werden in die Historie geschrieben...", false) { MaxValue = students.Length } : null)
      {
        try
        {
          DataAccessManager.Provider.OpenConnection(true);
          foreach (var student in students)
          {
            var ratings = student.Ratings.Count == Subject.Repository.Count ? student.Ratings : Rating.Repository.Where(r => r.Student == student);
            var currentYear = student.SchoolClass.GetClassYear();
            var currentTerm = 1;
            foreach (var rating in ratings)
            {
              // NOTE: Hack um das setzen von Current in der Historie auf Value zu forcieren.

              if (rating.HasCurrentValue)
              {
                rating.SetValue(currentYear, currentTerm, rating.Current);
              }
              else
              {
                var value = rating.GetValue(currentYear, currentTerm);
                rating.Current = value;
              }

              rating.Save();
            }

            if (wait != null)
            {
              wait.Value++;
            }
          }
        }
        finally
        {
          DataAccessManager.Provider.CloseConnection();
        }
      }

      // Reached only when the loop completed without throwing; it sets the same setting that
      // Fix4034Bug sets.
      Setting.Set("Is4034BugFixed", true);
    }

    /// <summary>Repariert den 4034_Bug, indem die Daten in der Historie einmalig so verschoben werden, wie es eigentlich sein sollte.</summary>
    public static void Fix4034Bug()
    {
      var students = Student.Repository.ToArray();
      try
      {
        DataAccessManager.Provider.OpenConnection(true);
        foreach (var student in students)
        {
          var ratings = student.Ratings.Count == Subject.Repository.Count ? student.Ratings : Rating.Repository.Where(r => r.Student == student);
          var oldYear = student.SchoolClass.GetClassYear();
          var currentTerm = 1;
          foreach (var rating in ratings)
          {
            // The term-2 value of the class year is copied into term 1 of the same year.
            var historyValue = rating.GetValue(oldYear, 2);
            rating.SetValue(oldYear, currentTerm, historyValue);
            // Current is filled from history only when empty; an existing value is kept.
            if (!rating.HasCurrentValue)
            {
              rating.Current = historyValue;
            }

            rating.Save();
          }
        }
      }
      finally
      {
        DataAccessManager.Provider.CloseConnection();
      }

      Setting.Set("Is4034BugFixed", true);
    }

    /// <summary>Repariert den 4037_Bug, indem bei archivierten Klassen ein ungerader LastPromotion-Wert um eins verringert wird.</summary>
    public static void Fix4037Bug()
    {
      var schoolClasses = SchoolClass.Repository.ToArray();
      try
      {
        DataAccessManager.Provider.OpenConnection(true);
        foreach (var schoolClass in schoolClasses)
        {
          // A null LastPromotion counts as 0, which is even, so it is skipped. Example: an
          // archived class with 7 becomes 6; a class with 8, or any class that is not archived,
          // stays as it is.
          if (schoolClass.IsArchived && schoolClass.LastPromotion.GetValueOrDefault() % 2 != 0)
          {
            schoolClass.LastPromotion--;
            schoolClass.Save();
          }
        }
      }
      finally
      {
        DataAccessManager.Provider.CloseConnection();
      }

      Setting.Set("Is4037BugFixed", true);
    }

    /// <summary>Zeigt den Dialog der Versetzung asynchron an.</summary>
    /// <param name="isManuallyCalled">Gibt an, ob der Dialog manuell aufgerufen wurde.</param>
    /// <param name="dialogClosed">Wird aufgerufen, wenn der Dialog geschlossen wird.</param>
    public static async void ShowDialogAsync(bool isManuallyCalled = true, Action<bool?> dialogClosed = null)
    {
      var mainWindowViewModel = (MainWindowViewModel)MainWindow.Instance.DataContext;
      var workspaceViewModel = mainWindowViewModel.ActiveWorkspaceViewModel;
      IPersistent persistent = null;
      IAsyncPersistent asyncPersistent = null;
      // The active workspace is saved through whichever interfaces it implements, synchronous
      // first, and then closed; the callback reloads it through the same references.
      if (workspaceViewModel != null)
      {
        persistent = workspaceViewModel as IPersistent;
        if (persistent != null)
        {
          persistent.Save();
        }
        asyncPersistent = workspaceViewModel as IAsyncPersistent;
        if (asyncPersistent != null)
        {
          await asyncPersistent.SaveAsync();
        }
        workspaceViewModel.Close();
      }

      var viewModel = new PromotionViewModel();
      var promotionView = new PromotionView();
      var callback = new Action<bool?>(
        async result =>
        {
          // With source classes still listed, the user is warned; any answer but Positive reopens
          // the dialog with the same arguments and returns, so dialogClosed goes to the new dialog
          // and is not called yet.
          if (viewModel.SourceSchoolClasses.Any())
          {
            var dialog = Dialog.ShowProtection("Ohne Versetzung mit dem Programm weiterarbeiten", "Wenn Sie mit dem Programm weiterarbeiten und Änderungen vornehmen, ohne zuvor alle Klassen versetzt zu haben, zerstören Sie sich Ihre Historie!", "Trotzdem weiterarbeiten", "Zurück zur Versetzung");
            if (dialog != DialogResult.Positive)
            {
              ShowDialogAsync(isManuallyCalled, dialogClosed);
              return;
            }
          }

          // Classes with no students are deleted; ToList fixes the set before the first Delete
          // changes the repository.
          foreach (var schoolClass in SchoolClass.Repository.Where(schoolClass => Student.Repository.All(s => s.SchoolClass != schoolClass)).ToList())
          {
            schoolClass.Delete();
          }

          if (dialogClosed != null)
          {
            dialogClosed(result);
          }

          // Cached views are dropped before the closed workspace is loaded again and shown.
          mainWindowViewModel.RemoveViewsFromCache();
          if (workspaceViewModel != null)
          {
            if (persistent != null)
            {
              persistent.Load();
            }
            if (asyncPersistent != null)
            {
              await asyncPersistent.LoadAsync();
            }
            await mainWindowViewModel.ShowWorkspaceAsync(workspaceViewModel);
          }
        });

      var childWindow = new ChildWindow(viewModel, promotionView, Strings.Close, null, callback);
      childWindow.ShowModal();
    }
  }
}
