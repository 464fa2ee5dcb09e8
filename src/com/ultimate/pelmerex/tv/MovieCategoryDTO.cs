/*
 * Category a movie belongs to, with id, name and integer sort position; nested in
 * MovieDTO.Categories.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class MovieCategoryDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }
    }
}
