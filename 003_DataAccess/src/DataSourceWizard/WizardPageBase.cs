/*
 * Declares the abstract page view-model base that adds a Description, and three XAML markup
 * extensions that build wizard settings objects. SqlWizardSettingsExtension and
 * EFWizardSettingsExtension each produce a new settings object from their own properties.
 * DataSourceWizardSettingsExtension wraps SQL and EF settings into one DataSourceWizardSettings,
 * the type read by the UI client's settings-based constructor.
 */
using System;
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.Native.Editors;
using DevExpress.Mvvm.POCO;
namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
    public abstract class WizardPageBase : ViewModelBase {
        /// <summary>
        /// Each page supplies its own header text; the wizard pages return either a localized
        /// string or a fixed one.
        /// </summary>
        public abstract string Description { get; }
    }   
    public class DataSourceWizardSettingsExtension : System.Windows.Markup.MarkupExtension {
        /// <summary>
        /// Starts with fresh default settings objects, so XAML that sets neither property still
        /// yields SQL and EF settings.
        /// </summary>
        public DataSourceWizardSettingsExtension() {
            this.SqlWizardSettings = new DevExpress.DataAccess.UI.Wizard.SqlWizardSettings();
            this.EFWizardSettings = new DevExpress.DataAccess.UI.Wizard.EFWizardSettings();
        }
        public DevExpress.DataAccess.UI.Wizard.SqlWizardSettings SqlWizardSettings { get; set; }
        public DevExpress.DataAccess.UI.Wizard.EFWizardSettings EFWizardSettings { get; set; }
        /// <summary>
        /// Each call builds a new DataSourceWizardSettings, but it shares the SqlWizardSettings and
        /// EFWizardSettings objects held by this extension. A SqlWizardSettings set to null is
        /// replaced by a new one with MultiQueryWizard on. A null EFWizardSettings passes through
        /// as null.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new DevExpress.DataAccess.UI.Wizard.DataSourceWizardSettings {
                SqlWizardSettings = this.SqlWizardSettings ?? new DevExpress.DataAccess.UI.Wizard.SqlWizardSettings { MultiQueryWizard = true },
                EFWizardSettings = this.EFWizardSettings
            };
        }
    }
    public class SqlWizardSettingsExtension : System.Windows.Markup.MarkupExtension {
        /// <summary>
        /// Sets each property to the value named by its DefaultValue attribute, where it has one;
        /// the three query-builder flags carry no such attribute.
        /// </summary>
        public SqlWizardSettingsExtension() {
            this.AvailableDataProviders = DevExpress.DataAccess.UI.Wizard.SqlDataProviders.All;
            this.DatabaseCredentialsSavingBehavior = (DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior)1;
            this.DisableNewConnections = false;
            this.EnableCustomSql = false;
            this.QueryBuilderDiagramView = true;
            this.LegacyMasterDetailEditor = false;
            this.QueryBuilderLight = false;
        }
        [System.ComponentModel.DefaultValue(DevExpress.DataAccess.UI.Wizard.SqlDataProviders.All)]
        public DevExpress.DataAccess.UI.Wizard.SqlDataProviders AvailableDataProviders { get; set; }
        [System.ComponentModel.DefaultValue((DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior)1)]
        public DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior DatabaseCredentialsSavingBehavior { get; set; }
        [System.ComponentModel.DefaultValue(false)]
        public bool DisableNewConnections { get; set; }
        [System.ComponentModel.DefaultValue(false)]
        public bool EnableCustomSql { get; set; }
        public bool QueryBuilderDiagramView { get; set; }
        public bool LegacyMasterDetailEditor { get; set; }
        public bool QueryBuilderLight { get; set; }
        /// <summary>
        /// Copies each enum and bool property into a new SqlWizardSettings on every call, so later
        /// changes to the extension do not alter settings already provided.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new DevExpress.DataAccess.UI.Wizard.SqlWizardSettings {
                AvailableDataProviders = this.AvailableDataProviders,
                DatabaseCredentialsSavingBehavior = this.DatabaseCredentialsSavingBehavior,
                DisableNewConnections = this.DisableNewConnections,
                EnableCustomSql = this.EnableCustomSql,
                LegacyMasterDetailEditor = this.LegacyMasterDetailEditor,
                QueryBuilderDiagramView = this.QueryBuilderDiagramView,
                QueryBuilderLight = this.QueryBuilderLight,
            };
        }
    }
    public class EFWizardSettingsExtension : System.Windows.Markup.MarkupExtension {
        public EFWizardSettingsExtension() {
            this.ShowBrowseButton = false;
        }
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowBrowseButton { get; set; }
        /// <summary>
        /// Returns a new EFWizardSettings on each call, carrying only ShowBrowseButton.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return new DevExpress.DataAccess.UI.Wizard.EFWizardSettings {
                ShowBrowseButton = this.ShowBrowseButton
            };
        }
    }
}
