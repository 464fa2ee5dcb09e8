/*
 * Maps the JSON key "2" under subscriptions to the VOD string.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class SubscriptionDTO
    {
        [JsonProperty("2")]
        public string VOD { get; set; }
    }
}
