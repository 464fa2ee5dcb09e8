/*
 * Maps one live-TV channel entry from JSON: its ids, list position, name, two logo addresses and
 * flags for protection and guide availability.
 */
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class ChannelDTO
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

        /// <summary>
        /// The JSON key logo2 fills TransparentLogo, so the property can be renamed freely as long
        /// as the attribute stays.
        /// </summary>
        [JsonProperty("logo2")]
        public string TransparentLogo { get; set; }

        [JsonProperty("protected")]
        public bool IsProtected { get; set; }

        [JsonProperty("has_epg")]
        public bool IsHasEpg { get; set; }
    }
}
