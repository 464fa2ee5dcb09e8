/*
 * Library category with id, sort position, name and its movies; MovieList stays null when "movies"
 * is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodCategoryDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("movies")]
        public List<MovieDTO> MovieList { get; set; }
    }
}
