/*
 * TV channel group with id, ordering position, name and logo path; its "channel" key holds a
 * single GroupChannelDataDTO object rather than a list.
 */
using Controllers.Network;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class TvGroupDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }
        
        [JsonProperty("channel")]
        public GroupChannelDataDTO GroupChannelDataDto { get; set; }
    }
}
