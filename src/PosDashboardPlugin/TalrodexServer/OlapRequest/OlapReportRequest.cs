/*
 * Request body posted to the OLAP report endpoint. BuildSummary is a string, so it is sent as a
 * JSON string rather than a boolean. The Filters map is keyed by report field name, and each value
 * is serialized by its runtime type, such as a date-range or include-values filter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest
{
    internal class OlapReportRequest
    {
        [JsonProperty("reportType")]
        public string ReportType { get; set; }

        /// <summary>
        /// Typed as a string, so "false" goes out quoted.
        /// </summary>
        [JsonProperty("buildSummary")]
        public string BuildSummary { get; set; }
        
        [JsonProperty("groupByRowFields")]
        public List<string> GroupByRowFields { get; set; }

        [JsonProperty("groupByColFields")]
        public List<string> GroupByColFields { get; set; }
        
        [JsonProperty("aggregateFields")]
        public List<string> AggregateFields { get; set; }

        /// <summary>
        /// Declared as object, so Newtonsoft writes each filter with its actual type's properties.
        /// </summary>
        [JsonProperty("filters")]
        public Dictionary<string, object> Filters { get; set; }
    }
}
