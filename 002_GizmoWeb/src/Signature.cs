/*
 * Signs HTTP requests with a shared key and checks such signatures. There are two GenerateAsync
 * overloads, one for the server's HttpRequest and one for the client's HttpRequestMessage. Both
 * build the same newline-joined string: method, content encoding, content length, body MD5 in hex,
 * content type, Date, the canonical x-s- headers, then the canonical path and query. They pass its
 * UTF-8 bytes to HmacSha.Sign512. IsValidAsync recomputes the server-side value and compares it
 * with the Authorization header the client set, so any change to the layout must be made in both
 * overloads together.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

using Jalbebex.Gizmo.Framework.Extensions;
using Jalbebex.Gizmo.Security.Crypto;
using Jalbebex.Gizmo.Security.Extensions;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Jalbebex.Gizmo.Web
{
    public class Signature
    {
        /// <summary>
        /// IsValidAsync matches this scheme name exactly, case included.
        /// </summary>
        public const string AuthorizationScheme = "A38";

        public static async Task<byte[]> GenerateAsync(HttpRequest request, byte[] key)
        {
            var headers = GetCanonicalizedHeaders(request.Headers.Select(h => new KeyValuePair<string, IEnumerable<string>>(h.Key, h.Value.ToArray())));
            var uri = GetCanonicalizedResource(new Uri(request.GetEncodedUrl()));

            // Buffering lets the body be read here and rewound for later readers.
            if (!request.Body.CanSeek)
                request.EnableBuffering();

            var contentMd5 = (string)null;
            var content = new BinaryReader(request.Body).ReadAllBytes();
            if (content.Length > 0)
            {
                request.Body.Position = 0;
                // Hex is uppercase with two digits per byte, e.g. bytes 0x0A 0xFF give "0AFF"; an
                // empty body leaves this field empty.
                contentMd5 = string.Join(string.Empty, Md5.Generate(content).Select(b => b.ToString("X2")));
            }

            // Null parts become empty text, so a bodyless GET signs as GET followed by five
            // newlines, then Date, the headers and the resource.
            var toSign = string.Concat(
                request.Method.ToUpper(), "\n",
                request.Headers["Content-Encoding"].FirstOrDefault(), "\n",
                request.ContentLength, "\n",
                contentMd5, "\n",
                request.ContentType, "\n",
                request.Headers["Date"].FirstOrDefault(), "\n",
                headers, "\n",
                uri
            );

            return HmacSha.Sign512(Encoding.UTF8.GetBytes(toSign), key);
        }

        public static async Task<byte[]> GenerateAsync(HttpRequestMessage requestMessage, byte[] key)
        {
            // HttpRequestMessage.Headers holds no content headers, so only request-level x-s-
            // headers are signed; content headers enter through the fields below.
            var headers = GetCanonicalizedHeaders(requestMessage.Headers);
            var uri = GetCanonicalizedResource(requestMessage.RequestUri);

            var contentMd5 = (string)null;
            if (requestMessage.Content != null)
            {
                var content = await requestMessage.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (content.Length > 0)
                    contentMd5 = string.Join(string.Empty, Md5.Generate(content).Select(b => b.ToString("X2")));
            }

            var toSign = string.Concat(
                requestMessage.Method.Method.ToUpper(), "\n",
                requestMessage.Content?.Headers.ContentEncoding.FirstOrDefault(), "\n",
                requestMessage.Content?.Headers.ContentLength, "\n",
                contentMd5, "\n",
                requestMessage.Content?.Headers.ContentType, "\n",
                requestMessage.Headers.Date?.ToString("R"), "\n",
                headers, "\n",
                uri
            );

            return HmacSha.Sign512(Encoding.UTF8.GetBytes(toSign), key);
        }

        /// <summary>
        /// Returns null only when no Authorization header is present, which lets callers tell a
        /// missing signature from a wrong one.
        /// </summary>
        public static async Task<bool?> IsValidAsync(HttpRequest request, byte[] key)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Computed first, so the body is buffered and read even when the header turns out to
            // be missing.
            var signatureAuthentic = await GenerateAsync(request, key).ConfigureAwait(false);
            var signatureHeader = request.Headers["Authorization"].FirstOrDefault();
            if (signatureHeader == null)
                return null;

            var split = signatureHeader.Split(' ');
            byte[] signatureProvided = null;
            // A different scheme, a header without exactly one space, or bad Base64 leaves
            // signatureProvided null for the comparison.
            if (split.Length == 2 && split[0] == AuthorizationScheme)
            {
                try
                {
                    signatureProvided = Convert.FromBase64String(split[1]);
                }
                catch (FormatException)
                {
                }
            }

            return signatureAuthentic.ConsistentEquals(signatureProvided);
        }

        private static string GetCanonicalizedHeaders(IEnumerable<KeyValuePair<string, IEnumerable<string>>> headers)
        {
            var canonicalized = new StringBuilder();

            // Keeps headers whose names start with x-s- in any case and sorts them by raw name.
            // For example, x-s-b: 2 and x-s-a with values 1 and 3 give "x-s-a:1 3" then "x-s-b:2",
            // each ending in a newline.
            var sort = headers
                .Where(h => h.Key.StartsWith("x-s-", StringComparison.OrdinalIgnoreCase))
                .OrderBy(h => h.Key);

            foreach (var header in sort)
            {
                var key = header.Key.ToLower().Replace('\r', ' ').Replace('\n', ' ');
                var values = string.Join(" ", header.Value);

                canonicalized.Append(key);
                canonicalized.Append(":");
                canonicalized.Append(values);
                canonicalized.Append("\n");
            }

            return canonicalized.ToString();
        }

        private static string GetCanonicalizedResource(Uri url)
        {
            var canonicalized = new StringBuilder();
            // Output starts with this slash followed by AbsolutePath, which itself begins with a
            // slash, then one line per query parameter.
            canonicalized.Append("/");
            canonicalized.Append(url.AbsolutePath);
            canonicalized.Append("\n");

            if (url.Query.Length > 0)
            {
                var parameters = new List<KeyValuePair<string, string>>();
                var split = url.Query.Substring(1).Split('&');
                foreach (var p in split)
                {
                    var kv = p.Split('=');
                    // A parameter without '=' gets an empty value, e.g. "flag" becomes "flag:".
                    parameters.Add(new KeyValuePair<string, string>(kv[0], kv.Length > 1 ? kv[1] : string.Empty));
                }

                // Sorted by raw key before lowercasing and decoding, e.g. "?b=2&a=x%20y" yields
                // "a:x y" then "b:2".
                foreach (var parameter in parameters.OrderBy(p => p.Key))
                {
                    var key = HttpUtility.UrlDecode(parameter.Key.ToLower());
                    var value = HttpUtility.UrlDecode(parameter.Value);

                    canonicalized.Append(key);
                    canonicalized.Append(":");
                    canonicalized.Append(value);
                    canonicalized.Append("\n");
                }
            }

            return canonicalized.ToString();
        }
    }
}
