// Stand-in for DevExpress.Xpf.PivotGrid (DevExpress.Xpf.PivotGrid.v18.2): a pivot grid keeps its data source, selection and column sizes and saves its layout as plain XML; it computes no cells and draws nothing.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DevExpress.Xpf.Printing;

namespace DevExpress.Xpf.PivotGrid
{
    public class PivotGridControl : Control, IPrintableControl
    {
        private readonly PivotGridData data = new PivotGridData();

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(PivotGridControl));

        public event EventHandler<PivotCellValueEventArgs> CustomCellValue;

        public event EventHandler<PivotCellDisplayTextEventArgs> CustomCellDisplayText;

        public event EventHandler<PivotCustomChartDataSourceDataEventArgs> CustomChartDataSourceData;

        public event EventHandler<PivotFieldDisplayTextEventArgs> FieldValueDisplayText;

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public int RowCount
        {
            get { return 0; }
        }

        public int ColumnCount
        {
            get { return 0; }
        }

        public Rectangle Selection { get; set; }

        public static PivotGridData GetData(PivotGridControl control)
        {
            return control.data;
        }

        public object GetCellValue(int columnIndex, int rowIndex)
        {
            // This stub returns null for every cell, whereas DevExpress returns the value shown in
            // that cell.
            return null;
        }

        public void ReloadData()
        {
        }

        public void BestFit()
        {
        }

        public void SaveLayoutToXml(string path)
        {
            // Writes only an empty PivotGridLayout element, unlike DevExpress, which saves the
            // fields and their settings; RestoreLayoutFromXml only reads the file.
            new XElement("PivotGridLayout").Save(path);
        }

        public void RestoreLayoutFromXml(string path)
        {
            XElement.Load(path);
        }
    }
}
