/*
 * Shows the most recent key pressed as "number: KeyCode name" in a text field, reading input
 * through the AppInputWrapper singleton.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv {
    public class KeyLog : MonoBehaviour {
        [SerializeField]
        private Text _keyLogText;
        
        private void Update() {
            if (!Singleton<AppInputWrapper>.Instance.AnyKeyDown())
                return;
            
            // On frames with any key down, walks the integer key codes from 0 to 1000 and stops at
            // the first one reported down, so only the lowest-numbered of several simultaneous
            // keys is shown.
            for (int i = 0; i <= 1000; i++) {
                KeyCode keyCode;
                try {
                    keyCode = (KeyCode) i;
                }
                catch (InvalidCastException) {
                    continue;
                }
            
                if (Singleton<AppInputWrapper>.Instance.GetKeyDown(keyCode)) {
                    _keyLogText.text = $"{i}: {keyCode}";
                    break;
                }
            }
        }

        [UsedImplicitly]
        private void SetText(string msg) {
            _keyLogText.text = msg;
        }
    }
}
