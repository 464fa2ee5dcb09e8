/*
 * Search results under the same "vodlibrary" key, but as a flat MovieDTO list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodSearchResponse
    {
        [JsonProperty("vodlibrary")]
        public List<MovieDTO> MovieList { get; set; }
    }
}
