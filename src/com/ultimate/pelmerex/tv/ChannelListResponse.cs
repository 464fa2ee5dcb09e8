/*
 * Wraps the "data" JSON array of TV groups as TvGroupList for deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class ChannelListResponse
    {
        [JsonProperty("data")]
        public List<TvGroupDTO> TvGroupList { get; set; }
    }
}
