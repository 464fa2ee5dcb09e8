// Stand-in for AVPro Video: a media player that keeps its path and play state (no decoding) and its uGUI display.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityStandIn;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL }

    public enum ErrorCode { None }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { FirstFrameReady, FinishedPlaying }
    }

    public class MediaPlayer : MonoBehaviour, IScreenItem
    {
        /// <summary>
        /// Every path that is not http or https plays as a fixed five-second clip here, while the
        /// real player finishes at the media's own duration.
        /// </summary>
        private const float LocalVideoSeconds = 5f;

        private enum PlayState { Closed, Opening, Playing, Paused, Stopped, Finished }

        private PlayState _state;
        private string _path;
        private bool _autoPlay;
        private int _openFrame;
        private float _position;

        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public bool MediaOpened => _state != PlayState.Closed;
        public string ScreenText => _state == PlayState.Closed ? "[media closed]" : $"[media {_state.ToString().ToLowerInvariant()} {_path}]";

        /// <summary>
        /// The path type is ignored and opening never fails here, so the first frame is reported
        /// one frame later for any path.
        /// </summary>
        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            _path = path;
            _autoPlay = autoPlay;
            _state = PlayState.Opening;
            _openFrame = Time.frameCount;
            _position = 0f;
            return true;
        }

        public void Play()
        {
            if (_state == PlayState.Opening) _autoPlay = true;
            else if (_state != PlayState.Closed)
            {
                if (_state == PlayState.Finished) _position = 0f;
                _state = PlayState.Playing;
            }
        }

        public void Pause() => Halt(PlayState.Paused);
        public void Stop() => Halt(PlayState.Stopped);

        public void CloseMedia()
        {
            _state = PlayState.Closed;
            _path = null;
        }

        /// <summary>
        /// No frame is read here: the given texture comes back untouched, or a new 1×1 texture if
        /// none is given, whereas the real player copies the video frame into it.
        /// </summary>
        public Texture2D ExtractFrame(Texture2D target, double timeSeconds = -1d, bool accurateSeek = true, int timeoutMs = 1000, int timeThresholdMs = 100) =>
            target ?? new Texture2D(1, 1);

        private void Halt(PlayState state)
        {
            if (_state == PlayState.Opening) _autoPlay = false;
            else if (_state is PlayState.Playing or PlayState.Paused or PlayState.Stopped) _state = state;
        }

        private void Update()
        {
            if (_state == PlayState.Opening && Time.frameCount > _openFrame)
            {
                _state = _autoPlay ? PlayState.Playing : PlayState.Stopped;
                Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            }
            else if (_state == PlayState.Playing && !IsStream())
            {
                _position += Time.deltaTime;
                if (_position < LocalVideoSeconds) return;
                _state = PlayState.Finished;
                Events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
            }
        }

        private bool IsStream() => _path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _path.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
    }

    public class DisplayUGUI : MonoBehaviour
    {
        public MediaPlayer CurrentMediaPlayer { get; set; }
    }
}
