/*
 * Reads the "response" object into VodUrl as a VodUrlDTO.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodUrlResponse
    {
        [JsonProperty("response")]
        public VodUrlDTO VodUrl { get; set; }
    }
}
