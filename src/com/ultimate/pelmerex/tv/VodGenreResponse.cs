/*
 * Binds the "data" JSON array to VodGenreList of VodGenreDTO items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodGenreResponse
    {
        [JsonProperty("data")]
        public List<VodGenreDTO> VodGenreList { get; set; }
    }
}
