/*
 * A per-channel guide block; the JSON key epg holds the EpgDTO entries, which are exposed as
 * Schedules.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class EpgAllDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("channel_id")]
        public int ChannelId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("epg")]
        public List<EpgDTO> Schedules { get; set; }
    }
}
