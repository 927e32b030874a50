// Stand-in for DevExpress.XtraRichEdit.API.Native (DevExpress.RichEdit.v18.2.Core): turns RTF into plain text and plain text into simple RTF.
using System.Globalization;
using System.Text;

namespace DevExpress.XtraRichEdit.API.Native
{
    internal static class RtfConverter
    {
        public static string ToRtf(string text)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs22 ");
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append(@"\par ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    rtf.Append(@"\u").Append((short)c).Append('?');
                else
                    rtf.Append(c);
            }
            return rtf.Append('}').ToString();
        }

        // Drops groups starting with a destination (\*, fonttbl, colortbl, stylesheet, info, pict), keeps text, \par, \tab and escaped characters.
        public static string ToText(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.StartsWith("{\\rtf"))
                return rtf ?? string.Empty;
            var text = new StringBuilder();
            var skipDepth = 0;
            var depth = 0;
            var skip = 0;
            for (var i = 0; i < rtf.Length; i++)
            {
                var c = rtf[i];
                if (c == '{') { depth++; continue; }
                if (c == '}') { if (depth == skipDepth) skipDepth = 0; depth--; continue; }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    if (skipDepth == 0)
                    {
                        if (skip > 0) skip--;
                        else text.Append(c);
                    }
                    continue;
                }
                var next = i + 1 < rtf.Length ? rtf[i + 1] : ' ';
                if (next == '\\' || next == '{' || next == '}')
                {
                    if (skipDepth == 0) text.Append(next);
                    i++;
                    continue;
                }
                if (next == '\'')
                {
                    if (skipDepth == 0 && i + 3 < rtf.Length)
                        text.Append((char)byte.Parse(rtf.Substring(i + 2, 2), NumberStyles.HexNumber));
                    i += 3;
                    continue;
                }
                if (next == '*')
                {
                    if (skipDepth == 0) skipDepth = depth;
                    i++;
                    continue;
                }
                var start = i + 1;
                var end = start;
                while (end < rtf.Length && char.IsLetter(rtf[end])) end++;
                var word = rtf.Substring(start, end - start);
                var numberStart = end;
                if (end < rtf.Length && (rtf[end] == '-' || char.IsDigit(rtf[end]))) end++;
                while (end < rtf.Length && char.IsDigit(rtf[end])) end++;
                var number = rtf.Substring(numberStart, end - numberStart);
                if (end < rtf.Length && rtf[end] == ' ') end++;
                i = end - 1;
                if (skipDepth != 0)
                    continue;
                switch (word)
                {
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict":
                        skipDepth = depth;
                        break;
                    case "par": case "line":
                        text.Append('\n');
                        break;
                    case "tab":
                        text.Append('\t');
                        break;
                    case "u":
                        text.Append((char)(short)int.Parse(number, CultureInfo.InvariantCulture));
                        skip = 1;
                        break;
                }
            }
            return text.ToString();
        }
    }
}
