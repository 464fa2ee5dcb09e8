/*
 * Channel group as sent with EPG data: the same id, position, name and logo keys as TvGroupDTO,
 * but "channels" is a list of ChannelEpgDTO.
 */
using System.Collections.Generic;
using Network.API.Dto.Response;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class TvGroupEpgDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        
        [JsonProperty("position")]
        public int Position { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("logo")]
        public string Logo { get; set; }
        
        [JsonProperty("channels")]
        public List<ChannelEpgDTO> ChannelEpgList { get; set; }
    }
}
