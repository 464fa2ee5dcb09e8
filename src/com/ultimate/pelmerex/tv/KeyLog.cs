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
            
            for (int i = 0; i <= 1000; i++) {
                KeyCode peep;
                try {
                    peep = (KeyCode) i;
                }
                catch (InvalidCastException) {
                    continue;
                }
            
                if (Singleton<AppInputWrapper>.Instance.GetKeyDown(peep)) {
                    _keyLogText.text = $"{i}: {peep}";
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
