/*
 * Genre id and name; VodGenreResponse lists these under "data".
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodGenreDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
