/*
 * Stores channel state in PlayerPrefs: the active channel id, the URL being played, and the times
 * of the last channel and EPG updates. Times are long tick counts kept as strings, because
 * PlayerPrefs has no 64-bit integer type.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv {
    public static class ChannelPrefs {
        /// <summary>
        /// The stored name says POSITION while the constant says ID; changing the string would lose
        /// the saved value.
        /// </summary>
        private const string KEY_ACTIVE_CHANNEL_ID = "KEY_ACTIVE_CHANNEL_POSITION";
        private const string KEY_CHANNEL_UPDATE = "KEY_CHANNEL_UPDATE";
        private const string KEY_EPG_UPDATE = "KEY_EPG_UPDATE";
        private const string KEY_CURRENT_CHANNEL_URL = "KEY_CURRENT_CHANNEL_URL";

        public static void SetChannelUpdate(long timeTicks) {
            PlayerPrefs.SetString(KEY_CHANNEL_UPDATE, timeTicks.ToString());
        }

        /// <summary>
        /// A missing key yields "0" and unparsable text also yields 0, so both cases look the same
        /// to callers.
        /// </summary>
        public static long GetChannelUpdate () {
            return long.TryParse(PlayerPrefs.GetString(KEY_CHANNEL_UPDATE, "0"), out long last) 
                ? last 
                : 0;
        }

        public static void SetEpgUpdate(long timeTicks) {
            PlayerPrefs.SetString(KEY_EPG_UPDATE, timeTicks.ToString());
        }

        public static long GetEpgUpdate () {
            return long.TryParse(PlayerPrefs.GetString(KEY_EPG_UPDATE, "0"), out long last) 
                ? last 
                : 0;
        }

        public static void SetActiveChannelId(int id) {
            PlayerPrefs.SetInt(KEY_ACTIVE_CHANNEL_ID, id);
        }

        public static int GetActiveChannelId() {
            return PlayerPrefs.GetInt(KEY_ACTIVE_CHANNEL_ID, 0);
        }

        public static void SetCurrentChannelUrl(string url) {
            PlayerPrefs.SetString(KEY_CURRENT_CHANNEL_URL, url);
        }

        public static string GetCurrentChannelUrl() {
            return PlayerPrefs.GetString(KEY_CURRENT_CHANNEL_URL, "");
        }
    }
}
