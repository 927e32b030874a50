/*
 * Keeps an ordered list of checklist report entries and converts it to and from a DevExpress
 * XtraReport layout file. Load reads the layout and rebuilds the entries from control names and
 * their vertical order, turning gaps between controls into Space entries. A layout in the
 * single-table format is read by LoadOld and then rewritten at once in the per-entry format. Save,
 * through SyncRows, reopens or creates the layout and stacks one table per entry from the top
 * down, reusing controls whose name ends in the entry id and removing those with no matching
 * entry. Each Subtitle's column widths and colours are then copied to the Sentence rows that
 * follow it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.IO;

namespace Jalbebex.Ttg.Framework {
	/// <summary>
	/// Holds one layout path together with the in-memory entries; changes made through AddEntry,
	/// RemoveEntry and SetLegend reach the file only when Save is called.
	/// </summary>
	public sealed class CheckedReportTemplate {
		/// <summary>
		/// Only checks and stores the path; nothing is read here, so Id stays Guid.Empty and
		/// Entries stays empty until Load succeeds.
		/// </summary>
		public CheckedReportTemplate(string path) {
			Jalbebex.Ttg.Engine.Diagnostics.Release.Require<Jalbebex.Ttg.Engine.IO.PathNotValidException>(Jalbebex.Ttg.Engine.IO.FileSystem.IsValidPath(path), null);
			this.Path = path;
			this.Entries = new System.Collections.ObjectModel.ObservableCollection<CheckedReportEntry>();
			// The title is the file name without its extension, so "Klasse3.repx" gives "Klasse3".
			this.Title = System.IO.Path.GetFileNameWithoutExtension(this.Path);
			// The style is loaded again at the start of every Load.
			this.Style = new CheckedReportStyle();
		}

		/// <summary>
		/// The list order is the top-to-bottom order in the layout, including Space and PageBreak
		/// entries that have no table of their own.
		/// </summary>
		public ObservableCollection<CheckedReportEntry> Entries { get; }
		/// <summary>
		/// Parsed from the second underscore-separated part of the report name, which must be a
		/// GUID in "N" format (32 hex digits without dashes).
		/// </summary>
		public Guid Id { get; private set; }
		public string Title { get; private set; }
		public CheckedReportStyle Style { get; }

		/// <summary>
		/// Der Pfad der DevExpressXtraReportLayoutDatei.
		/// </summary>
		public string Path { get; private set; }

		/// <summary>
		/// Text of the "CheckedReportLegend" label in the report footer; stays null when the layout
		/// has no such label.
		/// </summary>
		public string Legend { get; private set; }

		/// <summary>
		/// A field rather than an auto-property because Load and LoadOld pass it as the out
		/// argument of Enum.TryParse.
		/// </summary>
		private CheckedReportLegendStyle legendStyle;
		public CheckedReportLegendStyle LegendStyle {
			get { return this.legendStyle; }
		}

		/// <summary>
		/// Set to true by a successful Load or LoadOld; this class never sets it back to false.
		/// </summary>
		public bool IsLoaded { get; private set; }

		/// <summary>
		/// Setzt die Legende, die beim Speichern in den Berichtsfuß geschrieben wird.
		/// </summary>
		public void SetLegend(string legend, CheckedReportLegendStyle style) {
			// An empty or null legend creates no footer label on save, but an existing label is
			// kept and its text is emptied.
			this.Legend = legend;
			this.legendStyle = style;
		}

		/// <summary>
		/// Returns false when the file is missing, the report name is not
		/// "&lt;prefix&gt;_&lt;guid&gt;" or there is no detail band; Entries has already been
		/// cleared in each of these cases.
		/// </summary>
		public bool Load() {
			this.Style.Load();
			this.Entries.Clear();

			// A missing file is not an error: the template stays empty and a later Save creates a
			// new layout.
			if (!Jalbebex.Ttg.IO.DiskProxy.FileExists(this.Path)) {
				return false;
			}

			var report = new DevExpress.XtraReports.UI.XtraReport() ;
			report.LoadLayout(this.Path);

			// AllControls also searches nested controls; a table named "CheckedReportTable" marks
			// the single-table format, which LoadOld parses before SyncRows rewrites the file with
			// a cleared detail band, so the next Load takes the path below.
			if (report.Bands[DevExpress.XtraReports.UI.BandKind.Detail] != null) {
				var table = report.Bands[DevExpress.XtraReports.UI.BandKind.Detail].AllControls<DevExpress.XtraReports.UI.XRTable>().Any(c => c.Name == "CheckedReportTable");
				if (table) {
					bool r = this.LoadOld();
					if (r) {
						this.SyncRows(this.Path, true);
					}
					return r;
				}
			}

			// A name such as "CheckedReport_" followed by 32 hex digits splits into exactly two
			// parts; a second underscore in the prefix makes the load fail.
			var segments = report.Name.Split('_');
			if (segments.Length != 2) {
				return false;
			}

			Guid id;
			if (!Guid.TryParseExact(segments[1], "N", out id)) {
				return false;
			}

			this.Id = id;
			var detailBand = report.Bands[DevExpress.XtraReports.UI.BandKind.Detail];
			var reportFooter = report.Bands[DevExpress.XtraReports.UI.BandKind.ReportFooter];

			if (detailBand == null) {
				return false;
			}

			DevExpress.XtraReports.UI.XRLabel xrLegend = null;
			if (reportFooter != null) {
				xrLegend = reportFooter.Controls.Cast<DevExpress.XtraReports.UI.XRControl>().FirstOrDefault(c => c.Name == "CheckedReportLegend") as DevExpress.XtraReports.UI.XRLabel;
			}

			// The Tag can hold the enum value itself or its name as a string, which is what
			// SyncRows writes; any other Tag, or a name that does not parse with case-sensitive
			// matching, leaves the style at None.
			this.legendStyle = CheckedReportLegendStyle.None;
			if (xrLegend != null) {
				if (xrLegend.Tag is CheckedReportLegendStyle) {
					this.legendStyle = (CheckedReportLegendStyle) xrLegend.Tag;
				}
				var s_style = xrLegend.Tag as string;
				if (s_style != null && !Enum.TryParse<CheckedReportLegendStyle>(s_style, false, out this.legendStyle)) {
					this.legendStyle = CheckedReportLegendStyle.None;
				}

				this.Legend = xrLegend.Text;
			}

			// Only direct children of the detail band are read; tables named "<Type>_Table_<guid>"
			// and page breaks named "PageBreak_<guid>" are merged and sorted by TopF so that the
			// list order follows their vertical position.
			var xrTables = detailBand.Controls.OfType<DevExpress.XtraReports.UI.XRTable>().Where(t => t.Name.Contains("_Table_"));
			var xrPageBreaks = detailBand.Controls.OfType<DevExpress.XtraReports.UI.XRPageBreak>().Where(p => p.Name.StartsWith("PageBreak_"));
			var controls = xrTables.Concat<DevExpress.XtraReports.UI.XRControl>(xrPageBreaks).OrderBy(t => t.TopF);

			DevExpress.XtraReports.UI.XRControl previous = null;
			foreach (var xrControl in controls) {
				if (previous != null) {
					// SyncRows advances 25.4 (tenths of a millimetre) for each Space entry, so the
					// gap between two controls turns back into that many Space entries. Example:
					// previous TopF 100 and height 40, next TopF 191, gap 51, 51/25.4 ≈ 2.01, two
					// entries. A gap below 12.7 or an overlap adds none.
					var newLineCount = 
						Convert.ToInt32((xrControl.TopF - (previous.TopF + previous.HeightF)) / 25.4f);

					for (var i = 0; i < newLineCount; i++) {
						var entry = new CheckedReportEntry(string.Empty, 0, new CheckMarkText[0], CheckedReportEntryType.Space, false);
						this.Entries.Add(entry);
					}
				}
				// A page break with an unreadable name is still kept as previous, so its position
				// still counts for the next gap.
				previous = xrControl;

				var xrTable = xrControl as DevExpress.XtraReports.UI.XRTable;
				if (xrTable == null) {
					segments = xrControl.Name.Split('_');
					Guid pageBreakId;
					if (segments.Length == 2 && Guid.TryParseExact(segments[1], "N", out pageBreakId)) {
						// Page break entries keep the id taken from the control name, so the next
						// save finds and moves the same control.
						var entry = new CheckedReportEntry(pageBreakId, string.Empty, 0, new CheckMarkText[0], CheckedReportEntryType.PageBreak, false);
						this.Entries.Add(entry);
					}
					continue;
				}

				segments = xrTable.Name.Split('_');
				// A table name splits into type, "Table" and id; any other shape, or an unknown
				// type name, is skipped without an error.
				if (segments.Length != 3) { continue; }

				string entryType = segments[0], entryId = segments[2];

				CheckedReportEntryType type;
				if (!Enum.TryParse(entryType, false, out type)) { continue; }
				// Reuses the local id; this.Id has already been set from the report name.
				if (!Guid.TryParseExact(entryId, "N", out id)) { continue; }

				var row = xrTable.Rows.Cast<DevExpress.XtraReports.UI.XRTableRow>().FirstOrDefault(c => c.Name.Contains("_Row_"));
				var textCell = row == null ? null : row.Cells.Cast<DevExpress.XtraReports.UI.XRTableCell>().FirstOrDefault(c => c.Name.Contains("_TextCell_"));

				// A table without a "_Row_" row or a "_TextCell_" cell yields no entry.
				if (textCell == null) { continue; }
				var entryText = textCell.Text;
				// CreateTable writes the count into the table Tag as a string; a missing or
				// non-numeric Tag falls back to the style's count.
				var entryCheckMarkCount = (xrTable.Tag == null || !int.TryParse(xrTable.Tag.ToString(), out var checkMarkCount)) ? this.Style.CheckMarkCount : checkMarkCount;

				var checkMarkCells = row.Cells.OfType<DevExpress.XtraReports.UI.XRTableCell>().Where(c => c.Name.Contains("_CheckMarkCell")).ToArray();

				var checkMarkTexts = new List<CheckMarkText>();
				var containsChangedAngle = false;
				// Ten check mark texts are always built, numbered 1 to 10, with an empty text for
				// missing cells, so later code can index them by column number.
				for (int i = 1; i <= 10; i++) {
					var checkMarkCell = checkMarkCells.FirstOrDefault(c => c.Name.Contains(string.Format("_CheckMarkCell{0}", i)));

					// A width is kept only when the cell Tag is set, which CreateCheckMarkCells
					// does for explicitly given widths ("FixedWidth"); widths computed from the
					// text are worked out again on each save.
					var checkMarkText = (checkMarkCell == null) ? new CheckMarkText(string.Empty, null, i) : new CheckMarkText(checkMarkCell.Text, checkMarkCell.Tag == null ? null : (float?) checkMarkCell.WidthF, i);
					// Only the Subtitle's cell colours are read back, because the following
					// Sentence cells take their colour from the Subtitle when the layout is saved.
					if (type == CheckedReportEntryType.Subtitle && checkMarkCell != null) {
						if (checkMarkCell.BackColor != null) {
							checkMarkText.Color = Color.FromArgb(checkMarkCell.BackColor.A, checkMarkCell.BackColor.R, checkMarkCell.BackColor.G, checkMarkCell.BackColor.B);
						}
					}
					checkMarkTexts.Add(checkMarkText);

					// A rotated header cell (angle above zero) is remembered on the entry.
					if (checkMarkCell != null && checkMarkCell.Angle > 0) {
						containsChangedAngle = true;
					}
				}

				var result = new CheckedReportEntry(id, entryText, entryCheckMarkCount, checkMarkTexts.ToArray(), type, containsChangedAngle);
				this.Entries.Add(result);
			}

			this.IsLoaded = true;
			return true;
		}

		/// <summary>
		/// Reads the single-table format: one row per entry named "&lt;Type&gt;Row_&lt;guid&gt;".
		/// Unlike Load it does not clear Entries, so calling it on its own appends to the existing
		/// list.
		/// </summary>
		public bool LoadOld() {
			var report = new DevExpress.XtraReports.UI.XtraReport();
			report.LoadLayout(this.Path);

			var segments = report.Name.Split('_');
			if (segments.Length != 2) {
				return false;
			}

			Guid id;
			if (!Guid.TryParseExact(segments[1], "N", out id)) {
				return false;
			}

			this.Id = id;
			var detailBand = report.Bands[DevExpress.XtraReports.UI.BandKind.Detail];
			var reportFooter = report.Bands[DevExpress.XtraReports.UI.BandKind.ReportFooter];

			var xrTable = detailBand?.Controls.Cast<DevExpress.XtraReports.UI.XRControl>().FirstOrDefault(c => c.Name == "CheckedReportTable") as DevExpress.XtraReports.UI.XRTable;
			if (xrTable == null) {
				return false;
			}

			// Here the check mark count is read from the Tag as a boxed int, not as a string as in
			// the per-entry format.
			var checkMarkCount = xrTable.Tag as int? ?? this.Style.CheckMarkCount;
			DevExpress.XtraReports.UI.XRLabel xrLegend = null;
			if (reportFooter != null) {
				xrLegend = reportFooter.Controls.Cast<DevExpress.XtraReports.UI.XRControl>().FirstOrDefault(c => c.Name == "CheckedReportLegend") as DevExpress.XtraReports.UI.XRLabel;
			}

			this.legendStyle = CheckedReportLegendStyle.None;
			if (xrLegend != null) {
				if (xrLegend.Tag is CheckedReportLegendStyle) {
					this.legendStyle = (CheckedReportLegendStyle) xrLegend.Tag;
				}
				var s_style = xrLegend.Tag as string;
				if (s_style != null && !Enum.TryParse<CheckedReportLegendStyle>(s_style, false, out this.legendStyle)) {
					this.legendStyle = CheckedReportLegendStyle.None;
				}

				this.Legend = xrLegend.Text;
			}
			
			foreach (DevExpress.XtraReports.UI.XRTableRow row in xrTable.Rows) {
				if (row.Name.Contains("Row_")) {
					segments = row.Name.Split('_');
					if (segments.Length != 2) {
						continue;
					}

					// Removes the trailing "Row" from the first part, so "SubtitleRow" becomes
					// "Subtitle"; "Separator" rows are mapped to Space.
					var entryType = segments[0].Substring(0, segments[0].Length - 3);
					var entryId = segments[1];
					if (entryType == "Separator") {
						entryType = "Space";
					}

					CheckedReportEntryType type;
					if (!Enum.TryParse(entryType, false, out type) || !Guid.TryParseExact(entryId, "N", out id)) {
						continue;
					}

					var textCell = row.Cells.Cast<DevExpress.XtraReports.UI.XRTableCell>().FirstOrDefault(c => c.Name.StartsWith("TextCell_"));
					if (textCell == null) {
						continue;
					}

					var entryText = textCell.Text;

					// Subtitles get generated headers "A", "B", … numbered from 1, because 'A'
					// minus '@' is 1. With a count of 3 this gives ("A",1), ("B",2), ("C",3).
					// Other types get no check mark texts.
					var result = 
						new CheckedReportEntry(id, entryText, checkMarkCount,
							type == CheckedReportEntryType.Subtitle
								? Enumerable.Range('A', checkMarkCount).Select(i => new CheckMarkText(((char) i).ToString(), null, (i - '@'))).ToArray()
								: new CheckMarkText[0], 
							type, false);
					this.Entries.Add(result);
					// Each Space row becomes two Space entries, the second without the parsed id,
					// so it takes 2 × 25.4 in the new layout.
					if (type == CheckedReportEntryType.Space) {
						result = new CheckedReportEntry(entryText, checkMarkCount, new CheckMarkText[0], type, false);
						this.Entries.Add(result);
					}
				}
			}

			this.IsLoaded = true;
			return true;
		}

		/// <summary>
		/// Passes false so that existing controls, such as the "TTGxTopTable" header, are kept and
		/// updated in place; the dialog is shown while the layout is rewritten.
		/// </summary>
		public void Save() {
			using (new WaitDialog("Die Änderungen werden übernommen...", null, true)) {
				this.SyncRows(this.Path, false);
			}
		}

		/// <summary>
		/// Brings the layout at path in line with Entries and saves it. When clearDetailBand is
		/// true, which happens only after LoadOld, all detail controls are removed first and every
		/// table is created new.
		/// </summary>
		private void SyncRows(string path, bool clearDetailBand) {
			var report = new DevExpress.XtraReports.UI.XtraReport() ;

			if (Jalbebex.Ttg.IO.DiskProxy.FileExists(path)) {
				report.LoadLayout(path);
			}
			else {
				// A new layout gets a name in the "<prefix>_<guid>" shape that Load parses;
				// this.Id is not updated here and is only taken over on the next Load.
				report.Name = "CheckedReport_" + Guid.NewGuid().ToString("N");
				report.PaperKind = System.Drawing.Printing.PaperKind.A4;
				report.DisplayName = "Ankreuzzeugnis";
			}

			// All coordinates below are in tenths of a millimetre, so 25.4f is 2.54 mm and 50.8f
			// is 5.08 mm.
			report.ReportUnit = DevExpress.XtraReports.UI.ReportUnit.TenthsOfAMillimeter;

			var detailBand = report.Bands[DevExpress.XtraReports.UI.BandKind.Detail];
			if (detailBand == null) {
				detailBand = new DevExpress.XtraReports.UI.DetailBand();
				report.Bands.Add(detailBand);
			}

			if (clearDetailBand) {
				detailBand.Controls.Clear();
			}

			// Existing tables and page breaks are collected before the loop, so the loop reuses
			// controls whose names end in the entry id, and anything not claimed is removed
			// afterwards.
			var tables = detailBand.AllControls<DevExpress.XtraReports.UI.XRTable>().Where(t => t.Name.Contains("_Table_")).OrderBy(t => t.TopF).ToArray();

			var pageBreaks = detailBand.AllControls<DevExpress.XtraReports.UI.XRPageBreak>().Where(p => p.Name.StartsWith("PageBreak_")).OrderBy(t => t.TopF).ToArray();
			

			// Despite its name this is the topmost existing table; its TopF is where the stacking
			// starts again.
			var lastTable = (DevExpress.XtraReports.UI.XRControl) tables.FirstOrDefault();

			// Printable width minus one tenth of a millimetre. Example: a page width of 2100 with
			// margins of 100 on each side gives 1899.
			float width = report.PageWidth - (report.Margins.Left + report.Margins.Right) - 1f;

			var header = (DevExpress.XtraReports.UI.XRControl) detailBand.AllControls<DevExpress.XtraReports.UI.XRTable>().FirstOrDefault(c => c.Name == "TTGxTopTable");
			// Entries start 50.8 below the header table when there is one, otherwise at the top of
			// the band.
			var top = (header == null) ? 0f : (header.BottomF + 50.8f);

			var top2 = (lastTable == null ) ? top : lastTable.TopF;

			CheckedReportEntry lastEntry = null;
			float height;
			// top2 grows by each entry's height in the loop step, so entries are stacked without
			// gaps; gaps exist only as Space entries.
			for (int i = 0; i < this.Entries.Count; top2 += height, i++) {
				var previousEntry = i > 0 ? this.Entries[i-1] : null;
				var entry = this.Entries[i];
				var nextEntry = i + 1 < this.Entries.Count ? this.Entries[i+1] : null;
				height = 0;

				switch (entry.Type) {
					case CheckedReportEntryType.Title:
					case CheckedReportEntryType.Subtitle:
					case CheckedReportEntryType.Sentence:
					case CheckedReportEntryType.SubjectText:
					case CheckedReportEntryType.SubjectTitle:
					case CheckedReportEntryType.Text:
						// lastEntry holds the most recent Subtitle; it is passed to every
						// following table so that Sentence rows copy its column widths and
						// colours. Before the first Subtitle it is null.
						if (entry.Type == CheckedReportEntryType.Subtitle) {
							lastEntry = entry;
						}
						this.CreateTable(report, detailBand, top2, width, out height, entry, lastEntry, previousEntry, nextEntry, tables, this.Style);
						break;
					case CheckedReportEntryType.Space:
						height = 25.4f;
						break;
					case CheckedReportEntryType.PageBreak:
						var guid = entry.Id;
						var id = guid.ToString("N");
						// A page break is found by its id suffix, created when missing and moved
						// to the current position.
						var pageBreak = pageBreaks.FirstOrDefault(p => p.Name.EndsWith("_" + id));
						if (pageBreak == null) {
							pageBreak = new DevExpress.XtraReports.UI.XRPageBreak {
								Name = "PageBreak_" + id,
							};
							detailBand.Controls.Add(pageBreak);
						}
						pageBreak.TopF = top2;
						height = pageBreak.HeightF;
						break;
				}
			}

			// Controls whose name contains no entry id belong to removed entries and are deleted
			// from the band.
			foreach (var table in tables) {
				if (!this.Entries.Any(e => table.Name.Contains(e.Id.ToString("N")))) {
					detailBand.Controls.Remove(table);
				}
			}

			foreach (var pageBreak in pageBreaks) {
				if (!this.Entries.Any(e => pageBreak.Name.Contains(e.Id.ToString("N")))) {
					detailBand.Controls.Remove(pageBreak);
				}
			}

			// The footer band and label are created only when there is a legend to write; the
			// style is stored as the enum name, which Load parses back.
			var reportFooter = report.Bands[DevExpress.XtraReports.UI.BandKind.ReportFooter];
			var xrLegend = reportFooter?.Controls.Cast<DevExpress.XtraReports.UI.XRControl>().FirstOrDefault(c => c.Name == "CheckedReportLegend") as DevExpress.XtraReports.UI.XRLabel;
			if (xrLegend == null && !string.IsNullOrEmpty(this.Legend)) {
				if (reportFooter == null) {
					reportFooter = new DevExpress.XtraReports.UI.ReportFooterBand();
					report.Bands.Add(reportFooter);
				}
				xrLegend = new DevExpress.XtraReports.UI.XRLabel { Name = "CheckedReportLegend", Multiline = true, WidthF = width, HeightF = 50.8f };
				reportFooter.Controls.Add(xrLegend);
			}
			if (xrLegend != null) {
				xrLegend.Text = this.Legend ?? string.Empty;
				xrLegend.Tag = this.legendStyle.ToString();
			}

			// The band ends at the lowest control bottom, or at 100 (10 mm) when it has no
			// controls.
			var lastControl = detailBand.AllControls<DevExpress.XtraReports.UI.XRControl>().OrderBy(c => c.TopF + c.HeightF).LastOrDefault();
			detailBand.HeightF = (lastControl == null) ? 100 : (lastControl.TopF + lastControl.HeightF);

			// After LoadOld this overwrites the file that was just read, in the new format.
			report.SaveLayout(path);
		}

		/// <summary>
		/// Finds or creates the entry's table, sizes it from the measured text height and the page
		/// width, and sets its borders; CreateRow then fills its row. height is what the caller
		/// adds to the next top.
		/// </summary>
		private void CreateTable(DevExpress.XtraReports.UI.XtraReport report,
							 DevExpress.XtraReports.UI.Band detailBand,
							 float top, float width, out float height,
							 CheckedReportEntry entry, CheckedReportEntry subtitleEntry,
							 CheckedReportEntry previousEntry, CheckedReportEntry nextEntry,
							 IEnumerable<DevExpress.XtraReports.UI.XRTable> existingTables,
							 CheckedReportStyle style) {
			var id = entry.Id.ToString("N");
			var entryType = System.Enum.GetName(typeof(CheckedReportEntryType), entry.Type);

			// Tables are matched only by the "_<id>" suffix, so an existing table keeps the name
			// it was created with.
			var table = existingTables.FirstOrDefault(t => t.Name.EndsWith("_" + id));
			if (table == null) {
				table = new DevExpress.XtraReports.UI.XRTable {
					Name = entryType + "_Table_" + id,
				};
				detailBand.Controls.Add(table);
			}

			table.BorderColor = System.Drawing.Color.FromArgb(style.BorderColor.A, style.BorderColor.R, style.BorderColor.G, style.BorderColor.B);
			table.BorderWidth = style.BorderWidth;

			var isLegendRotated = false;

			// The line count is the number of '\n' characters plus one, so "a\nb" counts 2 lines.
			var newLineCount = entry.Text.Count(c => c == '\n') + 1;
			var textFont = new System.Drawing.Font("Calibri", 10f, System.Drawing.FontStyle.Regular);

			if (entry.Type == CheckedReportEntryType.Title) {
				textFont = new System.Drawing.Font("Calibri", (float) style.TitleFontSize, style.TitleFontStyle);
			}

			if (entry.Type == CheckedReportEntryType.Subtitle) {
				textFont = new System.Drawing.Font("Calibri", (float) style.SubtitleFontSize, style.SubtitleFontStyle);
			}

			if (entry.Type == CheckedReportEntryType.Sentence) {
				textFont = new System.Drawing.Font("Calibri", (float) style.SentenceFontSize, style.SentenceFontStyle);
			}

			if (entry.Type == CheckedReportEntryType.Text) {
				textFont = new System.Drawing.Font("Calibri", (float) style.TextFontSize, style.TextFontStyle);
			}

			if (entry.Type == CheckedReportEntryType.SubjectTitle) {
				textFont = new System.Drawing.Font("Calibri", (float) style.SubjectTitleFontSize, style.SubjectTitleFontStyle);
			}

			if (entry.Type == CheckedReportEntryType.SubjectText) {
				textFont = new System.Drawing.Font("Calibri", (float) style.SubjectTextFontSize, style.SubjectTextFontStyle);
			}


			// Measures one line of a fixed sample string through the main window's Graphics to get
			// a line height in pixels, then scales it by the line count; this depends on the
			// application's main window.
			using (var g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle)) {
				var textSize = g.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÜß!\"§$%&/()=?{}[]/*-+#´`^°<>|µ@,.-;:_", textFont);
				height = PixelToTenthMm(textSize.Height * newLineCount);
			}

			// When the longest header text is wider than 50.8, the check mark headers are rotated
			// by 90 degrees in CreateCheckMarkCells. Only in the TablePer10Cm variant does the row
			// grow to that width so the rotated text fits.
			if (entry.Type == CheckedReportEntryType.Subtitle && style.AllowRotateSubtitleHeader) {
				var text = entry.CheckMarkTexts.OrderBy(t => t.Text.Length).LastOrDefault();
				if (text != null) {
					float checkMarkSubtitleHeight;
					using (var g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle)) {
						var textSize = g.MeasureString(text.Text, textFont);
						checkMarkSubtitleHeight = PixelToTenthMm(textSize.Width);
					}

					if (checkMarkSubtitleHeight > 50.8f) {
						if (height < checkMarkSubtitleHeight && CheckedReportMode.GetVariant(this.Path) == CheckedReportMode.TablePer10Cm) {
							height = checkMarkSubtitleHeight;
						}
						isLegendRotated = true;
					}
				}
			}

			// Stored as a string; Load reads it back with int.TryParse.
			table.Tag = entry.CheckMarkCount.ToString();
			table.BeginInit();
			table.TopF = top;
			table.WidthF = width;
			table.HeightF = height;
			table.EndInit();

			// Sentence tables have every border except the top, and only the first Sentence in a
			// run adds the top, so adjacent sentences share one line. Subtitle, Sentence, Sentence
			// gives a top border only on the first Sentence.
			if (entry.Type == CheckedReportEntryType.Sentence) {
				table.Borders = DevExpress.XtraPrinting.BorderSide.All & ~DevExpress.XtraPrinting.BorderSide.Top;
				if (previousEntry == null || previousEntry.Type != CheckedReportEntryType.Sentence) {
					table.Borders |= DevExpress.XtraPrinting.BorderSide.Top;
				}
			}
			else {
				table.Borders = DevExpress.XtraPrinting.BorderSide.None;
			}

			CreateRow(report, table, entry, subtitleEntry, previousEntry, nextEntry, style, isLegendRotated);
		}

		/// <summary>
		/// Converts pixels to millimetres with the DevExpress converter, multiplies by ten and adds
		/// one tenth of a millimetre of margin; a result of 4 mm returns 41.
		/// </summary>
		public static float PixelToTenthMm(float pixel) {
			return DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(pixel, System.Drawing.GraphicsUnit.Pixel, System.Drawing.GraphicsUnit.Millimeter) * 10 + 1;
		}

		/// <summary>
		/// One row per table, matched by id suffix and sized to the table. The check mark cells are
		/// built before the text cell because the text cell's width is what is left after their
		/// widths.
		/// </summary>
		private void CreateRow(DevExpress.XtraReports.UI.XtraReport report, DevExpress.XtraReports.UI.XRTable table, CheckedReportEntry entry, CheckedReportEntry subtitleEntry, CheckedReportEntry previousEntry, CheckedReportEntry nextEntry, CheckedReportStyle style, bool isLegendRotated) {
			table.BeginInit();

			var id = entry.Id.ToString("N");
			var entryType = System.Enum.GetName(typeof(CheckedReportEntryType), entry.Type);

			var row = table.Rows.Cast<DevExpress.XtraReports.UI.XRTableRow>().FirstOrDefault(r => r.Name.EndsWith("_" + id));
			if (row == null) {
				row = new DevExpress.XtraReports.UI.XRTableRow {
					Name = entryType + "_Row_" + id,
				};
				table.Rows.Add(row);
			}

			row.WidthF = table.WidthF;
			row.HeightF = table.HeightF;
			
			if (entry.Type == CheckedReportEntryType.Subtitle || entry.Type == CheckedReportEntryType.Sentence) {
				this.CreateCheckMarkCells(report, row, entry, subtitleEntry, previousEntry, nextEntry, style, isLegendRotated);
			}
			this.CreateTextCell(row, entry, style, isLegendRotated);

			table.AdjustSize();
			table.EndInit();
		}

		/// <summary>
		/// Finds or creates the text cell, sets its font and text, and makes it the leftmost cell
		/// filling the row width not taken by check mark cells.
		/// </summary>
		private void CreateTextCell(DevExpress.XtraReports.UI.XRTableRow row, CheckedReportEntry entry, CheckedReportStyle style, bool isLegendRotated) {
			var id = entry.Id.ToString("N");
			var entryType = System.Enum.GetName(typeof(CheckedReportEntryType), entry.Type);

			var textCell = row.Cells.Cast<DevExpress.XtraReports.UI.XRTableCell>().FirstOrDefault(c => c.Name.EndsWith("TextCell_" + id));
			if (textCell == null) {
				textCell = new DevExpress.XtraReports.UI.XRTableCell {
					Name = entryType + "_TextCell_" + id,
					Multiline = true,
					TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
				};
				row.Cells.Add(textCell);
			}
			textCell.Padding = new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0);

			float textFontSize = 10;
			var textFontStyle = System.Drawing.FontStyle.Regular;

			if (entry.Type == CheckedReportEntryType.Title) {
				textFontSize = style.TitleFontSize;
				textFontStyle = style.TitleFontStyle;
			}

			if (entry.Type == CheckedReportEntryType.Subtitle) {
				textFontSize = style.SubtitleFontSize;
				textFontStyle = style.SubtitleFontStyle;
			}

			if (entry.Type == CheckedReportEntryType.Sentence) {
				textFontSize = style.SentenceFontSize;
				textFontStyle = style.SentenceFontStyle;
			}

			if (entry.Type == CheckedReportEntryType.Text) {
				textFontSize = style.TextFontSize;
				textFontStyle = style.TextFontStyle;
			}

			if (entry.Type == CheckedReportEntryType.SubjectTitle) {
				textFontSize = style.SubjectTitleFontSize;
				textFontStyle = style.SubjectTitleFontStyle;
			}

			if (entry.Type == CheckedReportEntryType.SubjectText) {
				textFontSize = style.SubjectTextFontSize;
				textFontStyle = style.SubjectTextFontStyle;
			}

			// When the cell's own font takes priority, the font family is reset to Calibri;
			// otherwise the family inherited from the cell's style is kept and only size and style
			// are applied.
			var textFontFamilyName = (textCell.StylePriority.UseFont) ? "Calibri" : textCell.Font.FontFamily.Name;
			textCell.Font = new System.Drawing.Font(textFontFamilyName, textFontSize, textFontStyle);

			if (entry.Type == CheckedReportEntryType.Subtitle) {
				textCell.Borders = this.Style.NoSubtitleBorder ? DevExpress.XtraPrinting.BorderSide.None : DevExpress.XtraPrinting.BorderSide.Right;
				textCell.BorderWidth = row.Table.BorderWidth;
			}

			if (row.Cells.Count > 1) {
				// Moves the text cell to the first position, so it is left of the check mark
				// columns.
				row.Cells.SetChildIndex(textCell, 0);
			}

			var checkMarkWidth = row.Cells.OfType<DevExpress.XtraReports.UI.XRTableCell>().Where(c => c.Name.Contains("_CheckMarkCell")).Sum(c => c.WidthF);
			// Example: a row width of 1899 with three check mark cells of 50.8 leaves 1746.6 for
			// the text.
			textCell.WidthF = row.WidthF - checkMarkWidth;

			// Non-breaking spaces are removed, and platform line breaks become '\n', the separator
			// that CreateTable counts for the height.
			textCell.Text = entry.Text.Replace("\u00A0"/*non breakable whitespace*/, string.Empty).Replace(System.Environment.NewLine, "\n");

			if (entry.Type == CheckedReportEntryType.Text) {
				textCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			}

			if (entry.Type == CheckedReportEntryType.Subtitle) {
				// With rotated headers the subtitle text sits at the bottom, level with the
				// bottom-aligned rotated column headers.
				textCell.TextAlignment = (isLegendRotated) ? DevExpress.XtraPrinting.TextAlignment.BottomLeft : DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
			}
		}

		/// <summary>
		/// Brings check mark columns 1 to 10 in line with the entry's count, sets fonts, rotation,
		/// widths, borders and colours. Subtitle rows set their own widths and Sentence rows copy
		/// them from the current subtitle; only Subtitle and Sentence entries are supported.
		/// </summary>
		private void CreateCheckMarkCells(DevExpress.XtraReports.UI.XtraReport report,
									  DevExpress.XtraReports.UI.XRTableRow row,
									  CheckedReportEntry entry, CheckedReportEntry subtitleEntry,
									  CheckedReportEntry previousEntry, CheckedReportEntry nextEntry,
									  CheckedReportStyle style, bool isLegendRotated) {
			var id = entry.Id.ToString("N");
			var entryType = System.Enum.GetName(typeof(CheckedReportEntryType), entry.Type);
			var checkMarkCount = entry.CheckMarkCount;

			var checkMarkCells = row.Cells.OfType<DevExpress.XtraReports.UI.XRTableCell>().Where(c => c.Name.Contains("_CheckMarkCell")).ToArray();

			for (int i = 1; i <= 10; i++) {
				var checkMarkCell = checkMarkCells.FirstOrDefault(c => c.Name.Contains("_CheckMarkCell" + i));

				// Columns beyond the count are removed, so lowering the count deletes columns on
				// the next save; at most 10 columns exist.
				if (i > checkMarkCount) {
					if (checkMarkCell != null) {
						row.Cells.Remove(checkMarkCell);
					}
					continue;
				}

				if (checkMarkCell == null) {
					checkMarkCell = new DevExpress.XtraReports.UI.XRTableCell {
						Name = entryType + "_CheckMarkCell" + i + "_" + id,
						Multiline = true,
						TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
					};
					row.Cells.Add(checkMarkCell);
				}

				var checkMarchSubtitleFontFamily = (string)AppConfig.GetValue("CheckedReportStyle.CheckMarkSubtitleFontFamily");
				var checkMarchOptionFontFamily = (string)AppConfig.GetValue("CheckedReportStyle.CheckMarkOptionFontFamily");
				// The sentence font is looked up in the application config, then in the report
				// parameter "CheckMarkFontName", then falls back to "Webdings"; subtitle headers
				// fall back to "Calibri".
				if (checkMarchOptionFontFamily == null) {
					checkMarchOptionFontFamily = report.Parameters.Cast<DevExpress.XtraReports.Parameters.Parameter>()
						.FirstOrDefault(p => p.Name == "CheckMarkFontName")?.Value.ToString();
				}

				string checkMarkFontFamilyName;
				switch (entry.Type) {
					case CheckedReportEntryType.Subtitle:
						checkMarkFontFamilyName = checkMarchSubtitleFontFamily ?? "Calibri";
						break;
					case CheckedReportEntryType.Sentence:
						checkMarkFontFamilyName = checkMarchOptionFontFamily ?? "Webdings";
						break;
					default:
						throw new NotSupportedException();	
				}

				// Both header and sentence cells use the sentence font size.
				var checkMarkFontSize = style.SentenceFontSize;
				var checkMarkFontStyle = style.CheckMarkFontStyle;

				var checkMarkFontFamilyNameName = (checkMarkCell.StylePriority.UseFont) ? checkMarkFontFamilyName : checkMarkCell.Font.FontFamily.Name;
				checkMarkCell.Font = new System.Drawing.Font(checkMarkFontFamilyNameName, checkMarkFontSize, checkMarkFontStyle);
				// Rotated cells move their padding from left and right to top and bottom, matching
				// the 90-degree text.
				checkMarkCell.Padding = (!isLegendRotated) ? new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0) : new DevExpress.XtraPrinting.PaddingInfo(0, 0, 3, 3);

				if (entry.Type == CheckedReportEntryType.Subtitle) {
					if (isLegendRotated) {
						((DevExpress.XtraReports.UI.XRLabel)checkMarkCell).Angle = 90;
						checkMarkCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.BottomCenter;
					}
					else {
						((DevExpress.XtraReports.UI.XRLabel)checkMarkCell).Angle = 0;
						checkMarkCell.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
					}
				}

				// True only when this row is the subtitle itself, because the loop in SyncRows
				// sets lastEntry to the entry before passing it.
				if (entry == subtitleEntry) {
					var checkMarkTextWidth = subtitleEntry.CheckMarkTexts[i - 1].WidthFTenthMm;
					// Without an explicit width the Tag is cleared so Load does not read the width
					// back, and a width is computed from the longest header. It is measured in
					// every cell font of the row, then 4 plus the conversion, at least 50.8.
					// Example: a conversion of 8 mm gives 4 + 81 = 85. Single-character headers or
					// rotated cells keep 50.8.
					if (!checkMarkTextWidth.HasValue) {
						checkMarkCell.Tag = null;
						var maxSizeCheckMark = subtitleEntry.CheckMarkTexts.OrderByDescending(t => t.Text.Length).FirstOrDefault();
						if (maxSizeCheckMark != null && maxSizeCheckMark.Text.Length > 1 && ((DevExpress.XtraReports.UI.XRLabel)checkMarkCell).Angle < 1) {
							System.Drawing.SizeF maxTextSize = default(System.Drawing.SizeF);
							using (var g = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle)) {
								foreach (DevExpress.XtraReports.UI.XRTableCell cell in row.Cells) {
									var textSize = g.MeasureString(maxSizeCheckMark.Text, cell.Font);
									if (maxTextSize.Width < textSize.Width) {
										maxTextSize = textSize;
									}
								}
							}
							var checkMarkTextSizeTenthMm = 4+ PixelToTenthMm(maxTextSize.Width);
							
							if (checkMarkTextSizeTenthMm < 50.8f) {
								checkMarkTextSizeTenthMm = 50.8f;
							}
							checkMarkTextWidth = checkMarkTextSizeTenthMm;
						}
					}
					else {
						// Marks an explicit width so Load reads it back into the check mark text.
						checkMarkCell.Tag = "FixedWidth";
					}
					checkMarkCell.WidthF = checkMarkTextWidth ?? 50.8f;
				}
				else if (subtitleEntry != null) {
					var fixedSubtitleCell = ((DevExpress.XtraReports.UI.XRTableRow)report.FindControl(string.Format("Subtitle_Row_{0:N}", subtitleEntry.Id), true))
						.Cells.OfType<DevExpress.XtraReports.UI.XRTableCell>().FirstOrDefault(c => c.Name.Contains("Subtitle_CheckMarkCell" + i + "_"));
					checkMarkCell.WidthF = fixedSubtitleCell == null ? 50.8f : fixedSubtitleCell.WidthF;
				}

				// Subtitle cells get a right border as column separators and a top border unless
				// they follow a Sentence. They get a bottom border when the block ends at the list
				// end, a Space or a PageBreak, and that bottom border is set even with
				// NoSubtitleBorder.
				if (entry.Type == CheckedReportEntryType.Subtitle) {
					checkMarkCell.Borders = this.Style.NoSubtitleBorder ? DevExpress.XtraPrinting.BorderSide.None : DevExpress.XtraPrinting.BorderSide.Right;
					checkMarkCell.BorderWidth = row.Table.BorderWidth;
					if (previousEntry == null || previousEntry.Type != CheckedReportEntryType.Sentence) {
						if (!this.Style.NoSubtitleBorder) {
							checkMarkCell.Borders |= DevExpress.XtraPrinting.BorderSide.Top;
						}
					}
					if (nextEntry == null || nextEntry.Type == CheckedReportEntryType.Space || nextEntry.Type == CheckedReportEntryType.PageBreak) {
						checkMarkCell.Borders |= DevExpress.XtraPrinting.BorderSide.Bottom;
					}

					// Indexes the texts by column number, which relies on the entry having at
					// least as many texts as its count, as Load guarantees by always building ten.
					checkMarkCell.Text = entry.CheckMarkTexts[i - 1].Text;
				}

				// Every row under a subtitle, the subtitle included, takes the subtitle's column
				// colour, with transparent when none is set; IsNoColorInHeader clears it again on
				// the header row only.
				if (subtitleEntry != null) {
					var checkMarkCellColor = subtitleEntry.CheckMarkTexts[i - 1].Color;
					checkMarkCell.BackColor = (checkMarkCellColor.HasValue) ? System.Drawing.Color.FromArgb(checkMarkCellColor.Value.A, checkMarkCellColor.Value.R, checkMarkCellColor.Value.G, checkMarkCellColor.Value.B) : System.Drawing.Color.Transparent;

					if (entry.Type == CheckedReportEntryType.Subtitle && this.Style.IsNoColorInHeader) {
						checkMarkCell.BackColor = System.Drawing.Color.Transparent;
					}
				}

				// Keeps column i at position i, leaving position 0 for the text cell that
				// CreateTextCell moves there afterwards.
				if (row.Cells.Count > i) {
					row.Cells.SetChildIndex(checkMarkCell, i);
				}
			}
		}

		/// <summary>
		/// Switches the template to another file and loads it; the result of Load is not passed on,
		/// so a failed load shows only as an empty Entries list.
		/// </summary>
		public void Reload(string path) {
			Jalbebex.Ttg.Engine.Diagnostics.Release.Require<Jalbebex.Ttg.Engine.IO.PathNotValidException>(Jalbebex.Ttg.Engine.IO.FileSystem.IsValidPath(path), null);
			this.Path = path;
			this.Title = System.IO.Path.GetFileNameWithoutExtension(path);
			this.Load();
		}

		/// <summary>
		/// Creates an entry with the style's check mark count and no check mark texts. It is
		/// inserted right after currentEntry, or appended when currentEntry is null or last.
		/// Example: with [A, B, C] and currentEntry B the new entry goes before C.
		/// </summary>
		public CheckedReportEntry AddEntry(string text, CheckedReportEntryType type, CheckedReportEntry currentEntry = null) {
			Jalbebex.Ttg.Engine.Diagnostics.Release.Validate<System.ArgumentNullException>(text != null, null);
			Jalbebex.Ttg.Engine.Diagnostics.Release.Validate<System.ComponentModel.InvalidEnumArgumentException>(Enum.IsDefined(typeof(CheckedReportEntryType), type), null);

			var entry = new CheckedReportEntry(text, this.Style.CheckMarkCount, new CheckMarkText[0], type, false);
			if (currentEntry == null) {
				this.Entries.Add(entry);
			}
			else {
				// When currentEntry is not in the list, IndexOf returns -1, so the new entry goes
				// to the front of a non-empty list.
				var index = this.Entries.IndexOf(currentEntry) + 1;
				if (index < this.Entries.Count) {
					this.Entries.Insert(index, entry);
				}
				else {
					this.Entries.Add(entry);
				}
			}
			
			return entry;
		}

		/// <summary>
		/// An unknown id is ignored and only the first matching entry is removed; its table or page
		/// break is deleted from the layout on the next Save.
		/// </summary>
		public void RemoveEntry(Guid id) {
			Jalbebex.Ttg.Engine.Diagnostics.Release.Validate<System.ArgumentException>(id != Guid.Empty, null);

			var entry = this.Entries.FirstOrDefault(e => e.Id == id);
			if (entry != null) {
				this.Entries.Remove(entry);
			}
		}
	}
}
