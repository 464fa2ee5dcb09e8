/*
 * Single-button message dialog: ShowPanel sets the text and a callback and activates the panel. OK
 * closes it after a short delay, clears the selection and then runs the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace com.ultimate.pelmerex.tv
{
    public class ShowMessageDialog : MonoBehaviour
    {
        public delegate void SumbitClickCallback();

        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;

        [SerializeField] private Text _text;

        private SumbitClickCallback _onSubmitClicked;

        #region MonoBehaviour

        private void OnEnable()
        {
            StartCoroutine(nameof(HighlightSelection));
        }

        #endregion

        public void ShowPanel(string message, SumbitClickCallback onSubmitClicked)
        {
            _text.text = message;
            // The callback is invoked without a null check in CloseDialog, so callers pass an
            // empty lambda when nothing should follow.
            _onSubmitClicked = onSubmitClicked;
            gameObject.SetActive(true);
        }

        public void OnButtonOkClick()
        {
            // The close runs 0.1 s later through MonoBehaviour.Invoke rather than in the click
            // itself.
            Invoke(nameof(CloseDialog), 0.1f);
        }

        private void CloseDialog()
        {
            EventSystem.current.SetSelectedGameObject(null);
            // The panel is hidden before the callback runs, so a callback that calls ShowPanel on
            // this dialog reactivates it and OnEnable selects the button again.
            gameObject.SetActive(false);
            _onSubmitClicked.Invoke();
        }

        private IEnumerator HighlightSelection()
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
