/*
 * A result dialog for coupon entry. ShowDialog sets a title and a message and activates the
 * dialog, each enable moves selection to a configured object, and OK asks MainNavigation to close
 * the whole coupon panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class EnterCouponDialog : MonoBehaviour
    {
        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;
        
        [Space]
        [Header("UI")]
        [SerializeField] private Text _value;
        [SerializeField] private Text _title;
        
        private void OnEnable()
        {
            // The coroutine is started by its name, so renaming HighlightSelection breaks this
            // call without a compile error.
            StartCoroutine("HighlightSelection");
        }
        
        public void ShowDialog(string title, string text)
        {
            _title.text = title;
            _value.text = text;
            gameObject.SetActive(true);
        }
        
        public void OnOkClick()
        {
            Singleton<MainNavigation>.Instance.CloseEnterCouponPanel();
        }

        private IEnumerator HighlightSelection()
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(_selectOnEnable);
        }
    }
}
