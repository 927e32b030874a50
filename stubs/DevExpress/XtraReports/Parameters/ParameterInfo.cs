// Stand-in for DevExpress.XtraReports.Parameters (DevExpress.XtraReports.v18.2): a parameter and the editor that asks for it.
using System.Windows.Forms;

namespace DevExpress.XtraReports.Parameters
{
    public class ParameterInfo
    {
        public ParameterInfo(Parameter parameter)
        {
            Parameter = parameter;
        }

        public Parameter Parameter { get; }

        public Control Editor { get; set; }
    }
}
