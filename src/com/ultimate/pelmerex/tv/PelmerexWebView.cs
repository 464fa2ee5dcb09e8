/*
 * Web page viewer built on UniWebView, with a toolbar title. OpenInWebView instantiates the
 * "PelmerexWebView" prefab from Resources under a parent and calls Load. Page start and finish
 * events fade the native view out and in, and closing destroys the whole GameObject. It can
 * optionally close itself when the application is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.ultimate.pelmerex.tv {

    public class PelmerexWebView : MonoBehaviour {

        [Header("WebView")]
        [SerializeField]
        private UniWebView _webView;

        [Header("Toolbar")]
        [SerializeField]
        private UnityEngine.UI.Text _title;

        private bool _closeOnPause;

        private void Start() {
            // Starts invisible, so nothing shows until the first page finishes and fades it in.
            _webView.Alpha = 0f;

            _webView.OnPageStarted += (view, url) => {
                // Stops any running fade before starting a new one, so two coroutines never write
                // Alpha at once.
                StopAllCoroutines();
                StartCoroutine(TickAlpha(0.3f, false));
            };

            _webView.OnPageFinished += (view, code, url) => {
                StopAllCoroutines();
                StartCoroutine(TickAlpha(0.3f, true));
            };

            _webView.OnShouldClose += (view) => {
                Destroy(gameObject);
                return true;
            };
        }

        private void OnApplicationPause(bool pauseStatus) {
            if(_closeOnPause)
                Close();
        }

        public static void OpenInWebView(string url, string title, Transform parent, bool closeOnPause = false) {
            var webView = Instantiate(Resources.Load<PelmerexWebView>("PelmerexWebView"), parent: parent);
            webView.Load(url, title, closeOnPause);
        }

        public void Load(string url, string title, bool closeOnPause = false) {
            _closeOnPause = closeOnPause;
            _title.text = title;
            _webView.Load(url);
            _webView.Show(false);
        }

        public void Close() {
            _webView.Hide(false);

            Destroy(gameObject);
        }

        public void GoBackOrClose() {
            if (_webView.CanGoBack) {
                _webView.GoBack();
                return;
            }

            Close();
        }

        /// <summary>
        /// Eases Alpha from its current value toward the end value on a quadratic curve over
        /// duration seconds of unscaled time, so it also runs when Time.timeScale is 0; at 0.15 s
        /// of a 0.3 s fade, progress is 0.25.
        /// </summary>
        private IEnumerator TickAlpha(float duration, bool fadeIn = true) {
            float start = _webView.Alpha;
            float end = fadeIn ? 1.0f : 0.0f;
            float elapsed = 0.0f;

            while (elapsed < duration) {
                elapsed += Time.unscaledDeltaTime;

                _webView.Alpha = Mathf.Lerp(start, end, Mathf.Pow(elapsed / duration, 2));

                yield return null;
            }
        }
    }
}
