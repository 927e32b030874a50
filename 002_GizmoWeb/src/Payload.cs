/*
 * Base type for JSON payloads. TryDeserialize turns Newtonsoft's JsonException into a false result
 * with a null payload instead of a throw. Exceptions of any other type still propagate to the
 * caller.
 */
using Newtonsoft.Json;

using System.Diagnostics.CodeAnalysis;

namespace Jalbebex.Gizmo.Web
{
    /// <summary>
    /// Provides basic functionality for JSON request and response payloads for HTTP transactions.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1812: Avoid uninstantiated internal classes", Justification = "Class is base for other types.")]
    public abstract class Payload
    {
        public static bool TryDeserialize<TPayload>(string json, out TPayload payload)
            where TPayload : class, new()
        {
            try
            {
                payload = JsonConvert.DeserializeObject<TPayload>(json);
                return true;
            }
            catch (JsonException)
            {
                payload = null;
                return false;
            }
        }
    }
}
