/*
 * Binds the "vodlibrary" array to VodCategoryList, each category holding movies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class VodLibraryResponse
    {
        [JsonProperty("vodlibrary")]
        public List<VodCategoryDTO> VodCategoryList { get; set; }
    }
}
