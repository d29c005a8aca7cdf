/*
 * Holds three version strings that Newtonsoft.Json attributes map to the JSON keys VERSION,
 * REVISION and PARCHE.
 */
using Newtonsoft.Json;

namespace GloryBridge.Services.Glory
{
    public class GloryVersion
    {
        [JsonProperty("VERSION")]
        public string Version { get; set; }
        [JsonProperty("REVISION")]
        public string Revision { get; set; }
        [JsonProperty("PARCHE")]
        public string Parche { get; set; }
    }
}
