// Stand-in for the Teamwork ("Noon") server: reads a request as NoonServer.SendDataWorkaroundAsync builds it, a
// multipart/form-data body with the fields in the order they were added, "Signature" and "Complete" last, and the
// upload in the part "file". The line break after a boundary and after a value is the client's Environment.NewLine
// ("\r\n" on Windows, "\n" elsewhere); the one after the first boundary tells which it is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalbebex.Ttg.Noon.Server {
    public sealed class NoonRequest {
        private static readonly Regex NamePattern = new Regex("(?:^|;)\\s*name=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        private static readonly Regex FileNamePattern = new Regex("(?:^|;)\\s*filename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        private static readonly byte[] HeaderEnd = Encoding.ASCII.GetBytes("\r\n\r\n");

        private NoonRequest() {
            Fields = new List<KeyValuePair<string, string>>();
            Files = new Dictionary<string, byte[]>();
        }

        public List<KeyValuePair<string, string>> Fields { get; }

        public Dictionary<string, byte[]> Files { get; }

        public string this[string name] {
            get { return Fields.Where(f => f.Key == name).Select(f => f.Value).FirstOrDefault(); }
        }

        /// <summary>Returns null when the body is not a multipart form with the given boundary.</summary>
        public static NoonRequest Parse(byte[] body, string boundary) {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int position = IndexOf(body, delimiter, 0, body.Length);
            if (position < 0 || position + delimiter.Length >= body.Length)
                return null;

            position += delimiter.Length;
            byte[] newLine = Encoding.ASCII.GetBytes(body[position] == '\r' ? "\r\n" : "\n");
            byte[] separator = newLine.Concat(delimiter).ToArray();
            NoonRequest request = new NoonRequest();
            while (!(position + 1 < body.Length && body[position] == '-' && body[position + 1] == '-')) {
                if (!body.AsSpan(position).StartsWith(newLine))
                    return null;

                position += newLine.Length;
                int end = IndexOf(body, separator, position, body.Length);
                if (end < 0 || !request.AddPart(body, position, end))
                    return null;

                position = end + separator.Length;
            }
            return request;
        }

        /// <summary>The client's check value: upper-case hex SHA-512 of "Noon" and every value before "Signature".</summary>
        public bool HasValidSignature() {
            int signatureIndex = Fields.FindIndex(f => f.Key == "Signature");
            if (signatureIndex < 0)
                return false;

            StringBuilder validator = new StringBuilder("Noon");
            foreach (KeyValuePair<string, string> field in Fields.Take(signatureIndex))
                validator.Append(field.Value);

            string signature = Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes(validator.ToString())));
            return string.Equals(signature, Fields[signatureIndex].Value, StringComparison.OrdinalIgnoreCase);
        }

        private bool AddPart(byte[] body, int start, int end) {
            int headerEnd = IndexOf(body, HeaderEnd, start, end);
            if (headerEnd < 0)
                return false;

            string disposition = Encoding.UTF8.GetString(body, start, headerEnd - start).Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase));
            Match name = disposition == null ? Match.Empty : NamePattern.Match(disposition.Substring("Content-Disposition:".Length));
            if (!name.Success)
                return false;

            int contentStart = headerEnd + HeaderEnd.Length;
            byte[] content = body.AsSpan(contentStart, end - contentStart).ToArray();
            if (FileNamePattern.IsMatch(disposition))
                Files[name.Groups[1].Value] = content;
            else
                Fields.Add(new KeyValuePair<string, string>(name.Groups[1].Value, Encoding.UTF8.GetString(content)));
            return true;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int start, int end) {
            int index = data.AsSpan(start, end - start).IndexOf(pattern);
            return index < 0 ? -1 : start + index;
        }
    }
}
