// Stands in for UnityEngine.UI's selectables: Selectable with automatic or explicit navigation, Button, InputField (typed text while selected).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandIn;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        public bool interactable = true;
        public ColorBlock colors;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };

        // Unity's rule: a parent CanvasGroup that is not interactable disables the selectable.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }

        public Selectable FindSelectableOnUp() => Find(navigation.selectOnUp, -1);
        public Selectable FindSelectableOnDown() => Find(navigation.selectOnDown, 1);
        public Selectable FindSelectableOnLeft() => Find(navigation.selectOnLeft, -1);
        public Selectable FindSelectableOnRight() => Find(navigation.selectOnRight, 1);

        // Explicit: the scene's link. Automatic (Unity's default): the nearest active, interactable,
        // navigable selectable that way; nothing is laid out here, so within the same parent, up and left
        // are the one before it in scene order, down and right the one after.
        private Selectable Find(Selectable target, int step)
        {
            if (navigation.mode == Navigation.Mode.Explicit) return target;
            if (navigation.mode != Navigation.Mode.Automatic || transform.parent == null) return null;
            var all = transform.parent.GetComponentsInChildren<Selectable>();
            for (var i = Array.IndexOf(all, this) + step; i >= 0 && i < all.Length; i += step)
            {
                if (all[i].IsInteractable() && all[i].navigation.mode != Navigation.Mode.None) return all[i];
            }
            return null;
        }

        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);

        public virtual void OnMove(AxisEventData eventData)
        {
            var next = eventData.moveDir switch
            {
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                _ => null
            };
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler, IScreenItem
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public string ScreenText => IsInteractable() ? "[button]" : "[button, disabled]";

        public virtual void OnPointerClick(PointerEventData eventData) => Press();

        public virtual void OnSubmit(BaseEventData eventData) => Press();

        private void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable, IPointerClickHandler, IUpdateSelectedHandler, IScreenItem
    {
        public enum ContentType { Standard = 0, Password = 7 }

        public class OnChangeEvent : UnityEvent<string> { }

        private string _text = "";
        public Graphic placeholder;
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (value == _text) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public string ScreenText => _text.Length == 0 ? "[input] (" + (placeholder as Text)?.text + ")"
            : "[input] " + Text.Quote(contentType == ContentType.Password ? new string('*', _text.Length) : _text);

        public virtual void OnPointerClick(PointerEventData eventData) => Select();

        // The field prints its placeholder itself, so the placeholder graphic is hidden.
        protected override void Start()
        {
            if (placeholder != null) placeholder.enabled = false;
        }

        // While selected the field has the keyboard, as a focused one does: it takes the frame's
        // typed characters ('\b' deletes the last one) and uses the event, so arrows and Return
        // do not navigate or submit.
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!IsInteractable()) return;
            eventData.Use();
            var value = _text;
            foreach (var c in Input.inputString)
            {
                if (c == '\b') value = value.Length > 0 ? value.Substring(0, value.Length - 1) : value;
                else if (!char.IsControl(c)) value += c;
            }
            text = value;
        }
    }
}
