/*
 * Supports editable report templates on top of DevExpress XtraReports. A template base class saves
 * its report layout either as XML or with the library's other layout format. It opens an end-user
 * designer as a modal dialog owned by the WPF main window, and turns the designer's Save command
 * into a memory stream that it passes to subscribers. When the designer loads, its name service is
 * swapped so that new controls get names built from their type plus a random hex suffix. Static
 * helpers read and set the Windows default printer and measure its unprintable margins. Other
 * helpers build preview documents from .repx files, copying a shipped template into a dynamic
 * folder on first use and watermarking the output when the registration flag is false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using DevExpress.XtraReports.Parameters;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Reporting
{
	/// <summary>
	/// Abstract template whose layout format is fixed at construction and whose designer saves go
	/// out through the DesignerRequestSave event rather than to a file.
	/// </summary>
	public abstract class PersistentTemplate : XpressTemplate
	{
		#region Fields

		/// <summary>
		/// Index for SetWindowLong that sets a window's owner, so the designer form stays in front
		/// of the WPF main window.
		/// </summary>
		const int GWL_HWNDPARENT = -8;

		/// <summary>
		/// Chooses between SaveLayoutToXml and SaveLayout in both SaveToStream and the designer's
		/// save handler, so the two paths always write the same format.
		/// </summary>
		readonly bool useXmlLayout;

		#endregion

		#region Constructors

		protected PersistentTemplate(Guid id, bool useXmlLayout) : base(id)
		{
			this.useXmlLayout = useXmlLayout;
			// The handler is static and is attached once per template, so every designer opened on
			// this report gets the unique-name service.
			UnderlyingReport.DesignerLoaded+=OnDesignerLoaded;
		}

		#endregion

		#region Events

		/// <summary>
		/// Subscribers receive the MemoryStream holding the saved layout; it is disposed as soon as
		/// the handlers return, so they must read it synchronously.
		/// </summary>
		public event Framework.GenericEventHandler<Stream> DesignerRequestSave;

		#endregion

		#region Methods

		public void SaveToStream(Stream stream)
		{
			if (useXmlLayout)
				UnderlyingReport.SaveLayoutToXml(stream);
			else
				UnderlyingReport.SaveLayout(stream);
		}

		/// <summary>
		/// Strips a leading "XR" and appends the hex of a new Guid's 32-bit hash code, e.g.
		/// typeof(XRLabel) gives "Label_" followed by up to eight hex digits; a negative hash
		/// prints as two's complement, so -1 gives "ffffffff".
		/// </summary>
		public static string CreateUniqueName(Type controlType)
		{
			return (controlType.Name.StartsWith("XR")
				? controlType.Name.Substring(2)
				: controlType.Name) + "_" + Guid.NewGuid().GetHashCode().ToString("x");
		}

		/// <summary>
		/// New, Wizard, Open and SaveAs are hidden, which leaves Save as the only way out of the
		/// designer, and Save goes through the handler below.
		/// </summary>
		public virtual void ShowDesigner()
		{
			using (var designerForm = new XRDesignFormEx())
			{
				// The owner must be set before ShowDialog so the WinForms dialog is owned by the
				// WPF window.
				SetOwner(designerForm, MainWindow.Instance);
				AppConfig.LoadWindowState(designerForm);
				var designPanel = designerForm.DesignPanel;
				designPanel.SetCommandVisibility(ReportCommand.NewReport, CommandVisibility.None);
				designPanel.SetCommandVisibility(ReportCommand.NewReportWizard, CommandVisibility.None);
				designPanel.SetCommandVisibility(ReportCommand.OpenFile, CommandVisibility.None);
				designPanel.SetCommandVisibility(ReportCommand.SaveFileAs, CommandVisibility.None);
				var handler = new DesignerSaveCommandHandler(() =>
				{
					// Every band kind is probed; Bands[kind] is null for kinds the report does not
					// contain, and those are skipped.
					foreach (BandKind bandKind in Enum.GetValues(typeof(BandKind)))
					{
						var band = designPanel.Report.Bands[bandKind];
						if (band == null)
							continue;
						foreach (var control in band.Controls)
							ChangeMultiline(control as XRControl);
					}
					// Turn off localization, otherwise the template won't load without localization (no default localized parameters).
					var localizableSource = (ILocalizableDataSource)designPanel.Report.DataSource;
					// The direct cast throws InvalidCastException if the data source is of another
					// type; a null data source yields null and skips both toggles.
					if (localizableSource != null)
						localizableSource.DisableLocalization();
					designPanel.Report.DesignerOptions.ShowExportWarnings = false;
					using (var stream = new MemoryStream())
					{
						if (useXmlLayout)
							designPanel.Report.SaveLayoutToXml(stream);
						else
							designPanel.Report.SaveLayout(stream);
						// Subscribers are raised while localization is still disabled;
						// localization is re-enabled only after they return.
						RaiseDesignerRequestSave(stream);
					}
					// Turn on localization again.
					if (localizableSource != null)
						localizableSource.EnableLocalization();
					// Marks the designer's report as saved once the layout has been handed to
					// subscribers.
					designPanel.ReportState = ReportState.Saved;
				});
				try
				{
					// The handler is registered before the report is opened, so the first Save
					// already reaches it; the 1.5 zoom is applied after opening.
					designPanel.AddCommandHandler(handler);
					designPanel.OpenReport(UnderlyingReport);
					designPanel.ExecCommand(ReportCommand.Zoom, new object[] { 1.5f });
					// ShowDialog blocks until the user closes the designer, and the report is
					// closed in the designer only after that.
					designerForm.ShowDialog();
					designPanel.CloseReport();
				}
				finally
				{
					// Runs even if opening or showing fails, so the handler never outlives this
					// dialog and the window state is always stored.
					designPanel.RemoveCommandHandler(handler);
					AppConfig.SaveWindowState(designerForm);
				}
			}
		}

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
		[DllImport("user32.dll")]
		static extern int SetWindowLong(HandleRef windowHandle, int index, int value);

		#endregion

		#region Event Handling

		private void RaiseDesignerRequestSave(Stream stream)
		{
			DesignerRequestSave?.Invoke(this, new Framework.GenericEventArgs<Stream>(stream));
		}

		/// <summary>
		/// Wraps the host's existing name service so that validation stays the same and only name
		/// creation changes; the old service is removed first so the wrapper can be registered
		/// under the same service type.
		/// </summary>
		private static void OnDesignerLoaded(object sender, DesignerLoadedEventArgs args)
		{
			var serivce = new UniqueNameCreationService(args.DesignerHost.GetService(typeof(System.ComponentModel.Design.Serialization.INameCreationService))
				as System.ComponentModel.Design.Serialization.INameCreationService);
			args.DesignerHost.RemoveService(typeof(System.ComponentModel.Design.Serialization.INameCreationService));
			args.DesignerHost.AddService(typeof(System.ComponentModel.Design.Serialization.INameCreationService), serivce);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// HandleRef keeps the form reachable during the native call; reading form.Handle creates
		/// the window handle if it does not exist yet.
		/// </summary>
		static void SetOwner(System.Windows.Forms.Form form, System.Windows.Window owner)
		{
			var helper = new WindowInteropHelper(owner);
			SetWindowLong(new HandleRef(form, form.Handle), GWL_HWNDPARENT, helper.Handle.ToInt32());
		}

		/// <summary>
		/// Recurses down to leaf controls and sets Multiline only there; a table goes through its
		/// rows to its cells, while a cell that holds a label leaves the cell unchanged and sets
		/// Multiline on the label.
		/// </summary>
		static void ChangeMultiline(XRControl control)
		{
			if (control.Controls.Count == 0)
			{
				var label = control as XRTableCell;
				if (label != null)
					label.Multiline = true;
				var xrLabel = control as XRLabel;
				if (xrLabel != null)
					xrLabel.Multiline = true;
				return;
			}
			foreach (var subControl in control.Controls)
				ChangeMultiline(subControl as XRControl);
		}

		#endregion

		#region UniqueNameCreationService

		/// <summary>
		/// Replaces only CreateName; IsValidName and ValidateName pass through to the wrapped host
		/// service.
		/// </summary>
		class UniqueNameCreationService : System.ComponentModel.Design.Serialization.INameCreationService
		{
			readonly System.ComponentModel.Design.Serialization.INameCreationService nameCreationService;

			public UniqueNameCreationService(System.ComponentModel.Design.Serialization.INameCreationService
				nameCreationService)
			{
				this.nameCreationService = nameCreationService;
			}

			#region INameCreationService Members

			/// <summary>
			/// The container is ignored, so uniqueness rests only on the random suffix, not on a
			/// check against names already in use.
			/// </summary>
			public string CreateName(System.ComponentModel.IContainer container, Type dataType)
			{
				return PersistentTemplate.CreateUniqueName(dataType);
			}

			public bool IsValidName(string name)
			{
				return nameCreationService.IsValidName(name);
			}

			public void ValidateName(string name)
			{
				nameCreationService.ValidateName(name);
			}

			#endregion
		}

		#endregion
	}

	public static class Printer
	{
		/// <summary>
		/// Win32 error code GetDefaultPrinter sets when the buffer is too small; the required size
		/// in characters is then written to the size argument.
		/// </summary>
		const int ERROR_INSUFFICIENT_BUFFER = 122;
		const int HORZRES = 8;
		const int VERTRES = 10;
		const int LOGPIXELSX = 88;
		const int LOGPIXELSY = 90;
		const int PHYSICALWIDTH = 110;
		const int PHYSICALHEIGHT = 111;
		const int PHYSICALOFFSETX = 112;
		const int PHYSICALOFFSETY = 113;

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool GetDefaultPrinter(System.Text.StringBuilder pszBuffer, ref int pcchBuffer);

		static string GetDefaultPrinter()
		{
			int size = 0;
			try
			{
				// The first call asks only for the size; if it succeeds with a zero-length buffer,
				// the result is treated as no printer.
				if (GetDefaultPrinter(null, ref size))
					return null;
			}
			catch (DllNotFoundException)
			{
				// No Windows print spooler on this machine, hence no printer.
				return null;
			}
			// Any other error, such as there being no default printer, falls through to null.
			if (Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
			{
				var printerName = new System.Text.StringBuilder(size);
				if (GetDefaultPrinter(printerName, ref size))
					return printerName.ToString();
			}
			return null;
		}

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
		[DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool SetDefaultPrinter(string printerName);

		/// <summary>
		/// Der Standarddrucker von Windows, auf dem gedruckt wird.
		/// </summary>
		public static string GetCurrentPrinter()
		{
			return GetDefaultPrinter();
		}

		/// <summary>
		/// Macht einen Drucker zum Standarddrucker von Windows; ein Fehler wird auf Wunsch protokolliert.
		/// </summary>
		public static bool SetCurrentPrinter(string printerName, bool logFailure)
		{
			var isSet = SetDefaultPrinter(printerName);
			if (!isSet && logFailure)
				Event.LogException(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()), true);
			return isSet;
		}

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
		[DllImport("gdi32.dll", SetLastError=true)]
		static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr  lpInitData);

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
		[DllImport("gdi32.dll", SetLastError = true)]
		static extern bool DeleteDC(IntPtr hdc);

		[SuppressMessage("Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible")]
		[DllImport("gdi32.dll", SetLastError = true)]
		static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

		/// <summary>
		/// Returns left, right, top and bottom hard margins in tenths of a millimetre, or null when
		/// there is no default printer or no device context.
		/// </summary>
		public static Tuple<float, float, float, float> GetHardMargins()
		{
			string printer = GetDefaultPrinter();
			if (string.IsNullOrWhiteSpace(printer)) return null;
			IntPtr hdc = CreateDC("WINSPOOL", printer, null, IntPtr.Zero); // Hard-coded the driver name
			if (hdc == IntPtr.Zero) return null;
			// 254 converts inches into tenths of a millimetre (25.4 mm per inch times 10).
			const float screenResolution = 254;
			float logPixelX = GetDeviceCaps(hdc, LOGPIXELSX);
			float logPixelY = GetDeviceCaps(hdc, LOGPIXELSY);
			// Example at 600 dpi: a PHYSICALWIDTH of 5100 pixels is 5100/600*254 = 2159; an offset
			// of 100 is 42.33; a HORZRES of 4900 is 2074.33, so the right margin is
			// 2159-2074.33-42.33 = 42.33.
			float physicalWidth = GetDeviceCaps(hdc, PHYSICALWIDTH) / logPixelX * screenResolution;
			float physicalHeight = GetDeviceCaps(hdc, PHYSICALHEIGHT) / logPixelY * screenResolution;
			float marginLeft = GetDeviceCaps(hdc, PHYSICALOFFSETX) / logPixelX * screenResolution;
			float marginTop = GetDeviceCaps(hdc, PHYSICALOFFSETY) / logPixelY * screenResolution;
			float width = GetDeviceCaps(hdc, HORZRES) / logPixelX * screenResolution;
			float height = GetDeviceCaps(hdc, VERTRES) / logPixelY * screenResolution;
			// The DC is released after all device caps have been read.
			DeleteDC(hdc);
			return new Tuple<float, float, float, float>(marginLeft, physicalWidth - width - marginLeft, marginTop, physicalHeight - height - marginTop);
		}
	}

	public static class Report
	{
		#region Public Methods

		public static void ShowPreview<T>(ReportType reportType, string reportName,
			IEnumerable<T> dataSource, Action onPreviewClosed, bool isRegistred) where T : class
		{
			Engine.Diagnostics.Release.Validate<System.ComponentModel.InvalidEnumArgumentException>(
				Enum.IsDefined(typeof(ReportType), reportType));
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(reportName != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(dataSource != null);
			string dynamicPath = null;
			string staticPath = null;
			// Each report type maps to a writable dynamic folder and a shipped static folder.
			switch (reportType)
			{
				case ReportType.List:
					dynamicPath = Engine.IO.Folder.DynamicListTemplates;
					staticPath = RelativeFolder.StaticListTemplates;
					break;
				case ReportType.Label:
					dynamicPath = Engine.IO.Folder.DynamicLabelTemplates;
					staticPath = RelativeFolder.StaticLabelTemplates;
					break;
			}
			Engine.Threading.PrimaryJob<bool> job = new Engine.Threading.PrimaryJob<bool>(() =>
			{
				var report = new DevExpress.XtraReports.UI.XtraReport();
				string destFileName = Path.Combine(dynamicPath, reportName + ".repx");
				// The shipped template is copied only when no dynamic copy exists, so an edited
				// copy in the dynamic folder always takes precedence.
				if (!File.Exists(destFileName))
					MainData.CopyFile(Path.Combine(staticPath, reportName + ".repx"), destFileName, true);
				switch (reportType)
				{
					case ReportType.List:
						{
							// A list uses one template instance bound to the whole sequence.
							var fileTemplate = new FileTemplate(destFileName);
							fileTemplate.Load();
							fileTemplate.DataSource = dataSource;
							var pages = fileTemplate.GetPages();
							report.Pages.AddRange(pages);
						} break;
					case ReportType.Label:
						{
							// A label report loads a fresh template for each item and appends its
							// pages; an empty sequence gives a report with no pages.
							foreach (var item in dataSource)
							{
								object source = item;
								var fileTemplate = new FileTemplate(destFileName);
								fileTemplate.Load();
								fileTemplate.DataSource = source;
								var pages = fileTemplate.GetPages();
								report.Pages.AddRange(pages);
							}
						}
						break;
				}
			    // The watermark is drawn over the content in opaque red.
			    if (!isRegistred)
			    {
                    // setting watermark
                    report.PrintingSystem.Watermark.Text = Ttg.Text.Resources.Strings.DemoText;
			        report.PrintingSystem.Watermark.TextDirection = DevExpress.XtraPrinting.Drawing.DirectionMode.ForwardDiagonal;
			        report.PrintingSystem.Watermark.PageRange = String.Empty;
			        report.PrintingSystem.Watermark.ForeColor = System.Drawing.Color.Red;
			        report.PrintingSystem.Watermark.TextTransparency = 0;
                    report.PrintingSystem.Watermark.ShowBehind = false;
                }
				Ttg.Engine.UI.PrintPreviewWindow.ShowPreview(report, null, onPreviewClosed);
				return true;
			});
			// The message is the text shown while the primary job runs the lambda.
			job.Execute("Die Druckvorschau wird erstellt...");
		}

		public static void ShowListPreview<T>(string reportName, IEnumerable<T> dataSource, Action onPreviewClosed, bool isRegistred)
			where T : class
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(reportName != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(dataSource != null);
			ShowPreview(ReportType.List, reportName, dataSource, onPreviewClosed, isRegistred);
		}

		public static void ShowLabelPreview<T>(string reportName, IEnumerable<T> dataSource, Action onPreviewClosed, bool isRegistred)
			where T : class
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(reportName != null);
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(dataSource != null);
			ShowPreview(ReportType.Label, reportName, dataSource, onPreviewClosed, isRegistred);
		}

		/// <summary>
		/// Failures while building the document are logged and shown to the user, not thrown to the
		/// caller.
		/// </summary>
		public static void CreateDocument(XtraReport report)
		{
			try
			{
				report.CreateDocument();
			}
			catch (Exception ex)
			{
				Event.LogException(ex, true);
				Dialog.ShowError("Fehler in Vorlage", ex.Message, null, true, false);
				return;
			}
		} 

		#endregion
	}

	/// <summary>
	/// Assign this attribute to properties on your report
	/// to add new dialog input box when printing. 
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ReportParameterAttribute : Attribute
	{
		#region Constructors

		public ReportParameterAttribute(string title)
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(title != null);
			Title = title;
		}

		#endregion

		#region Properties

		public string Title { get; }

		#endregion
	}

	/// <summary>
	/// Claims only SaveFile and SaveFileAs; for every other command useNextHandler is set so later
	/// handlers process it.
	/// </summary>
	public sealed class DesignerSaveCommandHandler : ICommandHandler
	{
		#region Fields

		readonly Action saveAction;

		#endregion

		#region Constructors

		public DesignerSaveCommandHandler(Action saveAction)
		{
			Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(saveAction != null);
			this.saveAction = saveAction;
		}

		#endregion

		#region ICommandHandler Members

		public void HandleCommand(ReportCommand command, object[] args)
		{
			// The command and arguments are ignored; CanHandleCommand has already limited which
			// commands get here.
			saveAction();
		}

		public bool CanHandleCommand(ReportCommand command, ref bool useNextHandler)
		{
			var canHandle = command == ReportCommand.SaveFile || command == ReportCommand.SaveFileAs;
			useNextHandler = !canHandle;
			return canHandle;
		}

		#endregion
	}
}
