// Stand-in for DevExpress.XtraEditors.Repository (DevExpress.XtraEditors.v18.2): the settings of a number editor.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemSpinEdit
    {
        private readonly NumericUpDown editor;

        public RepositoryItemSpinEdit(NumericUpDown editor)
        {
            this.editor = editor;
        }

        public bool IsFloatValue
        {
            get { return editor.DecimalPlaces > 0; }
            // Setting true fixes two decimal places, which DevExpress does not do.
            set { editor.DecimalPlaces = value ? 2 : 0; }
        }
    }
}
