/*
 * Escapes and unescapes XML entities in strings, returning null, empty or whitespace-only input
 * unchanged.
 */
using System.Security;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Engine.Core
{
    public static class Xml
    {
        public static string Escape(string text)
        {
            // Text that IsValidText accepts is returned as is; only other text goes through
            // Escape.
            if(string.IsNullOrWhiteSpace(text) || SecurityElement.IsValidText(text))
            {
                return text;
            }
            return SecurityElement.Escape(text);
        }

        public static string Unescape(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            Release.Require(text != null, null);
            // "&amp;" is replaced last so escaped entities survive one pass: "&amp;lt;" becomes
            // "&lt;", not "<".
            return text.Replace("&quot;", "\"").Replace("&apos;", "\'").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
        }
    }
}
