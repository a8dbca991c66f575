/*
 * JSON shape of a date-range filter in an OLAP report request, with each property written under
 * the key named in its attribute. From and To are sent as preformatted strings. With Newtonsoft's
 * default settings, an unset To is still written, as null.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.VELRERIA.PosDashboardPlugin.TalrodexServer.OlapRequest
{
    internal class DateRangeFilter
    {
        [JsonProperty("filterType")]
        public string FilterType { get; set; }

        [JsonProperty("periodType")]
        public string PeriodType { get; set; }
        
        [JsonProperty("from")]
        public string From { get; set; }
        
        [JsonProperty("to")]
        public string To { get; set; }

        [JsonProperty("includeLow")]
        public bool IncludeLow { get; set; }

        [JsonProperty("includeHigh")]
        public bool IncludeHigh { get; set; }
    }
}
