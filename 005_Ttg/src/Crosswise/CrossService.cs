/*
 * Loads and saves templates as JSON and turns them into printable report documents, and also opens
 * the modal template editor. Path overloads open the file and hand the stream to the stream
 * overloads. Those read or write the whole text and go through the private Load and Save helpers.
 * JSON carries embedded type names, so Load first checks every "$type" entry against the template
 * types. CreateSmithyDocument maps each entity to report labels, tables and spacers, filling gaps
 * from freshly loaded report style settings. ShowEditorAsync builds a view-model tree, shows the
 * editor, and afterwards asks whether to save if the template or any nested entity changed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalbebex.Ttg.Crosswise.Models;
using Jalbebex.Ttg.Crosswise.ViewModels;
using Jalbebex.Ttg.Crosswise.Views;
using Jalbebex.Ttg.Engine.UI;
using Jalbebex.Ttg.Framework;
using Jalbebex.Ttg.Smithy.Core;
using Jalbebex.Ttg.Smithy.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Jalbebex.Ttg.Crosswise
{
    /// <summary>
    /// Has no fields. Each method works only from its arguments and from the files, streams or
    /// settings it opens itself.
    /// </summary>
    public sealed class CrossService
    {
        public async Task<CrossTemplate> LoadTemplateAsync(string path)
        {
            // FileShare.ReadWrite lets the template be read while another handle has the file open
            // for reading or writing.
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return await LoadTemplateAsync(stream);
            }
        }

        public async Task<CrossTemplate> LoadTemplateAsync(Stream stream)
        {
            // The whole stream is read as text before parsing. Disposing the StreamReader also
            // closes the caller's stream, so it cannot be reused afterwards.
            using (var reader = new StreamReader(stream))
            {
                return Load(await reader.ReadToEndAsync());
            }
        }

        public CrossTemplate LoadTemplate(string path)
        {
            // Synchronous twin of the path overload above: it uses the same sharing mode and hands
            // the stream to the synchronous stream overload.
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return LoadTemplate(stream);
            }
        }

        public CrossTemplate LoadTemplate(Stream stream)
        {
            // Disposing the reader closes the passed stream, as in the async overload.
            using (var reader = new StreamReader(stream))
            {
                return Load(reader.ReadToEnd());
            }
        }

        public async Task SaveTemplateAsync(CrossTemplate template, string path)
        {
            // File.Create truncates an existing file or creates a new one before any JSON has been
            // produced. If serialization then throws, the file is left empty.
            using (var stream = File.Create(path))
            {
                await SaveTemplateAsync(template, stream);
            }
        }

        public async Task SaveTemplateAsync(CrossTemplate template, Stream stream)
        {
            using (var writer = new StreamWriter(stream))
            {
                // The complete JSON string is built in memory before the first write. A
                // serialization error therefore writes nothing to the stream.
                var json = Save(template);

                await writer.WriteAsync(json);
            }
        }

        public void SaveTemplate(CrossTemplate template, string path)
        {
            // Same truncate-then-write order as the async path overload.
            using (var stream = File.Create(path))
            {
                SaveTemplate(template, stream);
            }
        }

        public void SaveTemplate(CrossTemplate template, Stream stream)
        {
            using (var writer = new StreamWriter(stream))
            {
                // Disposing the writer flushes the text and closes the caller's stream.
                var json = Save(template);

                writer.Write(json);
            }
        }

        public SmithyDocument CreateSmithyDocument(CrossTemplate template)
        {
            // Margins are copied one to one. Every entity ends up in a single Detail section, in
            // the template's order.
            var document = new SmithyDocument();

            document.LeftMargin = template.LeftMargin;
            document.TopMargin = template.TopMargin;
            document.RightMargin = template.RightMargin;
            document.BottomMargin = template.BottomMargin;

            var section = new SmithySection()
            {
                Entities = new System.Collections.ObjectModel.Collection<SmithyEntity>()
            };

            // Loaded once per document. It supplies default font sizes and styles, the border
            // width, and the rotation and border flags used below.
            var settings = new CheckedReportStyle();

            settings.Load();

            foreach (var entity in template.Entities)
            {
                switch (entity)
                {
                    case CrossTitle title:

                        // These locals are declared in the first case but reused by the later
                        // cases, because all sections of a switch share one scope. Each case
                        // resets them before use.
                        var bold = false;
                        var italic = false;
                        var underline = false;
                        var fontStyle = FontStyle.Regular;

                        // The three flags add up to one style, e.g. bold true and italic null give
                        // Bold only. Only when none is set does the configured title style replace
                        // it, so plain Regular cannot be forced while the setting says otherwise.
                        if (title.IsFontStyleBold == true)
                        {
                            fontStyle |= FontStyle.Bold;
                            bold = true;
                        }

                        if (title.IsFontStyleItalic == true)
                        {
                            fontStyle |= FontStyle.Italic;
                            italic = true;
                        }

                        if (title.IsFontStyleUnderline == true)
                        {
                            fontStyle |= FontStyle.Underline;
                            underline = true;
                        }

                        if (bold == false && italic == false && underline == false)
                        {
                            fontStyle = settings.TitleFontStyle;
                        }

                        // Colours are rebuilt from their A, R, G and B parts. A missing background
                        // becomes transparent and a missing foreground black. A missing family
                        // falls back to "Calibri" and a missing size to the configured title size.
                        var label = new SmithyLabel()
                        {
                            Id = title.Id,
                            Text = title.Text,
                            Background = title.Background != null ? System.Drawing.Color.FromArgb(title.Background.Value.A, title.Background.Value.R, title.Background.Value.G, title.Background.Value.B) : Color.Transparent ,
                            Foreground = title.Foreground != null ? System.Drawing.Color.FromArgb(title.Foreground.Value.A, title.Foreground.Value.R, title.Foreground.Value.G, title.Foreground.Value.B) : System.Drawing.Color.Black,
                            ContentAlignment = title.ContentAlignment ?? System.Drawing.ContentAlignment.MiddleLeft,
                            Font = new Font(title.FontFamily?.Source ?? "Calibri", title.FontSize ?? settings.TitleFontSize, fontStyle)
                        };

                        section.Entities.Add(label);

                        // A spacer follows the label only when MarginBottom is set, and its value
                        // is passed through unchanged.
                        if (title.MarginBottom != null)
                        {
                            section.Entities.Add(new SmithySpace()
                            {
                                Value = title.MarginBottom
                            });
                        }

                        break;

                    case CrossSubtitle subtitle:

                        bold = false;
                        italic = false;
                        underline = false;
                        fontStyle = FontStyle.Regular;

                        if (subtitle.IsFontStyleBold == true)
                        {
                            fontStyle |= FontStyle.Bold;
                            bold = true;
                        }

                        if (subtitle.IsFontStyleItalic == true)
                        {
                            fontStyle |= FontStyle.Italic;
                            italic = true;
                        }

                        if (subtitle.IsFontStyleUnderline == true)
                        {
                            fontStyle |= FontStyle.Underline;
                            underline = true;
                        }

                        if (bold == false && italic == false && underline == false)
                        {
                            fontStyle = settings.SubtitleFontStyle;
                        }

                        // A subtitle becomes a grid. The header row holds the subtitle text plus
                        // one cell per legend, and every sentence row holds the sentence text plus
                        // one empty cell per legend. The new Guid keys the width groups of this
                        // table only.
                        var table = new SmithyTable()
                        {
                            Id = Guid.NewGuid(),
                            Rows = new System.Collections.ObjectModel.Collection<SmithyRow>()
                        };

                        var row = new SmithyRow()
                        {
                            Id = subtitle.Id,
                            Cells = new System.Collections.ObjectModel.Collection<SmithyCell>()
                        };

                        // The leading header cell gets no borders and a ratio width, unlike the
                        // legend cells beside it.
                        var cell = new SmithyCell()
                        {
                            Text = subtitle.Text,
                            Background = subtitle.Background != null ? Color.FromArgb(subtitle.Background.Value.A, subtitle.Background.Value.R, subtitle.Background.Value.G, subtitle.Background.Value.B) : System.Drawing.Color.Transparent,
                            Foreground = subtitle.Foreground != null ? Color.FromArgb(subtitle.Foreground.Value.A, subtitle.Foreground.Value.R, subtitle.Foreground.Value.G, subtitle.Foreground.Value.B) : System.Drawing.Color.Black,
                            ContentAlignment = subtitle.ContentAlignment ?? System.Drawing.ContentAlignment.MiddleLeft,
                            Font = new Font(subtitle.FontFamily?.Source ?? "Calibri", subtitle.FontSize ?? settings.SubtitleFontSize, fontStyle),
                            WidthType = SmithyWidthType.Ratio,
                            Padding = new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0)
                        };

                        row.Cells.Add(cell);

                        // Keeps the leading header cell, because cell is reassigned in the loops
                        // below and its alignment may still need changing after the legend loop.
                        var subtitleCell = cell;

                        // Counts legends from 1 to build per-column width group keys.
                        var number = 0;

                        foreach (var legend in subtitle.Legend)
                        {
                            bold = false;
                            italic = false;
                            underline = false;
                            fontStyle = FontStyle.Regular;

                            if (legend.IsFontStyleBold == true)
                            {
                                fontStyle |= FontStyle.Bold;
                                bold = true;
                            }

                            if (legend.IsFontStyleItalic == true)
                            {
                                fontStyle |= FontStyle.Italic;
                                italic = true;
                            }

                            if (legend.IsFontStyleUnderline == true)
                            {
                                fontStyle |= FontStyle.Underline;
                                underline = true;
                            }

                            if (bold == false && italic == false && underline == false)
                            {
                                fontStyle = settings.SubtitleFontStyle;
                            }

                            number++;

                            // `??` binds looser than `&&`, so an explicit IsRotated always wins.
                            // Otherwise a header is rotated only when its text has more than one
                            // character and the setting allows it. With IsRotated null and
                            // rotation allowed, "AB" gives true, while "A" or null text gives
                            // false.
                            var isRotated = legend.IsRotated ?? legend.Text?.Length > 1 && settings.AllowRotateSubtitleHeader == true;

                            // WidthGroup joins the table Guid and the column number, so the second
                            // legend gets the Guid text followed by "2". The data cells of that
                            // column use the same key. Rotated headers are sized by ratio, aligned
                            // bottom-centre and padded top and bottom instead of left and right.
                            cell = new SmithyCell()
                            {
                                Text = legend.Text,
                                Background = legend.Background != null ? Color.FromArgb(legend.Background.Value.A, legend.Background.Value.R, legend.Background.Value.G, legend.Background.Value.B) : Color.Transparent,
                                Foreground = legend.Foreground != null ? Color.FromArgb(legend.Foreground.Value.A, legend.Foreground.Value.R, legend.Foreground.Value.G, legend.Foreground.Value.B) : Color.Black,                                
                                Font = new Font(legend.FontFamily?.Source ?? "Calibri", legend.FontSize ?? settings.SubtitleFontSize, fontStyle),
                                WidthType = isRotated == true ? SmithyWidthType.Ratio : SmithyWidthType.Shared,
                                WidthGroup = table.Id.ToString() + number.ToString(),
                                IsRotated = isRotated,
                                BorderWidth = settings.BorderWidth,
                                Borders = settings.NoSubtitleBorder == true ? DevExpress.XtraPrinting.BorderSide.None : DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right,
                                ContentAlignment = isRotated == true ? System.Drawing.ContentAlignment.BottomCenter : System.Drawing.ContentAlignment.MiddleCenter,
                                Padding = isRotated == true ? new DevExpress.XtraPrinting.PaddingInfo(0, 0, 3, 3) : new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0)
                            };

                            row.Cells.Add(cell);
                        }

                        // Once any header cell is rotated, the subtitle text moves to the bottom,
                        // matching the bottom alignment of the rotated cells.
                        if (row.Cells.Any(c => c.IsRotated == true))
                        {
                            subtitleCell.ContentAlignment = System.Drawing.ContentAlignment.BottomLeft;
                        }

                        table.Rows.Add(row);

                        // Each sentence adds one row. Its style flags are resolved like the
                        // others, falling back to the configured sentence style.
                        foreach (var sentence in subtitle.Sentences)
                        {
                            bold = false;
                            italic = false;
                            underline = false;
                            fontStyle = FontStyle.Regular;

                            if (sentence.IsFontStyleBold == true)
                            {
                                fontStyle |= FontStyle.Bold;
                                bold = true;
                            }

                            if (sentence.IsFontStyleItalic == true)
                            {
                                fontStyle |= FontStyle.Italic;
                                italic = true;
                            }

                            if (sentence.IsFontStyleUnderline == true)
                            {
                                fontStyle |= FontStyle.Underline;
                                underline = true;
                            }

                            if (bold == false && italic == false && underline == false)
                            {
                                fontStyle = settings.SentenceFontStyle;
                            }

                            row = new SmithyRow()
                            {
                                Id = sentence.Id,
                                Cells = new System.Collections.ObjectModel.Collection<SmithyCell>()
                            };

                            // Sentence text cells carry only left and top borders. The
                            // neighbouring legend cell supplies the right-hand line.
                            cell = new SmithyCell()
                            {
                                Text = sentence.Text,
                                Background = sentence.Background != null ? Color.FromArgb(sentence.Background.Value.A, sentence.Background.Value.R, sentence.Background.Value.G, sentence.Background.Value.B) : Color.Transparent,
                                Foreground = sentence.Foreground != null ? Color.FromArgb(sentence.Foreground.Value.A, sentence.Foreground.Value.R, sentence.Foreground.Value.G, sentence.Foreground.Value.B) : Color.Black,
                                ContentAlignment = sentence.ContentAlignment ?? System.Drawing.ContentAlignment.MiddleLeft,
                                Font = new Font(sentence.FontFamily?.Source ?? "Calibri", sentence.FontSize ?? settings.SentenceFontSize, fontStyle),
                                WidthType = SmithyWidthType.Ratio,
                                BorderWidth = settings.BorderWidth,
                                Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top,
                                Padding = new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0)
                            };

                            // Without legend columns nothing follows the text cell, so it needs
                            // its own right border to close the row.
                            if (subtitle.Legend.Count == 0)
                            {
                                cell.Borders |= DevExpress.XtraPrinting.BorderSide.Right;
                            }

                            row.Cells.Add(cell);

                            // Restarts at 1 for every row, so the n-th empty cell joins the same
                            // width group as the n-th header cell.
                            number = 0;

                            foreach (var legend in subtitle.Legend)
                            {
                                number++;

                                // The empty marker cells take their colours from the legend column
                                // but their size and style from the sentence. The family falls
                                // back to "Webdings" here, not "Calibri".
                                cell = new SmithyCell()
                                {
                                    Text = String.Empty,
                                    Background = legend.Background != null ? Color.FromArgb(legend.Background.Value.A, legend.Background.Value.R, legend.Background.Value.G, legend.Background.Value.B) : Color.Transparent,
                                    Foreground = legend.Foreground != null ? Color.FromArgb(legend.Foreground.Value.A, legend.Foreground.Value.R, legend.Foreground.Value.G, legend.Foreground.Value.B) : Color.Black,
                                    Font = new Font(sentence.FontFamily?.Source ?? "Webdings", sentence.FontSize ?? settings.SentenceFontSize, fontStyle),
                                    WidthType = SmithyWidthType.Shared,
                                    WidthGroup = table.Id.ToString() + number.ToString(),
                                    BorderWidth = settings.BorderWidth,
                                    Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right,
                                    Padding = new DevExpress.XtraPrinting.PaddingInfo(3, 3, 0, 0)
                                };

                                row.Cells.Add(cell);
                            }

                            table.Rows.Add(row);
                        }

                        // The header row was added above, so there is at least one row. The bottom
                        // border goes on every cell of the last row, which is the last sentence
                        // row, or the header when there are no sentences.
                        if (table.Rows.Count > 0)
                        {
                            foreach (var c in table.Rows.Last().Cells)
                            {
                                c.Borders |= DevExpress.XtraPrinting.BorderSide.Bottom;
                            }
                        }

                        section.Entities.Add(table);

                        if (subtitle.MarginBottom != null)
                        {
                            section.Entities.Add(new SmithySpace()
                            {
                                Value = subtitle.MarginBottom
                            });
                        }

                        break;

                    case CrossText text:

                        bold = false;
                        italic = false;
                        underline = false;
                        fontStyle = FontStyle.Regular;

                        if (text.IsFontStyleBold == true)
                        {
                            fontStyle |= FontStyle.Bold;
                            bold = true;
                        }

                        if (text.IsFontStyleItalic == true)
                        {
                            fontStyle |= FontStyle.Italic;
                            italic = true;
                        }

                        if (text.IsFontStyleUnderline == true)
                        {
                            fontStyle |= FontStyle.Underline;
                            underline = true;
                        }

                        if (bold == false && italic == false && underline == false)
                        {
                            fontStyle = settings.TextFontStyle;
                        }

                        label = new SmithyLabel()
                        {
                            Id = text.Id,
                            Text = text.Text,
                            Background = text.Background != null ? Color.FromArgb(text.Background.Value.A, text.Background.Value.R, text.Background.Value.G, text.Background.Value.B) : Color.Transparent,
                            Foreground = text.Foreground != null ? Color.FromArgb(text.Foreground.Value.A, text.Foreground.Value.R, text.Foreground.Value.G, text.Foreground.Value.B) : Color.Black,
                            ContentAlignment = text.ContentAlignment ?? System.Drawing.ContentAlignment.MiddleLeft,
                            Font = new Font(text.FontFamily?.Source ?? "Calibri", text.FontSize ?? settings.TextFontSize, fontStyle)
                        };

                        section.Entities.Add(label);

                        if (text.MarginBottom != null)
                        {
                            section.Entities.Add(new SmithySpace()
                            {
                                Value = text.MarginBottom
                            });
                        }

                        break;

                    // Any other entity type at the top level, including a bare sentence or legend,
                    // stops the whole conversion.
                    default: throw new NotSupportedException();
                }
            }

            // The section is attached only after every entity has been converted, so an
            // unsupported entity leaves no partial document.
            document.Detail = section;

            return document;
        }

        public async Task ShowEditorAsync(CrossTemplate template, string templatePath)
        {
            // The path goes to the template view model, which uses it when SaveCommand runs.
            var templateViewModel = new CrossTemplateViewModel(template, templatePath);

            // CreateViewModels is lazy, so the models are only built while this loop enumerates
            // them.
            var viewModels = CreateViewModels(template.Entities);

            foreach (var viewModel in viewModels)
            {
                templateViewModel.AddEntity(viewModel);
            }

            var editorViewModel = new CrossEditorViewModel(templateViewModel);

            var editorView = new CrossEditorView
            {
                Owner = MainWindow.Instance
            };

            // Clearing here, after the entities are added and before the dialog opens, makes
            // HasChanged below reflect only what happened while the editor was open.
            templateViewModel.ClearHasChanged();

            editorView.DataContext = editorViewModel;

            // ShowDialog blocks until the window closes, so everything below runs after editing
            // has finished.
            editorView.ShowDialog();

            // `||` short-circuits, so the recursive entity walk runs only when the template itself
            // reports no change.
            if (templateViewModel.HasChanged || HasEntityChanged(templateViewModel.Entities) == true)
            {
                // Only an explicit "Speichern" answer, which returns true, triggers the save. Any
                // other answer skips it.
                if (Dialog.ShowQuestion("Möchten Sie die Änderungen an der Vorlage speichern?", null, "Speichern", "Nicht speichern") == true)
                {
                    templateViewModel.SaveCommand.Execute(null);
                }
            }

            // Close is called after ShowDialog has already returned.
            editorView.Close();
        }

        /// <summary>
        /// Iterator that yields one view model per model. ToArray snapshots the input first, so the
        /// loop walks a fixed copy even if the source collection changes while the iterator is
        /// suspended. Subtitles recurse into their sentences and legend. OfType keeps only the
        /// expected child view models, so a non-sentence inside Sentences is built and then
        /// dropped. Unknown models throw NotSupportedException when enumeration reaches them.
        /// </summary>
        private IEnumerable<CrossEntityViewModel> CreateViewModels(IEnumerable<CrossEntity> models)
        {
            foreach (var model in models.ToArray())
            {
                switch (model)
                {
                    case CrossTitle title:

                        var titleViewModel = new CrossTitleViewModel(title);

                        yield return titleViewModel;

                        break;

                    case CrossSubtitle subtitle:

                        var subtitleViewModel = new CrossSubtitleViewModel(subtitle);

                        var sentenceViewModels = CreateViewModels(subtitle.Sentences).OfType<CrossSentenceViewModel>();

                        foreach (var childViewModel in sentenceViewModels)
                        {
                            subtitleViewModel.AddSentence(childViewModel);
                        }

                        var legendViewModels = CreateViewModels(subtitle.Legend).OfType<CrossLegendViewModel>();

                        foreach (var legendViewModel in legendViewModels)
                        {
                            subtitleViewModel.AddLegend(legendViewModel);
                        }

                        yield return subtitleViewModel;

                        break;

                    case CrossSentence sentence:

                        var sentenceViewModel = new CrossSentenceViewModel(sentence);

                        yield return sentenceViewModel;

                        break;

                    case CrossLegend legend:

                        yield return new CrossLegendViewModel(legend);

                        break;

                    case CrossText text:

                        yield return new CrossTextViewModel(text);

                        break;

                    default: throw new NotSupportedException("Unknown model type.");
                }
            }
        }

        /// <summary>
        /// Depth-first and stops at the first changed entity. A subtitle's children are only
        /// inspected when the subtitle itself reports no change. An empty sequence gives false.
        /// </summary>
        internal static bool HasEntityChanged(IEnumerable<CrossEntityViewModel> entities)
        {
            foreach (var entity in entities)
            {
                if (entity.HasChanged == true)
                {
                    return true;
                }
                else if (entity is CrossSubtitleViewModel subtitle)
                {
                    if (HasEntityChanged(subtitle.Legend) == true || HasEntityChanged(subtitle.Sentences) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the JSON once before deserialization, and malformed JSON throws from JToken.Parse
        /// here. Blank text or a top-level scalar skips the check and is left to the deserializer.
        /// Every "$type" property at any depth must hold a string naming an accepted type.
        /// Otherwise JsonSerializationException is thrown, with an empty name in the message when
        /// the value was not a string.
        /// </summary>
        private static void EnsureTemplateTypes(string json)
        {
            if (String.IsNullOrWhiteSpace(json) || !(JToken.Parse(json) is JContainer container))
            {
                return;
            }

            foreach (var property in container.DescendantsAndSelf().OfType<JProperty>().Where(p => p.Name == "$type"))
            {
                var typeName = property.Value.Type == JTokenType.String ? (string)property.Value : null;

                if (typeName == null || !IsTemplateType(typeName))
                {
                    throw new JsonSerializationException($"Type '{typeName}' is not supported in templates.");
                }
            }
        }

        private static bool IsTemplateType(string typeName)
        {
            // An assembly-qualified name is cut at its first comma. In "Ns.CrossTitle, Asm,
            // Culture=neutral" the name is "Ns.CrossTitle" and the assembly "Asm". Only the first
            // part after the comma is kept, so version, culture and key are ignored.
            var separator = typeName.IndexOf(',');
            var name = (separator < 0 ? typeName : typeName.Substring(0, separator)).Trim();
            var assemblyName = separator < 0 ? null : typeName.Substring(separator + 1).Split(',')[0].Trim();

            // The name is looked up first in the assembly of CrossEntity, then in that of
            // CrossTemplate. With throwOnError false, an unknown name yields null rather than an
            // exception.
            var type = typeof(CrossEntity).Assembly.GetType(name, false) ?? typeof(CrossTemplate).Assembly.GetType(name, false);

            // Accepts only CrossEntity subtypes or CrossTemplate itself. When an assembly was
            // named, it must equal the type's actual assembly simple name, ignoring case.
            return type != null
                && (typeof(CrossEntity).IsAssignableFrom(type) || type == typeof(CrossTemplate))
                && (assemblyName == null || String.Equals(assemblyName, type.Assembly.GetName().Name, StringComparison.OrdinalIgnoreCase));
        }

        private static CrossTemplate Load(string json)
        {
            // Must run before DeserializeObject, because TypeNameHandling.Auto creates whatever
            // types the "$type" entries name.
            EnsureTemplateTypes(json);

            // Auto reads "$type" where an object's runtime type differs from the declared one,
            // such as a title held in a list of entities. That is how the concrete entity classes
            // come back.
            return JsonConvert.DeserializeObject<CrossTemplate>(json, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto
            });
        }

        private static string Save(CrossTemplate template)
        {
            // Uses the same Auto setting as Load, so each entity stored under a base-typed member
            // gets a "$type" entry and the output round-trips through Load.
            return JsonConvert.SerializeObject(template, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto
            });
        }
    }
}
