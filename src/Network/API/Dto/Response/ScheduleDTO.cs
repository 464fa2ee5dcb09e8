/*
 * One slot in ChannelEpgDTO.Schedules: begin and end kept as raw strings, an integer duration and
 * the nested ProgramDTO.
 */
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class ScheduleDTO
    {
        [JsonProperty("begin")]
        public string Begin { get; set; }

        [JsonProperty("end")]
        public string End { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("program")]
        public ProgramDTO Program { get; set; }
    }
}
