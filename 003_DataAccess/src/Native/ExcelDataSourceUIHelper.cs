/*
 * Refreshes an Excel data source's field schema by reading its file or stream behind a wait form.
 * UpdateSchema first checks that the source is ready. It then builds fill arguments, which an
 * optional customization service may adjust, and loads the schema through ExcelSchemaLoaderAsync.
 * Finally it replaces the stored schema with the result and tells the user through the message box
 * service, if one was given.
 */
using System;
using System.Threading;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Excel;
using DevExpress.DataAccess.Native.Excel;
using DevExpress.DataAccess.UI.Localization;
using DevExpress.DataAccess.Wizard.Native;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.DataAccess.Native {
    public static class ExcelDataSourceUIHelper {
        /// <summary>
        /// Convenience overload with no-op wait form and exception handlers. It passes null for the
        /// message box service, so its Do calls show nothing.
        /// </summary>
        public static void UpdateSchema(this ExcelDataSource dataSouce) {
            UpdateSchema(dataSouce, new DevExpress.DataAccess.Native.EmptyWaitFormActivator(), new DevExpress.DataAccess.Native.EmptyExceptionHandler(), null);
        }
        public static void UpdateSchema(this ExcelDataSource dataSource, IWaitFormActivator waitFormActivator, IExceptionHandler exceptionHandler, IMessageBoxService messageBoxService)
        {
            DevExpress.Utils.Guard.ArgumentNotNull(dataSource, "dataSource");
            // Precedence groups this as (no file name and no stream) or missing SourceOptions.
            // Either case is reported as not ready, and nothing is loaded.
            if(string.IsNullOrEmpty(dataSource.FileName) && dataSource.Stream == null || dataSource.SourceOptions == null) {
                messageBoxService.Do(x => x.ShowMessage(DataAccessUILocalizer.GetString(DataAccessUIStringId.UpdateSchemaDataSourceIsNotReady),
                    DataAccessUILocalizer.GetString(DataAccessUIStringId.UpdateDBSchemaCaption),
                    MessageButton.OK,
                    MessageIcon.Warning));
                return;
            }

            ExcelSchemaProvider excelSchemaProvider = new ExcelSchemaProvider();
            // The schema is read from these arguments rather than from the data source, so any
            // customization applied below takes effect.
            var beforeFillEventArgs = BeforeFillEventArgsHelper.CreateBeforeFillArgs(dataSource);
            // The service is looked up on the component. When it is absent, the arguments are used
            // as built.
            IExcelOptionsCustomizationService excelOptionsCustomizationService = (IExcelOptionsCustomizationService)((DataComponentBase)dataSource).GetService(typeof(IExcelOptionsCustomizationService));
            if(excelOptionsCustomizationService != null)
                excelOptionsCustomizationService.Customize(beforeFillEventArgs);
            // The lambda captures the fill arguments and receives its cancellation token from the
            // loader.
            Func<CancellationToken, FieldInfo[]> getExcelSchema = (token) => excelSchemaProvider.GetSchema(
                beforeFillEventArgs.FileName, beforeFillEventArgs.Stream, beforeFillEventArgs.DocumentFormat, beforeFillEventArgs.SourceOptions, token);
            FieldInfo[] excelResult = ExcelSchemaLoaderAsync.GetSchema(getExcelSchema, waitFormActivator, exceptionHandler);
            // A null result leaves the existing schema untouched and shows no completion message.
            if(excelResult == null)
                return;
            // Clearing and then adding replaces the schema as a whole rather than merging fields
            // into it.
            dataSource.Schema.Clear();
            dataSource.Schema.AddRange(excelResult);
            messageBoxService.Do(x => x.ShowMessage(DataAccessUILocalizer.GetString(DataAccessUIStringId.UpdateSchemaComplete),
                DataAccessUILocalizer.GetString(DataAccessUIStringId.UpdateSchemaCaption),
                MessageButton.OK,
                MessageIcon.Information));
        }
    }
}
