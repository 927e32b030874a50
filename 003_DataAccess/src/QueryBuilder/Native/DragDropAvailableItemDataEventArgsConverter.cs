/*
 * Turns a drag-and-drop event into the name of the item being dragged, for event-to-command
 * bindings.
 */
namespace DevExpress.Xpf.DataAccess.QueryBuilder.Native
{
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using DevExpress.DataAccess.Native.Sql.QueryBuilder;
    using DevExpress.Mvvm.UI;
    using DevExpress.Xpf.DataAccess.Native.Editors;

    public class DragDropAvailableItemDataEventArgsConverter : MarkupExtension, IEventArgsConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Expects DragEventArgs whose data holds a TableDataItem and returns the Name of its
        /// OriginalValue. Other argument types make the casts throw.
        /// </summary>
        object IEventArgsConverter.Convert(object sender, object args)
        {
            var adaptedArgs = (DragEventArgs)args;
            var tableItem = (TableDataItem)(adaptedArgs.Data.GetData(typeof(TableDataItem)));
            var availableItemData = tableItem.OriginalValue;
            return availableItemData.Name;
        }
    }
}
