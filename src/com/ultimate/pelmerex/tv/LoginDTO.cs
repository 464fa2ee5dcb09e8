/*
 * Account and server data from a successful login, bound by the lowercase keys in its attributes;
 * every field, status and dates included, is kept as a string.
 */
using Newtonsoft.Json;

namespace com.ultimate.pelmerex.tv
{
    public class LoginDTO
    {
        [JsonProperty("token")]
        public string Token { get; set; }
        
        [JsonProperty("backupserver")]
        public string BackupServerUrl { get; set; }
        
        /// <summary>
        /// AirApiManager.SaveUserInfo stores Token and MediaServerUrl; CastController later
        /// prefixes channel logo paths with the stored media server.
        /// </summary>
        [JsonProperty("mediaserver")]
        public string MediaServerUrl { get; set; }
        
        [JsonProperty("epgserver")]
        public string EpgServerUrl { get; set; }
        
        [JsonProperty("login")]
        public string Username { get; set; }
        
        [JsonProperty("status")]
        public string Status { get; set; }
        
        [JsonProperty("firstname")]
        public string FirstName { get; set; }
        
        [JsonProperty("lastname")]
        public string LastName { get; set; }
        
        [JsonProperty("region")]
        public string Region { get; set; }
        
        [JsonProperty("packagename")]
        public string PackageName { get; set; }

        /// <summary>
        /// Package begin and expiry stay raw strings; no date parsing happens here.
        /// </summary>
        [JsonProperty("packagebegins")]
        public string PackageBegins { get; set; }

        [JsonProperty("packageexpires")]
        public string PackageExpires { get; set; }
        
        [JsonProperty("rss")]
        public string RssFeedUrl { get; set; }
    }
}
