// Stand-in for the Cast plug-in (com.ninevastudios.cast): one receiver on the network that a session connects to.
using System;
using UnityEngine;
using UnityStandIn;

namespace com.ninevastudios.cast
{
    public enum CastState { NotConnected, Connected }

    public class CastDevice
    {
        private readonly string _name;

        internal CastDevice(string name) => _name = name;

        public string GetFriendlyName() => _name;
    }

    public class CastSession
    {
        private readonly CastDevice _device;

        internal CastSession(CastDevice device) => _device = device;

        public CastDevice GetDevice() => _device;
    }

    public static class CastManager
    {
        private static Action<CastSession> _onSessionStarted;
        private static Action<string> _onError;
        private static Action<CastState> _onStateChanged;
        private static CastSession _session;

        public static void Initialize(Action<CastSession> onSessionStarted, Action<string> onError, Action<CastState> onStateChanged)
        {
            _onSessionStarted = onSessionStarted;
            _onError = onError;
            _onStateChanged = onStateChanged;
            _session = null;
        }

        /// <summary>
        /// No device picker is shown here: the first call connects a fixed device at once, and the
        /// next call ends that session and reports an error. The title and image are ignored.
        /// </summary>
        public static void ShowCastController(string title, Texture2D image) => Engine.Post(() =>
        {
            if (_session == null)
            {
                _session = new CastSession(new CastDevice("Living Room TV"));
                _onStateChanged?.Invoke(CastState.Connected);
                _onSessionStarted?.Invoke(_session);
            }
            else
            {
                _session = null;
                _onStateChanged?.Invoke(CastState.NotConnected);
                _onError?.Invoke("Session ended");
            }
        });

        public static void PlayMedia(string url, string title, string subtitle, string imageUrl)
        {
            // Nothing is cast here: while a session exists, the URL and title are only logged.
            if (_session != null) Engine.Log.WriteLine($"Cast: {url} {title}");
        }
    }
}
