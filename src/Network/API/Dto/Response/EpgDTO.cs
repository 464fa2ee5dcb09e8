/*
 * One guide entry with a title, a description, begin and end as 64-bit numbers, and an integer
 * duration; ScheduleDTO carries the same times as strings.
 */
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class EpgDTO
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("begin")]
        public long Begin { get; set; }

        [JsonProperty("end")]
        public long End { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }
    }
}
