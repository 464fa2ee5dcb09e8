using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// One-line log helpers called as Debug members.
    /// </summary>
    public static class DebugExtensions
    {
        extension(Debug)
        {
            public static void LogGetRequest(string tag, Uri uri)
            {
                Debug.Log($"[{tag}] GET {uri}");
            }

            public static void LogPostRequest(string tag, Uri uri, string body)
            {
                Debug.Log($"[{tag}] POST {uri} {body}");
            }

            public static void LogPostRequest(string tag, Uri uri, Dictionary<string, string> fields)
            {
                Debug.Log($"[{tag}] POST {uri} " + string.Join("&", fields.Select(f => f.Key + "=" + f.Value)));
            }

            public static void LogDetailsFormat(string tag, string format, params object[] args)
            {
                Debug.Log($"[{tag}] " + string.Format(format, args));
            }
        }
    }
}
