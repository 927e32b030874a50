/*
 * Tests URL-safe Base64, JSON payload parsing, and the request guard that counts a nonce and lets
 * only one request run at a time.
 */
using System;
using System.Threading.Tasks;

using Jalbebex.Gizmo.Framework.Exceptions;

using Xunit;

namespace Jalbebex.Gizmo.Web.Tests
{
    public class WebTests
    {
        /// <summary>
        /// A minimal payload with a Guid and a byte array, the two kinds of value the JSON test
        /// parses.
        /// </summary>
        private sealed class SamplePayload : Payload
        {
            public Guid Id { get; set; }
            public byte[] Content { get; set; }
        }

        [Fact]
        public void Base64Url_RoundTripsWithoutPaddingAndRejectsBadLength()
        {
            var data = new byte[] { 0xFB, 0xFF, 0xBF, 0x01 };

            var encoded = Base64.UrlEncode(data);

            // Standard Base64 gives "+/+/AQ==". FB FF BF make 62, 63, 62, 63, which the URL
            // alphabet writes as "-_-_"; 01 gives "AQ", with its padding dropped.
            Assert.Equal("-_-_AQ", encoded);
            Assert.Equal(data, Base64.UrlDecode(encoded));
            Assert.Equal(new byte[] { 1, 2, 3 }, Base64.UrlDecode("AQID"));
            // Padding may be missing: "AQI" has 3 characters and decodes to 2 bytes.
            Assert.Equal(new byte[] { 1, 2 }, Base64.UrlDecode("AQI"));
            // Five characters leave a remainder of 1 modulo 4, a length that no byte count can
            // produce.
            Assert.Throws<InvalidStateException>(() => Base64.UrlDecode("AQIDB"));
        }

        [Fact]
        public void TryDeserialize_ReadsGoodJsonAndRefusesBadJson()
        {
            var id = Guid.NewGuid();

            // The Content string "AQID" is read as Base64 and becomes the bytes 1, 2, 3.
            Assert.True(Payload.TryDeserialize<SamplePayload>("{\"Id\":\"" + id + "\",\"Content\":\"AQID\"}", out var payload));
            Assert.Equal(id, payload.Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, payload.Content);

            Assert.False(Payload.TryDeserialize<SamplePayload>("{\"Id\":", out payload));
            // A failed parse sets the out value to null.
            Assert.Null(payload);
            Assert.False(Payload.TryDeserialize<SamplePayload>("{\"Id\":\"keine Guid\"}", out payload));
        }

        [Fact]
        public async Task RequestProtection_CountsNoncePerRequestAndSerializesRequests()
        {
            var protection = new RequestProtection(4711);
            Assert.Equal(0, protection.Nonce);

            protection.BeginRequest();
            Assert.Equal(1, protection.Nonce);
            // The second BeginRequest runs on another thread and must block while the first
            // request is open; the 100 ms wait gives it time to reach that point.
            var second = Task.Run(() => protection.BeginRequest());
            await Task.Delay(100);
            Assert.False(second.IsCompleted);
            // Ending the first request releases the waiting one, which raises the nonce to 2.
            protection.EndRequest();
            await second;
            Assert.Equal(2, protection.Nonce);
            Assert.Equal(4711, protection.Salt);
            // Balances the second BeginRequest before Dispose.
            protection.EndRequest();

            protection.Dispose();
            // After Dispose, both calls throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => protection.BeginRequest());
            Assert.Throws<ObjectDisposedException>(() => protection.EndRequest());
        }
    }
}
