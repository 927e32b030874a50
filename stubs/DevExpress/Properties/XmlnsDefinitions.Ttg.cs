// Stand-in for the XAML namespace mappings of the DevExpress WPF libraries that the program's views use.
using System.Windows.Markup;

