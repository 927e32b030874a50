/*
 * Picks a WPF data template for a grid column by looking up the resource key Type +
 * "ColumnTemplate", e.g. SettingsType.Grade gives "GradeColumnTemplate".
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Jalbebex.Ttg.Framework
{
    public class ColumnTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            TableWorkspaceColumn column = (TableWorkspaceColumn) item;

            return (System.Windows.DataTemplate)((Control)container).FindResource(column.Type + "ColumnTemplate");
        }
    }
}
