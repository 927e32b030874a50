/*
 * Code-behind for a DevExpress grid that lists every student and lets them be edited in place. The
 * constructor builds the grid columns in code and fills five suggestion lists from
 * Student.Repository. It then wires itself to the view model's events: Loading binds the grid to
 * viewModel.Students, Saving detaches it, BeforeSave commits the open cell editor, and the layout
 * requests restore or save the grid layout as XML. When the focused row changes, the suggestion
 * lists are refilled and a change of Tags is raised. Double-clicking a row outside its data cells
 * runs the view model's edit command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using DevExpress.Data;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using DevExpress.XtraGrid;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views
{
  public partial class AllStudentsView : INotifyPropertyChanged
  {
    #region Attributes and Sacheigenschaften

    /// <summary>
    /// These instances are created once and set as the Tag of the combo-box columns, so the columns
    /// keep referring to them while FillCollections refills them.
    /// </summary>
    readonly ObservableCollection<object> birthplaceCollection;
    readonly ObservableCollection<object> nationalityCollection;
    readonly ObservableCollection<object> denominationCollection;
    readonly ObservableCollection<object> zipCodeCollection;
    readonly ObservableCollection<object> placeCollection;

    ICommand openMailApplicationCommand;

    /// <summary>
    /// The command is created on first access and the same instance is returned afterwards.
    /// </summary>
    public ICommand OpenMailApplicationCommand => openMailApplicationCommand ?? (openMailApplicationCommand = new RelayCommand(OpenMailApplication));

    /// <summary>
    /// This is recomputed on every read as a new list: the tags of all subjects and all students,
    /// with duplicates removed and sorted. For example, subject tags {"b","a"} and student tags
    /// {"a","c"} give ["a","b","c"].
    /// </summary>
    public IList<string> Tags => Subject.Repository.SelectMany(s => s.GetAllTags()).Concat(Student.Repository.SelectMany(s => s.GetAllTags())).Distinct().OrderBy(t => t).ToList();

    #endregion

    #region Constructors

    public AllStudentsView()
    {
      // This must run first because InitializeColumns adds columns to AllStudentsGridControl. The
      // collections must also exist before InitializeColumns, which fills them and stores them as
      // column Tags.
      InitializeComponent();

      birthplaceCollection = new ObservableCollection<object>();
      nationalityCollection = new ObservableCollection<object>();
      denominationCollection = new ObservableCollection<object>();
      zipCodeCollection = new ObservableCollection<object>();
      placeCollection = new ObservableCollection<object>();

      InitializeColumns();

      DataContextChanged +=
        (sender, args) =>
          {
            // The cast requires the DataContext to be an AllStudentsViewModel.
            var viewModel = (AllStudentsViewModel) DataContext;
            
            // The active cell editor is closed before saving, so a value still being typed is
            // posted to the student first.
            viewModel.BeforeSave += (s, a) => { AllStudentsGridControl.View.CloseEditor(); };
            viewModel.Loading +=
              (s, a) =>
                {
                  // The grid is bound only when it has no source. After Saving has set ItemsSource
                  // to null, the next Loading binds it again.
                  if(AllStudentsGridControl.ItemsSource == null)
                    AllStudentsGridControl.ItemsSource = viewModel.Students;
                };
            viewModel.Saving += (s, a) => { AllStudentsGridControl.ItemsSource = null; };

            viewModel.RequestLoadLayout += (s, a) => {
              try
              {
                // A malformed layout file raises XmlException, which is logged instead of ending
                // the handler.
                AllStudentsGridControl.RestoreLayoutFromXml(a.LayoutPath);
              }
              catch(XmlException exception)
              {
                Ttg.Engine.Core.Event.LogException(exception, true);
              }
            };

            viewModel.RequestSaveLayout += (s, a) => {
              // First throws if there is no TagList column, but InitializeColumns always adds one.
              // Its filter and sort are removed so the saved layout carries neither.
              var tagColumn = AllStudentsGridControl.Columns.First(c => c.FieldName == "TagList");
              AllStudentsGridControl.ClearColumnFilter(tagColumn);
              tagColumn.SortOrder = ColumnSortOrder.None;
              AllStudentsGridControl.SaveLayoutToXml(a.LayoutPath);
            };
          };

      // The lists are refilled on every focus move, so a value entered in one row is offered in
      // the others.
      MainTableView.FocusedRowHandleChanged += (s, a) => FillCollections();

      AllStudentsGridControl.PreviewMouseUp +=
        (s, a) => {
          var grid = (GridControl) s;
          var hitInfo = ((TableView) grid.View).CalcHitInfo(a.OriginalSource as DependencyObject);
          // A click on the grid's empty area selects all rows.
          if(hitInfo.HitTest == TableViewHitTest.EmptyArea)
            grid.SelectAll();
        };
    }

    #endregion

    #region Methods

    protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
      var hitInfo = MainTableView.CalcHitInfo((DependencyObject) e.OriginalSource);
      // Double-clicks outside any row, or on a data cell, keep the default handling (for example
      // cell editing). Only a double-click elsewhere on a row opens the edit command.
      if(MainTableView.GetRowHandleByMouseEventArgs(e) == GridControl.InvalidRowHandle || hitInfo.InRowCell)
      {
        base.OnPreviewMouseDoubleClick(e);
        return;
      }

      e.Handled = true;
      ((ICommand)((dynamic)DataContext).EditCurrentStudentCommand)?.Execute(null);
    }

    void FillCollections()
    {
      // Each list gets the distinct values of one student property in sorted order, without the
      // empty string. For example, "Hamburg", "", "Bremen", "Hamburg" gives "Bremen", "Hamburg". A
      // null value forms its own group and is kept, because only "" is filtered out.
      birthplaceCollection.Fill(from d in Student.Repository.GroupBy(s => s.Birthplace).OrderBy(d => d.Key) where d.Key != string.Empty select d.Key);
      nationalityCollection.Fill(from d in Student.Repository.GroupBy(s => s.Nationality).OrderBy(d => d.Key) where d.Key != string.Empty select d.Key);
      denominationCollection.Fill(from d in Student.Repository.GroupBy(s => s.Denomination).OrderBy(d => d.Key) where d.Key != string.Empty select d.Key);
      zipCodeCollection.Fill(from d in Student.Repository.GroupBy(s => s.ZipCode).OrderBy(d => d.Key) where d.Key != string.Empty select d.Key);
      placeCollection.Fill(from d in Student.Repository.GroupBy(s => s.Place).OrderBy(d => d.Key) where d.Key != string.Empty select d.Key);
    }
    
    void InitializeColumns()
    {
      FillCollections();

      // Each column takes its style from the application resources. Combo-box styles get their
      // item list through Tag; Gender uses the fixed list "m", "w". RowHandle holds no student
      // data and is filled by AllStudentsGridControlCustomUnboundColumnData.
      var cols = new List<GridColumn>
      {
        new GridColumn{FieldName = "RowHandle", Style = (Style)Application.Current.Resources["RowHandleColumnStyle"] },
        new GridColumn {FieldName = "LastName", Header = Text.Resources.Strings.LastName, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "FirstName", Header = Text.Resources.Strings.FirstName, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "ProperName", Header = Text.Resources.Strings.ProperName, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "Gender", Header = Text.Resources.Strings.Gender, Style = (Style)Application.Current.Resources["GenderComboBoxColumnStyle"], Tag = new ObservableCollection<object>{"m", "w"}},
        new GridColumn {FieldName = "Birthday", Header = Text.Resources.Strings.Birthday, Style = (Style)Application.Current.Resources["DateTimeColumnStyle"]},
        new GridColumn {FieldName = "ClassName", Header = "Klasse", Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"]},
        new GridColumn {FieldName = "Birthplace", Header = Text.Resources.Strings.Birthplace, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"], Tag = birthplaceCollection},
        new GridColumn {FieldName = "Nationality", Header = Text.Resources.Strings.Nationality, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"], Tag = nationalityCollection},
        new GridColumn {FieldName = "Denomination", Header = Text.Resources.Strings.Denomination, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"], Tag = denominationCollection},
        new GridColumn {FieldName = "Street", Header = Text.Resources.Strings.Street, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "ZipCode", Header = Text.Resources.Strings.ZipCode, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"], Tag = zipCodeCollection},
        new GridColumn {FieldName = "Place", Header = Text.Resources.Strings.Place, Style = (Style)Application.Current.Resources["ComboBoxColumnStyle"], Tag= placeCollection},
        new GridColumn {FieldName = "Telephone", Header = Text.Resources.Strings.Telephone, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "Cell", Header = Text.Resources.Strings.Cell, Style = (Style)Application.Current.Resources["DefaultColumnStyle"]},
        new GridColumn {FieldName = "Email", Header = Text.Resources.Strings.Email, Style = (Style)Application.Current.Resources["EmailColumnStyle"]},
        new GridColumn {FieldName = "Note", Header = Text.Resources.Strings.Note, Style = (Style)Application.Current.Resources["TextBoxColumnStyle"]},
        new GridColumn {FieldName = "Age", Header = "Alter", SortMode = ColumnSortMode.Value, Style = (Style)Application.Current.Resources["ReadOnlyColumnStyle"]}
      };

      // The tag column's Tag is bound to this view's Tags, so raising PropertyChanged for Tags
      // makes the column read the list again.
      var tagsBinding = new Binding("Tags") { Source = this };
      var tagListColumn = new GridColumn
      {
        FieldName = "TagList", Binding = new Binding("TagList") {Mode = BindingMode.TwoWay}, Header = "Markierungen"
        , Style = (Style)Application.Current.Resources["TagsColumnStyle"]
      };
      tagListColumn.SetBinding(FrameworkContentElement.TagProperty, tagsBinding);
      cols.Add(tagListColumn);

      // The IntroductionYear column is added only when this school setting is on.
      if(Schools.IsPrimarySchoolLowerSaxony)
      {
        cols.Add(
          new GridColumn {FieldName = "IntroductionYear", Header = "Einschulung", SortMode = ColumnSortMode.Value, Style = (Style) Application.Current.Resources["DefaultColumnStyle"]});
      }

      foreach(var column in cols)
      {
        // Columns whose AllowResizing is explicitly False keep no Name. All others are named from
        // the field, for example "LastName" becomes "LastNameGridColumn".
        if(column.AllowResizing != DevExpress.Utils.DefaultBoolean.False)
        {
          column.Name = column.FieldName + "GridColumn";
        }

        AllStudentsGridControl.Columns.Add(column);
      }
    }

    void ListViewsButtonClick(object sender, RoutedEventArgs e)
    {
      ListViewsPopup.IsOpen = true;
    }

    void AvailableViewsListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ListViewsPopup.IsOpen = false;
    }

    void AllStudentsGridControlCustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
    {
      if(e.Column is null)
        return;

      if(e.Column.FieldName == "RowHandle" && e.IsGetData)
      {
        // The number shown is the row's handle for its list index plus one, so the handle 0 shows
        // "1".
        int index = AllStudentsGridControl.GetRowHandleByListIndex(e.ListSourceRowIndex);
        e.Value = (index + 1).ToString();
      }
    }

    void OpenMailApplication(object parameter)
    {
      // CurrentStudent and its Email must not be null here.
      var viewModel = (AllStudentsViewModel) DataContext;

      // An address without "@" is ignored silently.
      if(!viewModel.CurrentStudent.Email.Contains("@"))
        return;

      try
      {
        // UseShellExecute lets the shell open the mailto URI with the default mail program. If no
        // program handles it, Win32Exception is thrown and shown as an error dialog.
        Process.Start(new ProcessStartInfo("mailto:" + viewModel.CurrentStudent.Email) { UseShellExecute = true });
      }
      catch(Win32Exception ex)
      {
        Dialog.ShowError("Das Standard-E-Mail-Programm konnte nicht gestartet werden",
                         "Vergewissern Sie sich, dass auf dieserm Computer ein E-Mail-Programm installiert ist und dass dieses als Standardprogramm für E-Mails eingestellt ist.",
                         ex, true, false);
      }
    }

    void AllStudentsGridControl_OnLayoutUpgrade(object sender, LayoutUpgradeEventArgs e)
    {
      // An empty version or version "1" gets both steps, while "2" gets only the TagList step. The
      // lookups skip any column that isn't present, and BeginInit/EndInit batch the three index
      // changes.
      if(string.IsNullOrWhiteSpace(e.RestoredVersion) || e.RestoredVersion == "1")
      {
        AllStudentsGridControl.BeginInit();

        var col = AllStudentsGridControl.Columns.FirstOrDefault(c => c.FieldName == "IntroductionYear");
        if(col != null)
          col.VisibleIndex = 3;

        col = AllStudentsGridControl.Columns.FirstOrDefault(c => c.FieldName == "ClassName");
        if(col != null)
          col.VisibleIndex = 2;

        col = AllStudentsGridControl.Columns.FirstOrDefault(c => c.FieldName == "IsInclusion");
        if(col != null)
          col.VisibleIndex = 1;

        AllStudentsGridControl.EndInit();
      }

      if(string.IsNullOrWhiteSpace(e.RestoredVersion) || e.RestoredVersion == "2")
      {
        // The tag column is pinned to the left edge.
        var col = AllStudentsGridControl.Columns.FirstOrDefault(c => c.FieldName == "TagList");
        if(col != null)
          col.Fixed = FixedStyle.Left;
      }
    }
    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the caller's name when no argument is given. The only caller here
    /// passes the name explicitly.
    /// </summary>
    void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    void MainTableView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
      // Raising the change makes the tag column's binding recompute Tags, including tags just
      // edited in the row that was left.
      RaisePropertyChanged(nameof(Tags));
    }
  }
}
