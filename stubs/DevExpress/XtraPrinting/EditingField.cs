// Stand-in for DevExpress.XtraPrinting (DevExpress.Printing.v18.2.Core): a field of a built document whose value the user can edit.
namespace DevExpress.XtraPrinting
{
    public class EditingField
    {
        public EditingField(string id, VisualBrick brick, object editValue)
        {
            ID = id;
            Brick = brick;
            EditValue = editValue;
        }

        public string ID { get; set; }

        public VisualBrick Brick { get; }

        public object EditValue { get; set; }
    }
}
