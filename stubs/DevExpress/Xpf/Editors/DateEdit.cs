// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): a date editor; its date is the edit value.
using System;

namespace DevExpress.Xpf.Editors
{
    public class DateEdit : PopupBaseEdit
    {
        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }
    }
}
