/*
 * Binds the "data" JSON array to EpgList of EpgDTO items.
 */
using System.Collections.Generic;
using Network.API.Dto.Response;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class EpgResponse
    {
        [JsonProperty("data")]
        public List<EpgDTO> EpgList { get; set; }
    }
}
