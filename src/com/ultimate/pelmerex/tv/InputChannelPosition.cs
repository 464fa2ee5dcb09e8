/*
 * Collects the digits typed on the remote into a number and shows it while typing goes on. Each
 * key press pushes back a deadline. Once the deadline passes, Update looks up the channel at that
 * position in DbHelper, clears the input and passes the channel's id to every added listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Shows the channel number being typed; after a pause it hands the id of the channel with
    /// that number to the listeners.
    /// </summary>
    public class InputChannelPosition : MonoBehaviour
    {
        [SerializeField]
        private Text _positionText;
        [SerializeField]
        private float _inputDelay = 2f;

        private Action<int> _listeners;
        private string _position = "";
        /// <summary>
        /// The Time.time at which the typed number is applied; each key press sets it _inputDelay
        /// seconds ahead.
        /// </summary>
        private float _applyTime;

        private void Start()
        {
            Clear();
        }

        private void Update()
        {
            if (_position.Length == 0 || Time.time < _applyTime)
            {
                return;
            }

            // Digits typed within the delay form one number: "1" then "2" within 2 s gives 12,
            // looked up 2 s after the last key. Text that does not parse as an int gives no
            // channel.
            var channel = int.TryParse(_position, out var position)
                ? DbHelper.GetInstance().GetChannelByPosition(position)
                : null;
            // The input is cleared before the listeners run, so a number without a channel is
            // simply dropped.
            Clear();

            if (channel != null)
            {
                _listeners?.Invoke(channel.Id);
            }
        }

        private void OnDisable()
        {
            // A half-typed number is not applied after the object is enabled again.
            Clear();
        }

        public void AddListener(Action<int> listener)
        {
            _listeners += listener;
        }

        public void OnNumberKeyPressed(string number)
        {
            _position += number;
            _applyTime = Time.time + _inputDelay;
            _positionText.text = _position;
            _positionText.enabled = true;
        }

        private void Clear()
        {
            _position = "";
            _positionText.text = "";
            _positionText.enabled = false;
        }
    }
}
