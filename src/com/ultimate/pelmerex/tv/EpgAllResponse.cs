/*
 * Binds the "data" JSON array to EpgAllList, a list of EpgAllDTO entries.
 */
using System.Collections.Generic;
using Network.API.Dto.Response;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class EpgAllResponse
    {
        [JsonProperty("data")]
        public List<EpgAllDTO> EpgAllList { get; set; }
    }
}
