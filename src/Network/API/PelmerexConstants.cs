/*
 * Backend endpoint addresses, each built by appending a path to BASE_URL.
 */
namespace Network.API
{
    public class PelmerexConstants
    {
        /// <summary>
        /// Static initializers run in textual order, so BASE_URL must stay declared first. If it
        /// were moved below the others, it would still be null when they are built, and POST_LOGIN
        /// would become just "login".
        /// </summary>
        public static readonly string BASE_URL = "https://api.tvbackend.example/api/v1/";
        public static readonly string POST_LOGIN = BASE_URL + "login";
        public static readonly string POST_TRIAL_REQUEST = BASE_URL + "trialrequest";
        public static readonly string GET_CHANNEL_LIST = BASE_URL + "channel_list";
        public static readonly string GET_CHANNEL_LIST_WITH_EPG = BASE_URL + "channel_listwithepg";
        public static readonly string GET_CHANNEL_URL = BASE_URL + "channel_url";
        public static readonly string GET_EPG = BASE_URL + "epg";
        public static readonly string GET_EPG_ALL = BASE_URL + "epgall";
        public static readonly string GET_VOD_GENRE_LIST = BASE_URL + "vod_genres";
        public static readonly string GET_VOD_LIBRARY = BASE_URL + "vod_library";
        public static readonly string GET_VOD_INFO = BASE_URL + "vod_info";
        public static readonly string GET_VOD_URL = BASE_URL + "vod_url";
        public static readonly string GET_VOD_SEARCH = BASE_URL + "vod_search";
    }
}
