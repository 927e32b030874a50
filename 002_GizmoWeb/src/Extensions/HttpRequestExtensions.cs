/*
 * Checks that an incoming request's Date header lies within 15 minutes of now in either direction,
 * e.g. 14 minutes old passes and 16 fails. A null request, a missing header or an unparsable value
 * yields false.
 */
using Microsoft.AspNetCore.Http;

using System;
using System.Linq;

namespace Jalbebex.Gizmo.Web.Extensions
{
    public static class HttpRequestExtensions
    {
        public static bool HasValidTimestamp(this HttpRequest self)
        {
            var timestamp = self?.Headers["Date"].FirstOrDefault();
            if (timestamp == null)
                return false;

            DateTimeOffset parsed;
            try
            {
                parsed = DateTimeOffset.Parse(timestamp);
            }
            catch (FormatException)
            {
                return false;
            }

            return Math.Abs(DateTimeOffset.UtcNow.Ticks - parsed.Ticks) <= TimeSpan.TicksPerMinute * 15;
        }
    }
}
