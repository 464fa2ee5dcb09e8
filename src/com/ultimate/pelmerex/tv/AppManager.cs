/*
 * Persistent singleton owning the SystemCanvas; its static toast and loading-overlay helpers
 * forward through Instance, so an AppManager with the canvas assigned must exist before they are
 * called.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class AppManager : PersistentSingleton<AppManager>
    {
        [SerializeField] private SystemCanvas _systemCanvas;

        public static bool IsStandalone =>
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer;

        private void Start()
        {
            // Touch input is enabled only on handheld devices that TvChecker does not report as a
            // TV.
            var isTouchSupported = !TvChecker.IsTv() && SystemInfo.deviceType == DeviceType.Handheld;
            AppInputWrapper.UpdateTouchSupported(isTouchSupported);
        }

        public static void ShowToast(string message)
        {
            Instance._systemCanvas.ShowToast(message);
        }

        public static void ShowLoadingOverlay(bool value)
        {
            Instance._systemCanvas.ShowLoadingOverlay(value);
        }

        public static bool IsLoadingOverlayVisible()
        {
            return Instance._systemCanvas.IsLoadingOverlayVisible();
        }
    }
}
