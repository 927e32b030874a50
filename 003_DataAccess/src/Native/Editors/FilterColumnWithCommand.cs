/*
 * Bundles a filter column, the parameter it stands for and the command to run when it is picked
 * into one immutable item, so a single list entry carries both display data and its action.
 */
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.Xpf.Editors.Filtering;

namespace DevExpress.Xpf.DataAccess.Native.Editors
{
    public class FilterColumnWithCommand {
        readonly FilterColumn filterColumn;
        readonly ICommand parameterClickCommand;
        readonly IParameter parameter;
        public FilterColumn FilterColumn { get { return filterColumn; } }
        public ICommand FilterColumnCommand { get { return parameterClickCommand; } }
        public IParameter Parameter { get { return parameter; } }

        /// <summary>
        /// All three arguments are stored as given, with no null checks.
        /// </summary>
        public FilterColumnWithCommand(FilterColumn filterColumn, IParameter parameter, ICommand parameterClickCommand) {
            this.filterColumn = filterColumn;
            this.parameterClickCommand = parameterClickCommand;
            this.parameter = parameter;
        }
    }
}
