using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace com.ultimate.pelmerex.tv
{
    public class InputFieldArrowKeysHelper : MonoBehaviour
    {
        private EventSystem _system;

        private void Awake()
        {
            _system = EventSystem.current;
        }

        private void Update()
        {
            if (AppInputWrapper.Instance.IsTouchScreenKeyboardVisible())
            {
                return;
            }

            // Nothing to move from when no Selectable is selected.
            if (_system.currentSelectedGameObject == null || _system.currentSelectedGameObject.GetComponent<Selectable>() == null)
            {
                return;
            }

            if (AppInputWrapper.Instance.DownArrow)
            {
                var next = _system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                SelectGameObject(next);
            }
            else if (AppInputWrapper.Instance.UpArrow)
            {
                var next = _system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
                SelectGameObject(next);
            }
        }

        private void SelectGameObject(Component next)
        {
            if (next == null) return;
            var inputField = next.GetComponent<InputField>();
            if (inputField != null) inputField.OnPointerClick(new PointerEventData(_system));
            _system.SetSelectedGameObject(next.gameObject);
        }
    }
}
