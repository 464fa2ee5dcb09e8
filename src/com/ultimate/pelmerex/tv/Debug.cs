using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// UnityEngine's Debug with one-line log helpers; the app's namespace finds it first.
    /// </summary>
    public class Debug : UnityEngine.Debug
    {
        /// <summary>
        /// The password in the query is masked.
        /// </summary>
        public static void LogGetRequest(string tag, Uri uri)
        {
            Log($"[{tag}] GET " + Regex.Replace(uri.ToString(), "(password=)[^&]*", "$1***"));
        }

        public static void LogPostRequest(string tag, Uri uri, string body)
        {
            Log($"[{tag}] POST {uri} {body}");
        }

        public static void LogPostRequest(string tag, Uri uri, Dictionary<string, string> fields)
        {
            Log($"[{tag}] POST {uri} " + string.Join("&", fields.Select(f => f.Key + "=" + f.Value)));
        }

        public static void LogDetailsFormat(string tag, string format, params object[] args)
        {
            Log($"[{tag}] " + string.Format(format, args));
        }
    }
}
