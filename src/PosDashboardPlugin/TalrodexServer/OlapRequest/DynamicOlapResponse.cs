/*
 * Receives the "data" array of an OLAP reply; each row maps a field name to its raw JSON token.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest
{
    internal class DynamicOlapResponse
    {
        [JsonProperty("data")]
        public List<Dictionary<string, JToken>> Data { get; set; }
    }
}
