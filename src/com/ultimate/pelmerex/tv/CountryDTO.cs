/*
 * Country name and code bound from JSON "name" and "code" keys; MovieDTO nests it.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class CountryDTO
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
