/*
 * Binds the "tvgroups" JSON array to TvGroupEpgList, groups carrying channel EPG entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class ChannelListWithEpgResponse
    {
        [JsonProperty("tvgroups")]
        public List<TvGroupEpgDTO> TvGroupEpgList { get; set; }
    }
}
