// Stand-in for DevExpress.XtraReports.Parameters (DevExpress.XtraReports.v18.2): the parameters asked for before a preview.
using System;

namespace DevExpress.XtraReports.Parameters
{
    public class ParametersRequestEventArgs : EventArgs
    {
        public ParametersRequestEventArgs(ParameterInfo[] parametersInformation)
        {
            ParametersInformation = parametersInformation;
        }

        public ParameterInfo[] ParametersInformation { get; }
    }
}
