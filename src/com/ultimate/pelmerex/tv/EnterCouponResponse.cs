/*
 * Result of entering a coupon: a real boolean "ok", a "date" string and an "error" text, parsed
 * with fromJson.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class EnterCouponResponse : JsonSerializable<EnterCouponResponse>
    {
        [JsonProperty("ok")]
        public bool IsValid { get; set; }

        [JsonProperty("date")]
        public string Date { get; set; }
        
        [JsonProperty("error")]
        public string ErrorMessage { get; set; }
    }
}
