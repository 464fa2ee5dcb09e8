// Stand-in for Unity's scripting lifecycle: Behaviour, MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awake, _on, _started, _dying;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Sync();
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject.Live;

        internal void Sync()
        {
            if (_destroyed) return;
            if (!_awake && _gameObject.Live)
            {
                _awake = true;
                Engine.Call(this, "Awake");
            }
            var want = _enabled && !_dying && _gameObject.Live && !_destroyed;
            if (want && !_on)
            {
                _on = true;
                Engine.Call(this, "OnEnable");
            }
            else if (!want && _on)
            {
                _on = false;
                Engine.Call(this, "OnDisable");
            }
            if ((_dying || !_gameObject.Live) && this is MonoBehaviour m) m.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        }

        private Coroutine Begin(IEnumerator routine)
        {
            if (!_gameObject.Live)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.Routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine) => Stop(c => c._root == routine);
        public void StopAllCoroutines() => Stop(c => true);

        private void Stop(Func<Coroutine, bool> match)
        {
            foreach (var c in Engine.Routines.Where(c => c._owner == this && match(c)).ToList()) c.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            if (Engine.FindMethod(GetType(), methodName, 0) == null)
                Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
            else
                Engine.Invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, Time.frameCount));
        }

        public void CancelInvoke(string methodName) => Engine.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) => _seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _frame, _mark;
        private float _until;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal void Stop() => _done = true;

        internal bool Ready(bool endOfFrame) => _wait switch
        {
            WaitForEndOfFrame => endOfFrame && _mark < Engine.Mark,
            WaitForSeconds => !endOfFrame && Time.frameCount > _frame && Time.time >= _until,
            Coroutine c => !endOfFrame && c._done,
            _ => !endOfFrame && Time.frameCount > _frame
        };

        internal void Step()
        {
            try
            {
                while (!_done && _stack.Count > 0)
                {
                    var e = _stack.Peek();
                    if (!e.MoveNext())
                    {
                        _stack.Pop();
                        continue;
                    }
                    if (e.Current is IEnumerator nested)
                    {
                        _stack.Push(nested);
                        continue;
                    }
                    _wait = e.Current;
                    _frame = Time.frameCount;
                    _mark = Engine.Mark;
                    if (_wait is WaitForSeconds w) _until = Time.time + w._seconds;
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            _done = true;
        }
    }
}
