/*
 * A channel entry that carries its own programme schedule list, as deserialized by Newtonsoft.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class ChannelEpgDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("channel_id")]
        public int ChannelId { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("protected")]
        public bool IsProtected { get; set; }

        /// <summary>
        /// This class reads the key epg, while ChannelDTO fills its property of the same name from
        /// has_epg.
        /// </summary>
        [JsonProperty("epg")]
        public bool IsHasEpg { get; set; }

        /// <summary>
        /// Stays null when the JSON has no schedules key.
        /// </summary>
        [JsonProperty("schedules")]
        public List<ScheduleDTO> Schedules { get; set; }
    }
}
