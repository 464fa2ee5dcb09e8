/*
 * Moves UI focus between Selectables with the up and down arrows, following each Selectable's
 * navigation neighbours. A target that is an InputField also receives a pointer click before it is
 * selected. The helper does nothing while the touch-screen keyboard is visible.
 */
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
            // The EventSystem is captured once, so a different one made current later is not
            // picked up.
            _system = EventSystem.current;
        }

        private void Update()
        {
            if (AppInputWrapper.Instance.IsTouchScreenKeyboardVisible())
            {
                return;
            }

            // Down is checked first, so if both arrows register in the same frame only the
            // downward move happens.
            if (AppInputWrapper.Instance.DownArrow && IsSelectableSelected())
            {
                var next = _system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();
                SelectGameObject(next);
            }
            else if (AppInputWrapper.Instance.UpArrow && IsSelectableSelected())
            {
                var next = _system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();
                SelectGameObject(next);
            }
        }

        /// <summary>
        /// Nothing to move from when no Selectable is selected.
        /// </summary>
        private bool IsSelectableSelected()
        {
            return _system.currentSelectedGameObject != null && _system.currentSelectedGameObject.GetComponent<Selectable>() != null;
        }

        private void SelectGameObject(Component next)
        {
            // When there is no neighbour in that direction, focus stays where it is.
            if (next == null) return;
            var inputField = next.GetComponent<InputField>();
            if (inputField != null) inputField.OnPointerClick(new PointerEventData(_system));
            _system.SetSelectedGameObject(next.gameObject);
        }
    }
}
