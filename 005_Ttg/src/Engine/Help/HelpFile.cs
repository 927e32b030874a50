/*
 * Turns help text written in a bracket markup into a FlowDocument XAML string. The constructor
 * reads the file, or a fixed notice when the file is missing, and passes the text to GetXamlCode,
 * which other callers can also use. GetXamlCode splits the text into paragraphs at blank lines and
 * turns single line breaks into LineBreak elements. It reads each [symbol text] block into a
 * paragraph style, a styled Span, a bullet or a Hyperlink. Doubled brackets are masked first so
 * they are not parsed as blocks, and they come out as single brackets.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Help
{
    public sealed class HelpFile
    {
        #region Private-Felder

        /// <summary>
        /// The first word after an opening bracket picks the rendering; for example, [B text] gives
        /// a bold Span and [T text] a title paragraph.
        /// </summary>
        private const string TitleToken = "T";
        private const string CaptionToken = "C";
        private const string ActionToken = "A";
        private const string BoldToken = "B";
        private const string ItalicToken = "I";
        private const string UnderlineToken = "U";
        private const string LinkToken = "@";
        private const string BulletToken = "*";
        private const string LineToken = "L";

        /// <summary>
        /// The generated XAML, computed once in the constructor and only read afterwards through
        /// Xaml.
        /// </summary>
        private readonly string xaml;

        #endregion Private-Felder

        #region Öffentliche Konstruktoren

        /// <summary>
        /// A missing file raises no error here: the fixed notice contains no brackets or line
        /// breaks, so it becomes one plain paragraph.
        /// </summary>
        public HelpFile(string path)
        {
            // (1) Read file
            string content = File.Exists(path)
                ? File.ReadAllText(path)
                : "Die gewünschte Hilfe-Datei fehlt. Bitte installieren Sie TLH to Go neu.";

            // (2) Convert TikF text to XAML
            xaml = GetXamlCode(content);
        }

        #endregion Öffentliche Konstruktoren

        #region Öffentliche Eigenschaften

        public string Xaml => xaml;

        #endregion Öffentliche Eigenschaften

        #region Öffentliche Methoden

        /// <summary>
        /// When isHelpText is true, optimal paragraph layout and hyphenation are on; when false,
        /// both are off and the text is left-aligned. One Paragraph is produced for each section
        /// separated by a blank line.
        /// </summary>
        public static string GetXamlCode(string text, bool isHelpText = true)
        {
            // (1) Validate
            Release.Validate<ArgumentNullException>(text != null);

            // (1) Convert line breaks into the unparseable line break symbol "\r"
            text = text.Replace("\r\n\r\n", "\n").Replace("\r\n", "\r");

            // (2) Mask escaped brackets
            bool hasOpenBracketEscape = false;
            bool hasCloseBracketEscape = false;

            // Masking lets a literal bracket be written as [[ or ]]. The placeholder holds no
            // bracket, so the parser passes over it, and every flush below turns each placeholder
            // pair back into one bracket. The flags skip those restores when no escape occurred.
            if (text.Contains("[["))
            {
                text = text.Replace("[[", "&#91;&#91;");
                hasOpenBracketEscape = true;
            }
            
            if (text.Contains("]]"))
            {
                text = text.Replace("]]", "&#93;&#93;");
                hasCloseBracketEscape = true;
            }

            // Each '\n' left from a blank line separates paragraphs. For example,
            // "a\r\n\r\nb\r\nc" became "a\nb\rc" and splits into "a" and "b\rc", and the '\r'
            // later becomes a LineBreak. A bare LF also splits paragraphs.
            string[] paragraphs = text.Split('\n');

            // Create document
            XNamespace xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            XElement document = new XElement(xaml + "FlowDocument");
            document.SetAttributeValue("FontFamily", "Calibri");
            document.SetAttributeValue("FontSize", "14");
            document.SetAttributeValue("LineHeight", "8");
            // bool.ToString yields "True" or "False", which the XAML parser accepts for these
            // boolean properties.
            document.SetAttributeValue("IsOptimalParagraphEnabled", isHelpText.ToString());
            document.SetAttributeValue("IsHyphenationEnabled", isHelpText.ToString());

            if (!isHelpText)
            {
                document.SetAttributeValue("TextAlignment", "Left");
            }

            // (3) Convert text into FlowDocument and replace TikF symbols for each style by its XAML named style
            bool isInTikFBlock = false;
            // True from the '[' until the first space, while characters build the block symbol;
            // after that they build the block text.
            bool endOfTikFBlockReached = false;
            StringBuilder currentText = new StringBuilder();    
            string currentTikFSymbol = string.Empty;
            // Keeps the symbol of the last closed block across plain text and paragraphs, so only
            // the first bullet of a run gets the leading spacer.
            string previousTikFSymbol = string.Empty;
            string currentTikFText = string.Empty;
            XElement currentParagraph = null;

            // Block state is not reset per paragraph, so a block still open at the end of a
            // paragraph continues into the next one.
            foreach (string paragraph in paragraphs)
            {
                // Start a new line
                currentParagraph = new XElement(xaml + "Paragraph");
                // Set by title, caption and line blocks to skip every remaining character of the
                // paragraph.
                bool endOfParagraphReached = false;

                // Parse character by character
                foreach (char c in paragraph)
                {
                    if (endOfParagraphReached)
                    {
                        break;
                    }

                    if (isInTikFBlock)
                    {
                        // The space that ends the symbol is consumed, not added to the text; in [B
                        // fett] the symbol is "B" and the text "fett".
                        if (endOfTikFBlockReached && c == ' ')
                        {
                            endOfTikFBlockReached = false;
                            continue;
                        }
                        
                        // A ']' ends the block even while the symbol is still being read, so [L]
                        // yields symbol "L" with empty text.
                        if (c == ']')
                        {
                            isInTikFBlock = false;

                            // Restore escaped chars
                            if (hasOpenBracketEscape)
                            {
                                // Block text is restored here because it never passes through the
                                // plain-text flushes below.
                                currentTikFText = currentTikFText.Replace("&#91;&#91;", "[");
                            }

                            if (hasCloseBracketEscape)
                            {
                                currentTikFText = currentTikFText.Replace("&#93;&#93;", "]");
                            }

                            // Evaluate TikF symbol of current block
                            switch (currentTikFSymbol)
                            {
                                // Title and caption replace the paragraph's whole content with the
                                // block text, because setting Value removes existing children.
                                // They also end the paragraph, so text before the block in the
                                // same paragraph is lost and text after it is skipped.
                                case TitleToken:
                                    currentParagraph.SetAttributeValue("Style", "{StaticResource HelpTitle}");
                                    currentParagraph.Value = currentTikFText;
                                    endOfParagraphReached = true;
                                    break;
                                
                                case CaptionToken:
                                    currentParagraph.SetAttributeValue("Style", "{StaticResource HelpCaption}");
                                    currentParagraph.Value = currentTikFText;
                                    endOfParagraphReached = true;
                                    break;
                                
                                // Inline styles append a Span, so several can follow one another
                                // and mix with plain text in one paragraph.
                                case BoldToken:
                                    XElement bold = new XElement(xaml + "Span", currentTikFText);
                                    bold.SetAttributeValue("Style", "{StaticResource HelpBold}");
                                    currentParagraph.Add(bold);
                                    break;
                                
                                case ItalicToken:
                                    XElement italic = new XElement(xaml + "Span", currentTikFText);
                                    italic.SetAttributeValue("Style", "{StaticResource HelpItalic}");
                                    currentParagraph.Add(italic);
                                    break;
                                
                                case UnderlineToken:
                                    XElement underline = new XElement(xaml + "Span", currentTikFText);
                                    underline.SetAttributeValue("Style", "{StaticResource HelpUnderline}");
                                    currentParagraph.Add(underline);
                                    break;
                                
                                case ActionToken:
                                    XElement action = new XElement(xaml + "Span", currentTikFText);
                                    action.SetAttributeValue("Style", "{StaticResource HelpAction}");
                                    currentParagraph.Add(action);
                                    break;
                                
                                case BulletToken:
                                    XElement bullet;
                                    // Only the first bullet after a block of another symbol adds a
                                    // tiny transparent dot and a LineBreak, which start the list
                                    // on a new line.
                                    if (previousTikFSymbol != currentTikFSymbol)
                                    {
                                        bullet = new XElement(xaml + "Span", ".");
                                        bullet.SetAttributeValue("Foreground", "Transparent");
                                        bullet.SetAttributeValue("FontSize", "2");
                                        currentParagraph.Add(bullet);

                                        XElement bulletlineBreak = new XElement(xaml + "LineBreak");
                                        currentParagraph.Add(bulletlineBreak);
                                    }

                                    // The transparent dots work as an indent of fixed text width
                                    // before the visible bullet character.
                                    XElement bulletPlaceholder = new XElement(xaml + "Span", "......");
                                    bulletPlaceholder.SetAttributeValue("Foreground", "Transparent");
                                    currentParagraph.Add(bulletPlaceholder);

                                    XElement bulletedText = new XElement(xaml + "Span", "• " + currentTikFText);
                                    currentParagraph.Add(bulletedText);

                                    break;

                                // Like a title, this ends the paragraph, so nothing after the
                                // block in that paragraph is rendered.
                                case LineToken:
                                    currentParagraph.SetAttributeValue("Style", "{StaticResource HelpLine}");
                                    currentParagraph.Value = string.Empty; // Don't take the TikF block text that comes after the [L] token
                                    endOfParagraphReached = true;
                                    break;
                                
                                default:
                                    // Any other symbol yields no element, so its block text is
                                    // dropped. For a link, the three characters after '@' become
                                    // the NavigateUri.
                                    if (currentTikFSymbol.StartsWith(LinkToken) && currentTikFSymbol.Length == 4)
                                    {
                                        string helpId = currentTikFSymbol.Substring(1);
                                        XElement link = new XElement(xaml + "Hyperlink", currentTikFText);
                                        link.SetAttributeValue("NavigateUri", helpId);
                                        link.SetAttributeValue("Style", "{StaticResource HelpLink}");
                                        currentParagraph.Add(link);
                                    }

                                    break;
                            }

                            // Recorded only when a block closes, which lets consecutive bullets
                            // count as one run.
                            previousTikFSymbol = currentTikFSymbol;
                        }
                        else if (endOfTikFBlockReached)
                        {
                            currentTikFSymbol += c;
                        }
                        else
                        {
                            currentTikFText += c;
                        }

                        continue;
                    }

                    // Plain text gathered so far is added as a text node before the block starts,
                    // which keeps text and inline elements in order.
                    if (c == '[')
                    {
                        if (currentText.Length > 0)
                        {
                            string buffer = currentText.ToString();

                            // Restore escaped chars
                            if (hasOpenBracketEscape)
                            {
                                buffer = buffer.Replace("&#91;&#91;", "[");
                            }

                            if (hasCloseBracketEscape)
                            {
                                buffer = buffer.Replace("&#93;&#93;", "]");
                            }

                            currentParagraph.Add(buffer);
                            currentText.Clear();
                        }

                        isInTikFBlock = true;
                        endOfTikFBlockReached = true;
                        // Symbol and text are cleared only here, so each block starts empty.
                        currentTikFSymbol = string.Empty;
                        currentTikFText = string.Empty;
                        continue;
                    }

                    // Outside blocks, a '\r' from a single line break becomes a LineBreak; inside
                    // a block it stays part of the symbol or text.
                    if (c == '\r')
                    {
                        if (currentText.Length > 0)
                        {
                            string buffer = currentText.ToString();

                            // Restore escaped chars
                            if (hasOpenBracketEscape)
                            {
                                buffer = buffer.Replace("&#91;&#91;", "[");
                            }

                            if (hasCloseBracketEscape)
                            {
                                buffer = buffer.Replace("&#93;&#93;", "]");
                            }

                            currentParagraph.Add(buffer);
                            currentText.Clear();
                        }

                        XElement lineBreak = new XElement(xaml + "LineBreak");
                        currentParagraph.Add(lineBreak);
                        continue;
                    }

                    currentText.Append(c);
                }

                // Text after the last block or line break is flushed when the paragraph ends; a
                // paragraph ended early by a title, caption or line has nothing buffered here.
                if (currentText.Length > 0)
                {
                    string buffer = currentText.ToString();

                    // Restore escaped chars
                    if (hasOpenBracketEscape)
                    {
                        buffer = buffer.Replace("&#91;&#91;", "[");
                    }

                    if (hasCloseBracketEscape)
                    {
                        buffer = buffer.Replace("&#93;&#93;", "]");
                    }

                    currentParagraph.Add(buffer);
                    currentText.Clear();
                }

                // Every split part yields a Paragraph, including empty ones from leading, trailing
                // or repeated separators.
                document.Add(currentParagraph);
            }

            // Returned as an XML string that declares the presentation namespace on the
            // FlowDocument root.
            return document.ToString();
        }

        #endregion Öffentliche Methoden
    }
}
