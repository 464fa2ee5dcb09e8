/*
 * Holds a channel list that arrives under the JSON key "data", mapped by Newtonsoft into
 * ChannelList.
 */
using System.Collections.Generic;
using Network.API.Dto.Response;
using Newtonsoft.Json;

namespace Controllers.Network
{
    public class GroupChannelDataDTO
    {
       [JsonProperty("data")]
        public List<ChannelDTO> ChannelList { get; set; }
    }
}
