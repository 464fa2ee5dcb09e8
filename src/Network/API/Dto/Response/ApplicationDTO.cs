/*
 * Describes one installable application entry as Newtonsoft maps it from JSON: display text,
 * thumbnail, package name, an integer version number and the path of its APK.
 */
using Newtonsoft.Json;

namespace Network.API.Dto.Response
{
    public class ApplicationDTO
    {
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("package_name")]
        public string PackageName { get; set; }

        [JsonProperty("version_number")]
        public int VersionNumber { get; set; }

        [JsonProperty("apk_path")]
        public string ApkPath { get; set; }
    }
}
