/*
 * Shows short toast messages and a loading overlay. ShowToast sets the text, shows the toast and
 * schedules HideToast; the overlay stays as set until ShowLoadingOverlay changes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Toast messages that hide themselves and the loading overlay, above every scene.
    /// </summary>
    public class SystemCanvas : MonoBehaviour
    {
        [SerializeField] private GameObject _toast;
        [SerializeField] private Text _toastText;
        [SerializeField] private GameObject _loadingOverlay;
        [SerializeField] private float _toastDuration = 3f;

        public void ShowToast(string message)
        {
            _toastText.text = message;
            _toast.SetActive(true);
            // A new toast restarts the timer: one at t=0 and another at t=2 with a duration of 3 s
            // hide at t=5, not at t=3.
            CancelInvoke(nameof(HideToast));
            Invoke(nameof(HideToast), _toastDuration);
        }

        public void ShowLoadingOverlay(bool value)
        {
            _loadingOverlay.SetActive(value);
        }

        public bool IsLoadingOverlayVisible()
        {
            return _loadingOverlay.activeSelf;
        }

        private void HideToast()
        {
            _toast.SetActive(false);
        }
    }
}
