/*
 * Holds the user's server connection settings, serialized with Newtonsoft.Json under the
 * one-letter keys a, l, u and t.
 */
using Newtonsoft.Json;
using System;

namespace PelneRix.Utils
{
    public class ServerConnectionUserConfig
    {
        [JsonProperty("a")]
        public String serverAddress { get; set; } 
        [JsonProperty("l")]
        public int languageId { get; set; }
        [JsonProperty("u")]
        public String userName { get; set; }
        [JsonProperty("t")]
        public String tenantName { get; set; }
    }
}
