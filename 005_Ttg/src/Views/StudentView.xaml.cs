/*
 * Code-behind for the student view: it focuses the last name box on load and connects the view to
 * its StudentViewModel whenever the data context is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Jalbebex.Ttg.ViewModels;

namespace Jalbebex.Ttg.Views {
    /// <summary>
    /// Interaktionslogik für StudentView.xaml
    /// </summary>
    public partial class StudentView : UserControl {

        public StudentView() {
            this.InitializeComponent();
            this.Loaded += (s, e) => {
                LastNameTextBox.Focus();
            };
            // Expects a StudentViewModel as data context; after this, Ctrl+N anywhere in the view
            // runs its create command.
            this.DataContextChanged += (s, a) => {
                StudentViewModel model = (StudentViewModel)this.DataContext;
                model.NewStudentCreated += this.OnNewStudentCreated;
                this.InputBindings.Add(new KeyBinding(model.CreateNewCommand, Key.N, ModifierKeys.Control));
            };
        }

        /// <summary>
        /// Returns the tab control to the common tab once the view model reports a new student.
        /// </summary>
        private void OnNewStudentCreated(object sender, EventArgs args) {
            MainTabControl.SelectedItem = CommonTabItem;
        }

    }

}
