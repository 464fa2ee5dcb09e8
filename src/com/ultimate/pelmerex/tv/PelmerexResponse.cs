/*
 * Generic envelope: a numeric code, message text, a payload of type T under "response", and an
 * integer servertime.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class PelmerexResponse<T> : JsonSerializable<PelmerexResponse<T>>
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("response")]
        public T Response { get; set; }

        [JsonProperty("servertime")]
        public int Servertime { get; set; }
    }
}
