/*
 * Hides its GameObject on enable when touch input is not supported.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv {
    public class TouchOnlyItem : MonoBehaviour {
        private void OnEnable() {
            gameObject.SetActive(AppInputWrapper.IsTouchSupported);
        }
    }
}
