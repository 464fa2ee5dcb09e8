/*
 * One VOD title as returned in library and search lists, with a nested country, playable videos
 * and category memberships; Year and Rating arrive as strings, while Views and Length are
 * integers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class MovieDTO
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("views")]
        public int Views { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("poster")]
        public string PosterUrl { get; set; }

        /// <summary>
        /// Length binds the key "lenght" exactly as spelled here; changing that string stops it
        /// binding.
        /// </summary>
        [JsonProperty("lenght")]
        public int Length { get; set; }

        [JsonProperty("year")]
        public string Year { get; set; }

        [JsonProperty("director")]
        public string Director { get; set; }

        [JsonProperty("actors")]
        public string Actors { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("country")]
        public CountryDTO Country { get; set; }

        /// <summary>
        /// VideoList and Categories stay null when their keys are absent.
        /// </summary>
        [JsonProperty("videos")]
        public List<VideoDTO> VideoList { get; set; }

        [JsonProperty("vodcategories")]
        public List<MovieCategoryDTO> Categories { get; set; }
    }
}
