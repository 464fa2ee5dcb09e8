/*
 * Playback address and its format string for one VOD item.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodUrlDTO
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }
    }
}
