/*
 * Version check request carrying the application code, platform and version, all as strings.
 */
using System;

using Newtonsoft.Json;

namespace CustomerApp.Model
{
    public class RequestApplicationVersion
    {
        [JsonProperty("ApplicationCode")]
        public string ApplicationCode { get; set; }

        [JsonProperty("Platform")]
        public string Platform { get; set; }
        [JsonProperty("Version")]
        public string Version { get; set; }
    }
}
