/*
 * Reads and writes Smithy layout documents as JSON and turns a document into a DevExpress
 * XtraReport with a single detail band. GenerateXtraReport resets the layout state, then walks the
 * detail section depth first and stacks each control at full width below the previous one by
 * advancing offsetY. Tables are filled row by row: each cell gets a width from its WidthType, and
 * widths are recorded under named groups that later cells can reuse. offsetY belongs to each
 * instance, while WidthGroups is static and shared by all instances; both are reset at the start
 * of every generation.
 */
using DevExpress.XtraReports.UI;
using Newtonsoft.Json;
using Jalbebex.Ttg.Smithy.Core;
using Jalbebex.Ttg.Smithy.Extensions;
using Jalbebex.Ttg.Smithy.Models;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Jalbebex.Ttg.Smithy.Services
{
    public sealed class SmithyService
    {
        /// <summary>
        /// Opens the file read-only, and the file stays open until the awaited load has finished.
        /// </summary>
        public async Task<SmithyDocument> LoadTemplateAsync(string path)
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
            {
                return await LoadTemplateAsync(stream);
            }
        }

        public async Task<SmithyDocument> LoadTemplateAsync(Stream stream)
        {
            // Disposing the reader also disposes the stream passed in by the caller.
            using (var reader = new StreamReader(stream))
            {
                return Load(await reader.ReadToEndAsync());
            }
        }

        public async Task SaveTemplateAsync(SmithyDocument document, string path)
        {
            using (var stream = File.Create(path))
            {
                await SaveTemplateAsync(document, stream);
            }
        }

        public async Task SaveTemplateAsync(SmithyDocument document, Stream stream)
        {
            // Disposing the writer flushes the JSON and disposes the caller's stream.
            using (var writer = new StreamWriter(stream))
            {
                var json = Save(document);
                await writer.WriteAsync(json);
            }
        }

        public XtraReport GenerateXtraReport(SmithyDocument document)
        {
            // Clears state left by an earlier generation, so layout starts at the top of the band
            // and old group widths do not carry into this report.
            offsetY = 0;
            WidthGroups.Clear();

            // A4 in tenths of a millimetre, so every width, height, margin and offset below is
            // measured in 0.1 mm.
            var report = new XtraReport
            {
                Name = GenerateName(document),
                PaperKind = System.Drawing.Printing.PaperKind.A4,
                ReportUnit = ReportUnit.TenthsOfAMillimeter,
                DisplayName = "Ankreuzzeugnis"
            };
            // The Margins constructor takes its values in the order left, right, top, bottom.
            report.Margins = new System.Drawing.Printing.Margins(
                document.LeftMargin, document.RightMargin, document.TopMargin, document.BottomMargin);

            // Reuses the detail band if the new report already has one; otherwise a new one is
            // added.
            var detailBand = report.Bands[BandKind.Detail];
            if (detailBand == null)
            {
                detailBand = new DetailBand();
                report.Bands.Add(detailBand);
            }

            // document.Detail and its Entities must be non-null. Each top-level entity gets the
            // printable width; for example, A4 at 2100 with margins of 100 on each side gives
            // 1900.
            foreach (var entity in document.Detail.Entities)
            {
                AddEntityToBand(entity, detailBand, report.PageWidth - report.Margins.Left - report.Margins.Right);
            }

            // After printing, re-measures the text of the selected label bricks with word-break
            // and centring flags. Depending on each brick's alignment, its height is then set from
            // the measured size plus the border width plus one.
            report.AfterPrint += (s, e) =>
            {
                foreach (var brick in report.PrintingSystem.Pages.SelectMany(p => p.GetBricks()
                    .Where(b => b is DevExpress.XtraPrinting.BrickContainer).Cast<DevExpress.XtraPrinting.BrickContainer>().SelectMany(c => c.Bricks.Where(b => b is DevExpress.XtraPrinting.NativeBricks.RowBrick)).Where(b => b is DevExpress.XtraPrinting.LabelBrick)))
                {
                    var label = (DevExpress.XtraPrinting.LabelBrick)brick;
                    var flags = System.Windows.Forms.TextFormatFlags.WordBreak | System.Windows.Forms.TextFormatFlags.VerticalCenter | System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter;
                    var textSize = System.Windows.Forms.TextRenderer.MeasureText(label.Text, label.Font, Size.Empty, flags);
                    switch (label.VertAlignment)
                    {
                        case DevExpress.Utils.VertAlignment.Bottom:
                        case DevExpress.Utils.VertAlignment.Top:
                            label.Height = textSize.Height + label.BorderWidth + 1;
                            break;
                        case DevExpress.Utils.VertAlignment.Default:
                            break;
                    }
                    switch (label.HorzAlignment)
                    {
                        case DevExpress.Utils.HorzAlignment.Near:
                        case DevExpress.Utils.HorzAlignment.Far:
                            label.Height = textSize.Width + label.BorderWidth + 1;
                            break;
                        case DevExpress.Utils.HorzAlignment.Default:
                            break;
                    }
                }
            };

            return report;
        }

        /// <summary>
        /// The name is the type name followed by the id as 32 hex digits without hyphens; a null Id
        /// leaves the suffix empty.
        /// </summary>
        public static string GenerateName(SmithyEntity entity)
        {
            return $"{entity.GetType().Name}_{entity.Id:N}";
        }

        /// <summary>
        /// Containers are flattened: their children go into the same band through recursion, so
        /// nesting changes only the order, not the position.
        /// </summary>
        private void AddEntityToBand(SmithyEntity entity, Band band, float detailWidth)
        {
            var container = entity as ISmithyContainer;
            if (container != null)
            {
                foreach (var e in container.Entities)
                {
                    AddEntityToBand(e, band, detailWidth);
                }
            }
            else
            {
                // A null result means the entity was a space, which has already advanced offsetY
                // inside CreateControlFromEntity, so no control is added.
                var control = CreateControlFromEntity(entity);
                if (control == null)
                {
                    return;
                }

                control.Name = GenerateName(entity);
                band.Controls.Add(control);
                // Each control starts at the left edge, spans the available width minus the tiny
                // Error, and sits at the current running offset.
                control.LeftF = 0;
                control.WidthF = detailWidth - Error;
                control.TopF = offsetY;

                var tableEntity = entity as SmithyTable;
                if (tableEntity != null)
                {
                    // The table must be filled before the offset advances, because filling is what
                    // sets the table's final height.
                    FillTableAndAdjustSize(control, tableEntity);
                }

                // The next entity starts below this one plus a Gap of 1. For example, a table at
                // offset 0 with height 120 moves the offset to 121.
                offsetY += control.HeightF + Gap;
            }
        }

        /// <summary>
        /// Builds a table's rows and cells, then sets the table height; controls that are not
        /// XRTable are left unchanged.
        /// </summary>
        private void FillTableAndAdjustSize(XRControl control, SmithyTable tableEntity)
        {
            var table = control as XRTable;
            if (table != null)
            {
                table.CanGrow = true;
                foreach (var rowEntity in tableEntity.Rows)
                {
                    // Rows and each row's Cells must be non-null. The cast works because
                    // CreateControlFromEntity returns an XRTableRow for a SmithyRow.
                    var row = (XRTableRow)CreateControlFromEntity(rowEntity);
                    control.Controls.Add(row);

                    // Each row starts with the full table width. Auto, fixed and shared cells
                    // subtract their widths from it, and ratio cells divide whatever is left.
                    var remainingWidth = table.WidthF;
                    var mapFieldableXRLabel = new Dictionary<XRControl, SmithyCell>();

                    foreach (var cellEntity in rowEntity.Cells)
                    {
                        var cell = CreateControlFromEntity(cellEntity);
                        row.Controls.Add(cell);
                        cell.Text = cellEntity.Text;
                        if (cellEntity.IsRotated)
                        {
                            ((XRTableCell)cell).Angle = 90;
                        }

                        // Auto uses the measured text width, and AutoRotated uses the measured
                        // text height. Fixed uses Width, or 50 when Width is null. Shared takes
                        // the width last recorded for its group, or 50 when the group has no entry
                        // yet.
                        switch (cellEntity.WidthType)
                        {
                            case SmithyWidthType.Auto:
                                cell.WidthF = CalculateCellWidth(cellEntity);
                                remainingWidth -= cell.WidthF;
                                break;
                            case SmithyWidthType.AutoRotated:
                                cell.WidthF = CalculateCellWidth(cellEntity, true);
                                remainingWidth -= cell.WidthF;
                                break;
                            case SmithyWidthType.Ratio:
                                // Ratio cells stay at width 0 until the other cells in the row
                                // have claimed their widths.
                                cell.WidthF = 0;
                                mapFieldableXRLabel.Add(cell, cellEntity);
                                break;
                            case SmithyWidthType.Fixed:
                                cell.WidthF = cellEntity.Width ?? DefaultWidth;
                                remainingWidth -= cell.WidthF;
                                break;
                            case SmithyWidthType.Shared:
                                // Shared cells need a non-null WidthGroup, because a Dictionary
                                // lookup throws on a null key.
                                cell.WidthF = WidthGroups.TryGetValue(cellEntity.WidthGroup, out float width)
                                    ? width
                                    : DefaultWidth;
                                remainingWidth -= cell.WidthF;
                                break;
                        }

                        // Every non-shared cell with a group name records its width and overwrites
                        // any earlier entry. A Shared cell therefore takes the width of the latest
                        // such cell, even one from an earlier table in the same report.
                        if (cellEntity.WidthGroup != null && cellEntity.WidthType != SmithyWidthType.Shared)
                        {
                            if (WidthGroups.ContainsKey(cellEntity.WidthGroup))
                            {
                                WidthGroups[cellEntity.WidthGroup] = cell.WidthF;
                            }
                            else
                            {
                                WidthGroups.Add(cellEntity.WidthGroup, cell.WidthF);
                            }
                        }
                    }

                    if (mapFieldableXRLabel.Count > 0)
                    {
                        // A null Width counts as weight 1. For example, with 400 units left, ratio
                        // cells of weights 1 and 3 get 100 and 300.
                        var relativeWidthSum = mapFieldableXRLabel.Sum(e => e.Value.Width ?? 1);
                        foreach (var kvp in mapFieldableXRLabel)
                        {
                            kvp.Key.WidthF = remainingWidth / relativeWidthSum * (kvp.Value.Width ?? 1);
                        }
                    }
                }

                // A row containing rotated cells takes the converted width of its widest rotated
                // text as its height; other rows keep their current height. The table height is
                // the sum of all row heights.
                var maxHeight = 0f;
                foreach (XRTableRow row in table.Rows)
                {
                    var rotatedCells = row.Cells.OfType<XRTableCell>().Where(c => c.Angle > 0).ToArray();
                    if (rotatedCells.Length > 0)
                    {
                        var maxTextSize = new SizeF();
                        // A screen Graphics (window handle zero) is used only for measuring, so
                        // text sizes come out in screen pixels.
                        using (var graphics = Graphics.FromHwnd(System.IntPtr.Zero))
                        {
                            foreach (var cell in rotatedCells)
                            {
                                var textSize = graphics.MeasureString(cell.Text, cell.Font);
                                if (maxTextSize.Width < textSize.Width)
                                {
                                    maxTextSize = textSize;
                                }
                            }
                        }
                        row.HeightF = PixelToTenthMm(maxTextSize.Width);
                    }
                    maxHeight += row.HeightF;
                }
                table.HeightF = maxHeight;
            }
        }

        /// <summary>
        /// Measures the cell text on the screen. Rotated text runs vertically, so its height is
        /// used as the cell width. The result is in 0.1 mm plus Gap.
        /// </summary>
        private static float CalculateCellWidth(SmithyCell cellEntity, bool isRotated = false)
        {
            using (var graphics = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                var textSize = graphics.MeasureString(cellEntity.Text, cellEntity.Font);
                return PixelToTenthMm(isRotated ? textSize.Height : textSize.Width);
            }
        }

        public static float PixelToTenthMm(float pixel)
        {
            // Converts pixels to millimetres, multiplies by ten and adds Gap. For example, if 96
            // pixels convert to 25.4 mm, the result is 254 + 1 = 255.
            return DevExpress.XtraPrinting.GraphicsUnitConverter.Convert(pixel, GraphicsUnit.Pixel, GraphicsUnit.Millimeter) * 10F + Gap;
        }

        /// <summary>
        /// Creates a new named report control for the entity's type. A space advances offsetY and
        /// returns null; any other unsupported type throws NotSupportedException.
        /// </summary>
        private XRControl CreateControlFromEntity(SmithyEntity entity)
        {
            var spaceEntity = entity as SmithySpace;
            if (spaceEntity != null)
            {
                offsetY += spaceEntity.Value ?? 0;
                return null;
            }

            var labelEntity = entity as SmithyLabel;
            if (labelEntity != null)
            {
                // Alignment is mapped by enum name, so every ContentAlignment name used, such as
                // MiddleCenter, must also exist in TextAlignment, or Enum.Parse throws.
                return new XRLabel
                {
                    Name = GenerateName(entity),
                    Text = labelEntity.Text ?? string.Empty,
                    ForeColor = labelEntity.Foreground,
                    BackColor = labelEntity.Background,
                    TextAlignment = (DevExpress.XtraPrinting.TextAlignment)System.Enum.Parse(typeof(DevExpress.XtraPrinting.TextAlignment), labelEntity.ContentAlignment.ToString()),
                    Font = labelEntity.Font,
                    CanGrow = true,
                    Multiline = true,
                    WordWrap = true
                };
            }

            var cellEntity = entity as SmithyCell;
            if (cellEntity != null)
            {
                // A null BorderWidth becomes 0, and Padding is copied as given. Text, width and
                // rotation are set later by FillTableAndAdjustSize.
                return new XRTableCell
                {
                    Name = GenerateName(entity),
                    ForeColor = cellEntity.Foreground,
                    BackColor = cellEntity.Background,
                    BorderColor = cellEntity.BorderColor,
                    BorderWidth = cellEntity.BorderWidth ?? 0,
                    Borders = cellEntity.Borders,
                    TextAlignment = (DevExpress.XtraPrinting.TextAlignment)System.Enum.Parse(typeof(DevExpress.XtraPrinting.TextAlignment), cellEntity.ContentAlignment.ToString()),
                    Padding = cellEntity.Padding,
                    Font = cellEntity.Font,
                    CanGrow = true,
                    Multiline = true,
                    WordWrap = true
                };
            }

            if (entity is SmithyRow)
            {
                return new XRTableRow
                {
                    Name = GenerateName(entity),
                    CanGrow = true,
                    WordWrap = true
                };
            }

            if (entity is SmithyTable)
            {
                return new XRTable()
                {
                    Name = GenerateName(entity),
                    CanGrow = true,
                    WordWrap = true
                };
            }

            throw new System.NotSupportedException("The type of the specified entity is not supported.");
        }

        private static SmithyDocument Load(string json)
        {
            // TypeNameHandling.Auto reads the $type entries that mark values whose runtime type
            // differs from the declared type. This is how a section's Entities list gets its
            // labels, tables and spaces back as the right types.
            return JsonConvert.DeserializeObject<SmithyDocument>(json, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto });
        }

        private static string Save(SmithyDocument document)
        {
            // Uses the same type-name settings as Load, so a saved file loads back with the same
            // entity types.
            return JsonConvert.SerializeObject(document, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto });
        }

        /// <summary>
        /// Error keeps controls just under the available width. Gap separates stacked controls and
        /// is also added to every measured width.
        /// </summary>
        private const float Error = 0.001f;
        private const float Gap = 1;
        private const float Space = 20;
        private const float DefaultWidth = 50;
        /// <summary>
        /// Static, so group widths are shared by every SmithyService instance; GenerateXtraReport
        /// clears them at the start of each report.
        /// </summary>
        private static readonly Dictionary<string, float> WidthGroups = new Dictionary<string, float>();

        /// <summary>
        /// Running top position in the detail band; placed controls and spaces advance it.
        /// </summary>
        private float offsetY;
    }
}
