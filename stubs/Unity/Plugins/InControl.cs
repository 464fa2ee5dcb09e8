// Stand-in for InControl: player actions with working keyboard bindings; there is no gamepad.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum Key { LeftArrow, RightArrow, UpArrow, DownArrow }

    public enum InputControlType
    {
        DPadUp, DPadDown, DPadLeft, DPadRight, LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        RightStickButton, Action1, Action2, Action3, Action4
    }

    public class OneAxisInputControl
    {
        private float _nextRepeat;

        public float StateThreshold { get; set; }
        public float FirstRepeatDelay { get; set; } = 0.8f;
        public float RepeatDelay { get; set; } = 0.1f;
        public bool State { get; private set; }
        public bool WasPressed { get; private set; }
        public bool WasReleased { get; private set; }
        public bool WasRepeated { get; private set; }

        internal void Update(bool down)
        {
            WasPressed = down && !State;
            WasReleased = !down && State;
            WasRepeated = false;
            if (WasPressed)
            {
                _nextRepeat = Time.time + FirstRepeatDelay;
            }
            else if (down && Time.time >= _nextRepeat)
            {
                WasRepeated = true;
                _nextRepeat = Math.Max(_nextRepeat + RepeatDelay, Time.time);
            }
            State = down;
        }
    }

    public class PlayerAction : OneAxisInputControl
    {
        private readonly List<KeyCode[]> _keys = new List<KeyCode[]>();

        /// <summary>
        /// The name is dropped, so the action keeps no name, unlike InControl.
        /// </summary>
        public PlayerAction(string name, PlayerActionSet owner) => owner.Actions.Add(this);

        public void AddDefaultBinding(params Key[] keys) => _keys.Add(Array.ConvertAll(keys, k => Enum.Parse<KeyCode>(k.ToString())));

        /// <summary>
        /// Gamepad bindings are ignored here, so only keyboard bindings can trigger an action.
        /// </summary>
        public void AddDefaultBinding(InputControlType control) { }

        internal void Poll() => Update(_keys.Exists(combo => Array.TrueForAll(combo, UnityEngine.Input.GetKey)));
    }

    public abstract class PlayerActionSet
    {
        internal readonly List<PlayerAction> Actions = new List<PlayerAction>();

        protected PlayerActionSet() => InputManager.Sets.Add(new WeakReference<PlayerActionSet>(this));

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        public void Destroy() => InputManager.Sets.RemoveAll(s => !s.TryGetTarget(out var set) || set == this);
    }

    public class InputDevice
    {
        /// <summary>
        /// Always false here. In InControl it reports whether the device has recent input.
        /// </summary>
        public bool IsActive => false;
    }

    public static class InputManager
    {
        internal static readonly List<WeakReference<PlayerActionSet>> Sets = new List<WeakReference<PlayerActionSet>>();

        public static InputDevice ActiveDevice { get; } = new InputDevice();

        internal static void BeginFrame()
        {
            Sets.RemoveAll(s => !s.TryGetTarget(out _));
            foreach (var s in Sets.ToArray())
                if (s.TryGetTarget(out var set))
                    foreach (var action in set.Actions) action.Poll();
        }
    }
}
