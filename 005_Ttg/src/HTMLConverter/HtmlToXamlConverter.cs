/*
 * Turns a small HTML subset into the XAML of a WPF FlowDocument or Section by matching tags with a
 * regex and keeping a stack of open elements, each keyed by its tag name. Text between tags
 * becomes Run elements. The p and table tags attach to the nearest block container, while br and
 * text go to an inline parent. When text lands directly in a block container, InlineParent pushes
 * an unnamed Paragraph. Closing tags pop back to the matching name, and unknown tags are dropped
 * while their text is kept.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HTMLConverter
{
    /// <summary>
    /// Wandelt einfaches HTML (p, br, table/tr/td, font mit face und size, span mit color) in XAML eines FlowDocuments um.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        /// <summary>
        /// Group 1 is the slash of a closing tag, 2 the name, 3 the attribute text and 4 the slash
        /// of a self-closing tag; markup such as &lt;!-- or &lt;!DOCTYPE does not match and stays
        /// in the text.
        /// </summary>
        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z]+)([^>]*?)(/?)>");
        /// <summary>
        /// Only double-quoted values are read; single-quoted or unquoted attributes are skipped.
        /// </summary>
        private static readonly Regex Attribute = new Regex(@"([a-zA-Z-]+)\s*=\s*""([^""]*)""");
        /// <summary>
        /// Indexed by the HTML size 1 to 7 minus one, so size="3" gives 16.
        /// </summary>
        private static readonly double[] FontSizes = { 10, 13, 16, 18, 24, 32, 48 };

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var root = new XElement(Presentation + (asFlowDocument ? "FlowDocument" : "Section"));
            var stack = new Stack<KeyValuePair<string, XElement>>();
            // The root carries an empty key, which no matched tag name can equal, so Close never
            // pops it.
            stack.Push(new KeyValuePair<string, XElement>(string.Empty, root));

            int position = 0;
            // Null input is treated as empty and yields just the root element.
            foreach (Match match in Tag.Matches(htmlString ?? string.Empty))
            {
                AddText(stack, htmlString.Substring(position, match.Index - position));
                position = match.Index + match.Length;

                string name = match.Groups[2].Value.ToLowerInvariant();
                if (match.Groups[1].Value == "/")
                {
                    Close(stack, name);
                    continue;
                }

                // A repeated attribute keeps its last value.
                var attributes = new Dictionary<string, string>();
                foreach (Match attribute in Attribute.Matches(match.Groups[3].Value))
                    attributes[attribute.Groups[1].Value.ToLowerInvariant()] = attribute.Groups[2].Value;

                XElement element = Open(stack, name, attributes);
                // Only elements that stay open are pushed: br returns null, and a self-closing tag
                // such as <p/> adds its element without opening it.
                if (element != null && match.Groups[4].Value != "/")
                    stack.Push(new KeyValuePair<string, XElement>(name, element));
            }
            AddText(stack, htmlString == null ? string.Empty : htmlString.Substring(position));

            // No indentation is added, so no whitespace appears between elements in the output.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Open(Stack<KeyValuePair<string, XElement>> stack, string name, IDictionary<string, string> attributes)
        {
            switch (name)
            {
                case "br":
                    // In a block container the LineBreak goes into a new implicit Paragraph.
                    InlineParent(stack).Add(new XElement(Presentation + "LineBreak"));
                    return null;
                case "p":
                    // BlockParent first pops an open paragraph, so "<p>a<p>b" gives two sibling
                    // paragraphs and a later </p> closes the second one.
                    return Add(BlockParent(stack), new XElement(Presentation + "Paragraph"));
                case "table":
                    XElement table = Add(BlockParent(stack), new XElement(Presentation + "Table"));
                    // The row group is returned and pushed under the key "table", so rows go into
                    // it and </table> pops it.
                    return Add(table, new XElement(Presentation + "TableRowGroup"));
                case "tr":
                    // tr and td attach to whatever is on top of the stack without checking its
                    // kind.
                    return Add(stack.Peek().Value, new XElement(Presentation + "TableRow"));
                case "td":
                    // A TableCell counts as a block container, so text in it gets its own
                    // Paragraph.
                    return Add(stack.Peek().Value, new XElement(Presentation + "TableCell", new XAttribute("Padding", "2")));
                case "font":
                case "span":
                    XElement parent = stack.Peek().Value;
                    // Directly inside a block container the tag becomes a Section, since a Span is
                    // not a block; text inside it then gets an implicit Paragraph.
                    XElement span = IsBlockContainer(parent) ? new XElement(Presentation + "Section") : new XElement(Presentation + "Span");
                    if (attributes.TryGetValue("face", out string face))
                        span.SetAttributeValue("FontFamily", face);
                    // The size is clamped to 1 to 7: size="9" gives 48, size="0" or "-2" gives 10,
                    // and non-numeric sizes are ignored.
                    if (attributes.TryGetValue("size", out string size) && int.TryParse(size, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                        span.SetAttributeValue("FontSize", FontSizes[System.Math.Max(1, System.Math.Min(7, index)) - 1].ToString(CultureInfo.InvariantCulture));
                    if (attributes.TryGetValue("color", out string color))
                        span.SetAttributeValue("Foreground", color);
                    if (attributes.TryGetValue("style", out string style))
                    {
                        // Only a six-digit hex colour in the style is used, and it replaces a
                        // color attribute set above.
                        Match colorMatch = Regex.Match(style, @"color\s*:\s*(#[0-9a-fA-F]{6})");
                        if (colorMatch.Success)
                            span.SetAttributeValue("Foreground", colorMatch.Groups[1].Value);
                    }
                    return Add(parent, span);
                default:
                    // Unknown tags such as b or div create nothing and are not pushed, so their
                    // closing tags later find no match.
                    return null;
            }
        }

        /// <summary>
        /// The stack enumerates from top to bottom, so the innermost open tag of that name is
        /// found, and everything above it is popped with it. A closing tag with no open match
        /// changes nothing. Implicit paragraphs have a null key and are only popped along the way.
        /// </summary>
        private static void Close(Stack<KeyValuePair<string, XElement>> stack, string name)
        {
            foreach (var entry in stack)
            {
                if (entry.Key == name)
                {
                    while (stack.Pop().Key != name)
                    {
                    }
                    return;
                }
            }
        }

        private static void AddText(Stack<KeyValuePair<string, XElement>> stack, string text)
        {
            string topName = stack.Peek().Value.Name.LocalName;
            // Whitespace-only text is dropped where a Run cannot go directly (block containers,
            // row groups, rows), so line breaks between tags add no empty paragraphs.
            if (text.Length == 0 || (string.IsNullOrWhiteSpace(text) && (IsBlockContainer(stack.Peek().Value) || topName == "TableRowGroup" || topName == "TableRow")))
                return;
            // Entities such as &amp; are decoded before the text is stored.
            InlineParent(stack).Add(new XElement(Presentation + "Run", WebUtility.HtmlDecode(text)));
        }

        /// <summary>
        /// Das Element, in das Text und Zeilenumbrüche kommen: in Block-Containern ein neuer Absatz.
        /// </summary>
        private static XElement InlineParent(Stack<KeyValuePair<string, XElement>> stack)
        {
            // The pushed Paragraph has a null key, so following text and spans collect in it until
            // a block tag or an enclosing closing tag pops it.
            XElement top = stack.Peek().Value;
            if (!IsBlockContainer(top))
                return top;
            XElement paragraph = Add(top, new XElement(Presentation + "Paragraph"));
            stack.Push(new KeyValuePair<string, XElement>(null, paragraph));
            return paragraph;
        }

        /// <summary>
        /// Der Container für einen neuen Block: ein offener, selbst angelegter Absatz wird vorher geschlossen.
        /// </summary>
        private static XElement BlockParent(Stack<KeyValuePair<string, XElement>> stack)
        {
            // Stops at the first block container; the count check keeps the root on the stack for
            // Peek.
            while (!IsBlockContainer(stack.Peek().Value) && stack.Count > 1)
                stack.Pop();
            return stack.Peek().Value;
        }

        private static bool IsBlockContainer(XElement element)
        {
            string name = element.Name.LocalName;
            // Paragraphs, spans, row groups and rows are not block containers.
            return name == "FlowDocument" || name == "Section" || name == "TableCell";
        }

        private static XElement Add(XElement parent, XElement child)
        {
            parent.Add(child);
            return child;
        }
    }
}
