/*
 * POCO view model that serves as the parameter dialog's content and exposes one parameter as
 * read-only; instances are made through ViewModelSource.
 */
using DevExpress.Data;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using DevExpress.DataAccess.Native.ParametersGrid;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    [POCOViewModel]
    public class PropertyGridViewModel {
        readonly IParameter parameter;

        public static PropertyGridViewModel Create(IParameter parameter) {
            return ViewModelSource.Create(() => new PropertyGridViewModel(parameter));
        }

        protected PropertyGridViewModel(IParameter parameter) {
            this.parameter = parameter;
        }

        /// <summary>
        /// There is no setter, so the dialog edits the members of this parameter object but cannot
        /// swap it for another.
        /// </summary>
        public IParameter Parameter {
            get { return parameter; }
        }
    }
}
