/*
 * Persists user account, device and feed settings in Unity's PlayerPrefs through paired static
 * setters and getters, each bound to one private key constant. Strings are stored as PlayerPrefs
 * strings, booleans as the ints 0 or 1 through Convert, and integers directly. Every getter
 * supplies a fallback that is returned when its key has never been written. Nothing here calls
 * PlayerPrefs.Save, so writes reach disk whenever Unity saves preferences.
 */
using System;
using UnityEngine;

namespace com.ultimate.pelmerex.tv {
    public static class AppPrefs {
        /// <summary>
        /// The string values are the stored names, and several differ from their constant names
        /// (KEY_PHONE_NUMBER is stored as "KEY_USER_KEY_PHONE_NUMBER"); changing a string makes
        /// values saved under the old name unreachable.
        /// </summary>
        private const string KEY_TOKEN = "KEY_TOKEN";
        private const string KEY_USERNAME = "KEY_USERNAME";
        private const string KEY_PASSWORD = "KEY_PASSWORD";
        private const string KEY_USER_EMAIL = "KEY_USER_EMAIL";
        private const string KEY_PHONE_NUMBER = "KEY_USER_KEY_PHONE_NUMBER";
        private const string KEY_MAC_ADDRESS = "KEY_MAC_ADDRESS";
        private const string KEY_MEDIA_SERVER = "KEY_MEDIA_SERVER";
        private const string KEY_TRIAL_REQUEST = "KEY_TRIAL_REQUEST";
        private const string KEY_UPDATE_RSS_FEED = "KEY_RSS_FEED";
        private const string KEY_RSS_FEED_URL = "KEY_RSS_FEED_URL";
        private const string KEY_UPDATE_INTERVAL = "KEY_UPDATE_INTERVAL";
        private const string KEY_PAYMENT_PLAN = "KEY_PAYMENT_PLAN";
        private const string KEY_MACMOBILE_TWO_AUTHORIZED = "KEY_MACMOBILE_TWO_AUTHORIZED";

        public static void SetToken(string token) {
            PlayerPrefs.SetString(KEY_TOKEN, token);
        }

        /// <summary>
        /// Returns "-1" rather than an empty string when no token has been saved, so callers can
        /// test for that value.
        /// </summary>
        public static string GetToken() {
            return PlayerPrefs.GetString(KEY_TOKEN, "-1");
        }

        /// <summary>
        /// Not read from storage: the same fixed value is returned regardless of anything saved.
        /// </summary>
        public static int GetSubsystem() {
            return 80777;
        }

        public static void SetUsername(string username) {
            PlayerPrefs.SetString(KEY_USERNAME, username);
        }

        public static string GetUsername() {
            return PlayerPrefs.GetString(KEY_USERNAME, "");
        }

        public static void SetPassword(string password) {
            PlayerPrefs.SetString(KEY_PASSWORD, password);
        }

        public static string GetPassword() {
            return PlayerPrefs.GetString(KEY_PASSWORD, "");
        }

        public static void SetUserEmail(string email) {
            PlayerPrefs.SetString(KEY_USER_EMAIL, email);
        }

        public static string GetUserEmail() {
            return PlayerPrefs.GetString(KEY_USER_EMAIL, "");
        }

        public static void SetPhoneNumber(string phoneNumber) {
            PlayerPrefs.SetString(KEY_PHONE_NUMBER, phoneNumber);
        }

        public static string GetPhoneNumber() {
            return PlayerPrefs.GetString(KEY_PHONE_NUMBER, "");
        }

        public static void SetMacAddress(string macAddress) {
            PlayerPrefs.SetString(KEY_MAC_ADDRESS, macAddress);
        }

        public static string GetMacAddress() {
            return PlayerPrefs.GetString(KEY_MAC_ADDRESS, "");
        }
        
        public static void SetMediaServer(string mediaServer) {
            PlayerPrefs.SetString(KEY_MEDIA_SERVER, mediaServer);
        }

        public static string GetMediaServer() {
            return PlayerPrefs.GetString(KEY_MEDIA_SERVER, "");
        }

        /// <summary>
        /// Convert.ToInt32 maps true to 1 and false to 0, and IsTrialSent turns any non-zero stored
        /// int back into true.
        /// </summary>
        public static void SetTrialSend(bool isSend) {
            PlayerPrefs.SetInt(KEY_TRIAL_REQUEST, Convert.ToInt32(isSend));
        }

        public static bool IsTrialSent() {
            return Convert.ToBoolean(PlayerPrefs.GetInt(KEY_TRIAL_REQUEST, 0));
        }

        public static void SetUpdateRssFeed(bool isUpdate) {
            PlayerPrefs.SetInt(KEY_UPDATE_RSS_FEED, Convert.ToInt32(isUpdate));
        }

        /// <summary>
        /// Defaults to 1, so RSS feed updating counts as enabled until it is turned off, unlike the
        /// other flags here, which default to false.
        /// </summary>
        public static bool IsUpdateEnabledForRssFeed() {
            return Convert.ToBoolean(PlayerPrefs.GetInt(KEY_UPDATE_RSS_FEED, 1));
        }

        public static void SetRssFeedUrl(string rssFeedUrl) {
            PlayerPrefs.SetString(KEY_RSS_FEED_URL, rssFeedUrl);
        }

        public static string GetRssFeedUrl() {
            return PlayerPrefs.GetString(KEY_RSS_FEED_URL, "");
        }

        public static void SetUpdateInterval(int interval) {
            PlayerPrefs.SetInt(KEY_UPDATE_INTERVAL, interval);
        }

        /// <summary>
        /// Falls back to the integer value of IntervalEnum.SixHours when nothing is saved; the
        /// setter stores whatever int it is given, with no range check.
        /// </summary>
        public static int GetUpdateInterval() {
            return PlayerPrefs.GetInt(KEY_UPDATE_INTERVAL, (int) IntervalEnum.SixHours);
        }

        public static void SetPaymentPlan(int paymentPlan) {
            PlayerPrefs.SetInt(KEY_PAYMENT_PLAN, paymentPlan);
        }

        /// <summary>
        /// Falls back to 48 when no plan has been saved.
        /// </summary>
        public static int GetPaymentPlan() {
            return PlayerPrefs.GetInt(KEY_PAYMENT_PLAN, 48);
        }

        public static void SetMacmobileTwoAuthorized(bool isMacmobileTwoAuthorized) {
            PlayerPrefs.SetInt(KEY_MACMOBILE_TWO_AUTHORIZED, Convert.ToInt32(isMacmobileTwoAuthorized));
        }

        public static bool IsMacmobileTwoAuthorized() {
            return Convert.ToBoolean(PlayerPrefs.GetInt(KEY_MACMOBILE_TWO_AUTHORIZED, 0));
        }
    }
}
