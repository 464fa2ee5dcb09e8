/*
 * Message dialog whose button recomputes touch support, hides the panel and asks MainNavigation to
 * open the parameters view for a login error; ShowPanel sets the text before activating.
 */
using System.Collections;
using BestHTTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class GoSettingsDialog : MonoBehaviour
    {
        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;

        [Space]
        [Header("UI")]
        [SerializeField] private Text _messageText;

        #region MonoBehaviour

        private void OnEnable()
        {
            StartCoroutine(nameof(HighlightSelection));
        }

        #endregion


        public void ShowPanel(string message)
        {
            _messageText.text = message;
            gameObject.SetActive(true);
        }

        public void OnButtonClick()
        {
            // Called with the default false, so touch support is reset to whether a touch is
            // present in this frame.
            AppInputWrapper.UpdateTouchSupported();
            gameObject.SetActive(false);
            Singleton<MainNavigation>.Instance.OpenParamsOnLoginError();
        }

        private IEnumerator HighlightSelection()
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
