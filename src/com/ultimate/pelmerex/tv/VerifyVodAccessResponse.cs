/*
 * VOD access check: a boolean "ok" and a subscriptions object whose key "2" fills
 * SubscriptionDTO.VOD.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    
    public class VerifyVodAccessResponse : JsonSerializable<VerifyVodAccessResponse>
    {
        [JsonProperty("ok")]
        public bool IsValid { get; set; }

        [JsonProperty("subscriptions")]
        public SubscriptionDTO Subscriptions { get; set; }
    }
}
