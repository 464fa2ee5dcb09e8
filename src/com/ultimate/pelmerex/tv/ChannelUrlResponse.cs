/*
 * Reads a channel stream address from the JSON "url" key into ChannelUrl.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class ChannelUrlResponse
    {
        [JsonProperty("url")]
        public string ChannelUrl { get; set; }
    }
}
