/*
 * Carries the success flag and message of a server JSON reply; OptIn serializes only marked
 * properties.
 */
using Newtonsoft.Json;

namespace Prinotix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    class ServerModel
    {
       [JsonProperty]
        public bool success { set; get; }

        [JsonProperty]
        public string message { set; get; }
    }
}
