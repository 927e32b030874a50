/*
 * Provides an editable combo box whose entries come from a named custom list and whose last item
 * is a bordered button that opens a modal editor for that list. Initialization loads the entries
 * through a CustomListViewModel, appends the button row, and styles item containers so only that
 * row loses its padding. Selecting the button row is undone in the selection handler, and closing
 * the editor reloads the entries while keeping the button row last. ListName must be set before
 * initialization, because loading reads it then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Engine.UI.ViewModels;
using Jalbebex.Ttg.Engine.UI.Views;

namespace Jalbebex.Ttg.Engine.Controls
{
    public sealed class CustomListComboBox : ComboBox
    {
        #region Properties

        #region DependencyProperty

        #region ListName

        /// <summary>
        /// Name handed to CustomListViewModel; it is read once in OnInitialized and again each time
        /// the editor opens.
        /// </summary>
        public string ListName
        {
            get => (string) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Registered under the name "ListName", which is the name XAML and bindings use; the field
        /// name differs.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("ListName", typeof(string), typeof(CustomListComboBox));

        #endregion

        #region OpenEditorCommand

        /// <summary>
        /// Created lazily and cached, so the button built in OnInitialized and any outside binding
        /// share one RelayCommand, whose Text also supplies the button caption.
        /// </summary>
        public ICommand OpenEditorCommand => openEditorCommand ?? (openEditorCommand = new RelayCommand(OpenEditor, null, "Liste bearbeiten"));

        /// <summary>
        /// Always the last entry of Items; OnSelectionChanged finds it by reference and OpenEditor
        /// by position.
        /// </summary>
        private Border border;
        private ICommand openEditorCommand;

        #endregion

        #endregion

        #endregion

        #region Overrides of FrameworkElement

        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
        {
            base.OnTemplateChanged(oldTemplate, newTemplate);
            // Reapplied after every template change so the displayed content stays centered
            // whatever template is set.
            HorizontalContentAlignment = HorizontalAlignment.Center;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            IsEditable = true;
            // With text search off, typing into the editable box does not move the selection to a
            // matching entry.
            IsTextSearchEnabled = false;
            border = new Border
                     {
                         BorderThickness = new Thickness(0, 1, 0, 0),
                         BorderBrush = Brushes.Black,
                         Background = Brushes.LightGray
                     };
            var button = new Button
                         {
                             Command = OpenEditorCommand,
                             Height = 24,
                             Content = ((RelayCommand)OpenEditorCommand).Text,
                             Margin = new Thickness(8),
                             FontWeight = FontWeights.Normal
                         };
            var itemContainerStyle = new Style(typeof(ComboBoxItem));
            itemContainerStyle.Setters.Add(new Setter(PaddingProperty, new Thickness(2)));
            // Matches a container whose own Content is the border, so the button row gets zero
            // padding while list entries keep the padding of 2 set above.
            var borderTrigger = new DataTrigger
                                {
                                    Value = border,
                                    Binding = new Binding
                                              {
                                                  Path = new PropertyPath("Content"),
                                                  RelativeSource = RelativeSource.Self
                                              }
                                };
            var borderPaddingSetter = new Setter
                                      {
                                          Property = PaddingProperty,
                                          Value = new Thickness(0)
                                      };
            borderTrigger.Setters.Add(borderPaddingSetter);
            itemContainerStyle.Triggers.Add(borderTrigger);
            ItemContainerStyle = itemContainerStyle;
            // Entries are copied into Items rather than bound, so the list changes only when the
            // editor closes.
            var viewModel = new CustomListViewModel(ListName);
            foreach(var entry in viewModel.Entries)
            {
                Items.Add(entry);
            }
            var binding = new Binding
                          {
                              Path = new PropertyPath("ActualWidth"),
                              Mode = BindingMode.OneWay,
                              Source = this
                          };
            // Tracking the combo box's ActualWidth lets the button row resize with the control.
            border.SetBinding(WidthProperty, binding);
            border.Child = button;
            // Added after all entries; OpenEditor depends on this last position when it rebuilds
            // the list.
            Items.Add(border);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // The button row must never stay selected: the previous item, or null when nothing was
            // selected, is restored and the base call is skipped so no SelectionChanged is raised
            // for the border. Restoring causes a second selection change that takes the normal
            // path.
            if(e.AddedItems.Contains(border))
            {
                SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                e.Handled = true;
                return;
            }
            base.OnSelectionChanged(e);
        }

        #endregion

        #region Methods

        private void OpenEditor(object parameter)
        {
            var viewModel = new CustomListViewModel(ListName);
            var view = new CustomListView();
            // Runs on close whatever the result: it keeps the last item (the border), clears
            // Items, refills them from the same view model the editor worked on, and appends the
            // border again.
            Action<bool?> closeAction = result =>
                                        {
                                            var addItem = Items[Items.Count - 1];
                                            Items.Clear();
                                            foreach(var entry in viewModel.Entries)
                                            {
                                                Items.Add(entry);
                                            }
                                            Items.Add(addItem);
                                        };
            var window = new ChildWindow(viewModel, view, "Schließen", null, closeAction);
            window.ShowModal();
        }

        #endregion
    }
}
