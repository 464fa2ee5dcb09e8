/*
 * The title and description of a programme, nested inside ScheduleDTO under the key program.
 */
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class ProgramDTO
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
