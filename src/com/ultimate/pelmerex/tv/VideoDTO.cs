/*
 * Playable video entry of a movie: a numeric id, a title and a format string.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VideoDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }
    }
}
