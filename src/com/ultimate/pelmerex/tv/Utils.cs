using System;
using BestHTTP;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public static class Utils
    {
        public static void AbortRequest(HTTPRequest request)
        {
            if (request != null)
            {
                request.Abort();
            }
        }

        /// <summary>
        /// Forgets the account and everything downloaded for it; the device's MAC and the settings stay.
        /// </summary>
        public static void ClearData()
        {
            AppPrefs.SetToken("-1");
            AppPrefs.SetUsername("");
            AppPrefs.SetPassword("");
            AppPrefs.SetUserEmail("");
            AppPrefs.SetPhoneNumber("");
            AppPrefs.SetMediaServer("");
            AppPrefs.SetMacmobileTwoAuthorized(false);
            ChannelPrefs.SetChannelUpdate(0);
            ChannelPrefs.SetEpgUpdate(0);
            DbHelper.GetInstance().ClearAll();
        }

        public static void ShowMessage(string message)
        {
            AppManager.ShowToast(message);
        }

        public static string GetAppVersion()
        {
            return Application.version;
        }

        public static bool IsChannelsLoaded()
        {
            return DbHelper.GetInstance().GetAllChannels().Count > 0;
        }

        /// <summary>
        /// The guide counts as current for the chosen number of hours after its download; with updates
        /// disabled, once downloaded it stays current.
        /// </summary>
        public static bool IsEpgActual()
        {
            var update = ChannelPrefs.GetEpgUpdate();
            if (update == 0)
            {
                return false;
            }
            var interval = AppPrefs.GetUpdateInterval();
            return interval == (int) IntervalEnum.Disabled ||
                   DateTime.Now.Ticks - update < TimeSpan.FromHours(interval).Ticks;
        }
    }
}
