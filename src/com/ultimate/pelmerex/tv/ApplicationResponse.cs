/*
 * Deserializes the "apps" JSON array into packageList, a list of ApplicationDTO, through fromJson.
 */
using System.Collections.Generic;
using Network.API.Dto.Response;
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class ApplicationResponse : JsonSerializable<ApplicationResponse>
    {
        [JsonProperty("apps")]
        public List<ApplicationDTO> packageList { get; set; }
    }
}
