/*
 * Trial sign-up body serialized through toJson with keys name, email, serial and reseller_code;
 * Serial shares its key with LoginRequest.Serial.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class TrialRequest : JsonSerializable<TrialRequest>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
        
        [JsonProperty("serial")]
        public string Serial { get; set; }
        
        [JsonProperty("reseller_code")]
        public string ResellerCode { get; set; }
    }
}
