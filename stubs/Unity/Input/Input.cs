// Stands in for UnityEngine.Input (the legacy input manager), Touch and TouchPhase; fed by UnityStandIn.Player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool down)> _pending = new List<(KeyCode, bool)>();
        private static string _typed = "";
        private static Touch[] _nextTouches = Array.Empty<Touch>();

        public static string inputString { get; private set; } = "";
        public static Touch[] touches { get; private set; } = Array.Empty<Touch>();
        public static int touchCount => touches.Length;
        public static bool anyKeyDown => _down.Count > 0 || inputString.Length > 0;

        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        internal static void Press(KeyCode key)
        {
            _pending.Add((key, true));
            // Characters come from the key code alone, so Shift is ignored and A gives 'a', unlike
            // Unity, whose inputString holds the text the keyboard actually produced.
            var i = key - KeyCode.Keypad0;
            var c = key == KeyCode.Backspace ? '\b'
                : key >= KeyCode.Space && key <= KeyCode.Tilde ? (char) key
                : i >= 0 && i < 15 ? "0123456789./*-+"[i] : '\0';
            if (c != '\0') _typed += c;
        }

        internal static void Release(KeyCode key) => _pending.Add((key, false));

        internal static void Type(string text) => _typed += text;

        internal static void SetTouch(Touch touch) => _nextTouches = new[] { touch };

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (var (key, down) in _pending)
            {
                if (down ? _held.Add(key) : _held.Remove(key)) (down ? _down : _up).Add(key);
            }
            _pending.Clear();
            inputString = _typed;
            _typed = "";
            touches = _nextTouches;
            _nextTouches = Array.Empty<Touch>();
        }

        internal static void Reset()
        {
            _held.Clear();
            _pending.Clear();
            _typed = "";
            _nextTouches = Array.Empty<Touch>();
            BeginFrame();
        }
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }
}
