// Stand-in for DevExpress.Xpf.Grid.ConditionalFormatting (DevExpress.Xpf.Grid.v18.2): a condition and the format it gives to matching cells.
namespace DevExpress.Xpf.Grid.ConditionalFormatting
{
    public class FormatCondition
    {
        public string FieldName { get; set; }

        public string Expression { get; set; }

        public Format Format { get; set; }
    }
}
