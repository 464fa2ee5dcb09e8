/*
 * Shared reply of the PelmerexAirAPI calls: Status holds "ok" as text for Convert.ToBoolean,
 * Message carries product ids or a stored device address, and Username goes to AppPrefs.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    
    public class PelmerexAirResponse : JsonSerializable<PelmerexAirResponse>
    {
        [JsonProperty("ok")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("stripe_error")]
        public string StripeError { get; set; }
        
        [JsonProperty("username")]
        public string Username { get; set; }
    }
}
