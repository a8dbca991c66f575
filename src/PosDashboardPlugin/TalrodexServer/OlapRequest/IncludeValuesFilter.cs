/*
 * JSON shape of a filter listing values to include. Values are plain objects, so numbers and
 * strings keep their own JSON types.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest
{
    internal class IncludeValuesFilter
    {
        [JsonProperty("filterType")]
        public string FilterType { get; set; }

        [JsonProperty("values")]
        public List<object> Values { get; set; }
    }
}
