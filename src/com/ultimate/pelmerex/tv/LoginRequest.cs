/*
 * Login body whose toJson output uses the short keys in its attributes, for example DeviceModel as
 * "dmodel", ClientVersion as "cver" and Pass as "pass".
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class LoginRequest : JsonSerializable<LoginRequest>
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("pass")]
        public string Pass { get; set; }

        [JsonProperty("serial")]
        public string Serial { get; set; }

        [JsonProperty("device")]
        public string DeviceType { get; set; }
        
        [JsonProperty("dmodel")]
        public string DeviceModel { get; set; }

        [JsonProperty("dver")]
        public string DeviceVersion { get; set; }

        [JsonProperty("cver")]
        public string ClientVersion { get; set; }

        /// <summary>
        /// Subsystem and Region serialize as JSON numbers, and IsVideoRestricted as a JSON boolean
        /// under "rvideos".
        /// </summary>
        [JsonProperty("subsystem")]
        public int Subsystem { get; set; }

        [JsonProperty("region")]
        public int Region { get; set; }

        [JsonProperty("rvideos")]
        public bool IsVideoRestricted { get; set; }
    }
}
