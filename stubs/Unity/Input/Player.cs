// Stands in for Unity's player loop and the user: runs frames and applies input commands read one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityStandIn
{
    public class Player
    {
        private const double FrameMs = 1000 / 30.0;
        private readonly TextReader _input;
        private readonly TextWriter _output;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private double _due;
        private bool _running;
        private bool _quit;

        public Player(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
        }

        public void Run()
        {
            var queue = new ConcurrentQueue<string>();
            var ended = false;
            new Thread(() =>
            {
                string line;
                while ((line = _input.ReadLine()) != null) queue.Enqueue(line);
                Volatile.Write(ref ended, true);
            }) { IsBackground = true }.Start();
            _running = true;
            _due = _clock.Elapsed.TotalMilliseconds;
            while (!_quit && !Engine.QuitRequested)
            {
                if (queue.TryDequeue(out var line)) Execute(line);
                else if (Volatile.Read(ref ended) && queue.IsEmpty) break;
                else Frame();
            }
            _running = false;
        }

        public void Execute(string line)
        {
            line = line.TrimEnd('\r', '\n');
            var space = line.IndexOf(' ');
            var command = space < 0 ? line.Trim() : line.Substring(0, space);
            var text = space < 0 ? "" : line.Substring(space + 1);
            var arg = text.Trim();
            var args = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (command)
                {
                    case "":
                        break;
                    case "key":
                        Key(arg, 0);
                        break;
                    case "hold":
                        Key(args[0], Seconds(args[1]));
                        break;
                    case "type":
                        Input.Type(text);
                        Frame();
                        break;
                    // A click only calls the click handlers on the named object or its nearest
                    // parent that has one, with no raycast and no press or release event, unlike a
                    // Unity pointer click, which follows pointer down and up on the object under
                    // the pointer.
                    case "click":
                    case "select":
                        var target = FindActive(arg);
                        if (target == null) _output.WriteLine("no object " + arg);
                        else if (command == "click") ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                        else EventSystem.current.SetSelectedGameObject(target);
                        Frame();
                        break;
                    case "swipe":
                        var to = arg switch
                        {
                            "left" => Vector2.left,
                            "right" => Vector2.right,
                            "up" => Vector2.up,
                            "down" => Vector2.down,
                            _ => throw new FormatException()
                        };
                        Gesture(to * 100, to * 200, to * 300);
                        break;
                    case "tap":
                        Gesture(Vector2.zero);
                        break;
                    // What the TV box's native side sends: a remote's key code to OnKeyDown, nothing else.
                    case "send":
                        if (args.Length != 3 || args[1] != "OnKeyDown" || !int.TryParse(args[2], out _)) throw new FormatException("send NAME OnKeyDown CODE");
                        var receiver = GameObject.Find(args[0]);
                        if (receiver == null) _output.WriteLine("no object " + args[0]);
                        else receiver.SendMessage(args[1], args[2]);
                        Frame();
                        break;
                    case "wait":
                        Wait(Seconds(arg));
                        break;
                    case "screen":
                        _output.Write(Screen());
                        break;
                    case "quit":
                        _quit = true;
                        break;
                    default:
                        _output.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                _output.WriteLine($"bad command: {line} ({e.Message})");
            }
        }

        public string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine($"== {SceneManager.GetActiveScene().name} ==");
            var selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            foreach (var root in Engine.SceneObjects()) Print(text, root, 0, selected);
            return text.ToString();
        }

        private static void Print(StringBuilder text, GameObject go, int depth, GameObject selected)
        {
            if (!go.activeSelf) return;
            foreach (var component in go.GetComponents<Component>())
            {
                if (component is IScreenItem item && (!(component is Behaviour behaviour) || behaviour.enabled) && item.ScreenText != null)
                    text.Append(' ', depth * 2).Append(go == selected ? '*' : ' ').Append(go.name).Append(": ").AppendLine(item.ScreenText);
            }
            for (var i = 0; i < go.transform.childCount; i++) Print(text, go.transform.GetChild(i).gameObject, depth + 1, selected);
        }

        private static GameObject FindActive(string name)
        {
            foreach (var root in Engine.SceneObjects())
            {
                var found = FindIn(root, name);
                if (found != null) return found;
            }
            return null;
        }

        private static GameObject FindIn(GameObject go, string name)
        {
            if (!go.activeSelf) return null;
            if (go.name == name) return go;
            for (var i = 0; i < go.transform.childCount; i++)
            {
                var found = FindIn(go.transform.GetChild(i).gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        private static float Seconds(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private void Key(string name, float seconds)
        {
            if (!Enum.TryParse(name, true, out KeyCode key)) throw new FormatException();
            Input.Press(key);
            if (seconds > 0) Wait(seconds);
            else Frame();
            Input.Release(key);
            Frame();
        }

        // One finger from the screen centre through the given offsets: Began, Moved..., Ended.
        private void Gesture(params Vector2[] offsets)
        {
            var centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            var last = centre;
            for (var i = 0; i <= offsets.Length; i++)
            {
                var position = i == 0 ? centre : centre + offsets[i - 1];
                var phase = i == 0 ? TouchPhase.Began : i == offsets.Length ? TouchPhase.Ended : TouchPhase.Moved;
                // deltaTime is fixed at one frame period of 1/30 s, unlike Unity, where
                // Touch.deltaTime is the time since the touch last changed.
                Input.SetTouch(new Touch { fingerId = 0, position = position, deltaPosition = position - last, deltaTime = (float) FrameMs / 1000, phase = phase });
                last = position;
                Frame();
            }
        }

        // Runs frames for the given real seconds, at least one.
        private void Wait(float seconds)
        {
            var end = _clock.Elapsed.TotalSeconds + seconds;
            do Frame(true);
            while (_clock.Elapsed.TotalSeconds < end && !Engine.QuitRequested);
        }

        // One frame; paced to about 30 a second in Run and while waiting.
        private void Frame(bool paced = false)
        {
            Engine.Step();
            if (!paced && !_running) return;
            _due += FrameMs;
            var sleep = _due - _clock.Elapsed.TotalMilliseconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromMilliseconds(sleep));
            else _due = _clock.Elapsed.TotalMilliseconds;
        }
    }
}
