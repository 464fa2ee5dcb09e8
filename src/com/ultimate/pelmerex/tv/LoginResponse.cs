/*
 * Envelope whose "data" key deserializes into a LoginDTO.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class LoginResponse
    {
        [JsonProperty("data")]
        public LoginDTO Data { get; set; }
    }
}
