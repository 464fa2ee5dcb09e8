/*
 * Debug settings panel that toggles a key-logging overlay on and off and shows its state as
 * "Enable" or "Disable". Whenever the panel is enabled, it moves UI focus to a chosen object so
 * remote or controller navigation starts there.
 */
using System.Collections;
using System.Collections.Generic;
using com.ultimate.pelmerex.tv;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv {
    public class DebugSettings : MonoBehaviour {
        [Header("Event System")]
        [SerializeField]
        private GameObject _selectOnEnable;
        
        [Space]
        [Header("UI")]
        [SerializeField]
        private Text _keyLogValue;

        [Space]
        [Header("Script")]
        [SerializeField]
        private KeyLog _keyLog;

        /// <summary>
        /// Starts false whatever the KeyLog object's state in the scene is, so the first click
        /// always activates it.
        /// </summary>
        private bool _isKeyLogEnabled;

        private void OnEnable() {
            StartCoroutine(HighlightSelection());
        }

        private void Start() {
            UpdateKeyLogValue();
        }

        public void OnKeyLogClick() {
            _isKeyLogEnabled = !_isKeyLogEnabled;
            _keyLog.gameObject.SetActive(_isKeyLogEnabled);
            UpdateKeyLogValue();
        }

        private void UpdateKeyLogValue() {
            _keyLogValue.text = _isKeyLogEnabled ? "Enable" : "Disable";
        }

        /// <summary>
        /// Waits for the end of the frame so the selection is set after this frame's UI updates.
        /// </summary>
        private IEnumerator HighlightSelection() {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
