/*
 * Trial account credentials returned by the server, plus the integer subsystem that LoginRequest
 * also carries.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class TrialRequestResponse
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
        
        [JsonProperty("subsystem")]
        public int Subsystem { get; set; }
    }
}
