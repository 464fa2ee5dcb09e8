using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Colours a button's text by whether the button is selected.
    /// </summary>
    public class ButtonTextSelector : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Text _text;
        [SerializeField] private Color _selectedColor = Color.white;
        [SerializeField] private Color _deselectedColor = Color.white;

        private bool _isSelected;

        public void OnSelect(BaseEventData eventData)
        {
            _isSelected = true;
            UpdateColor();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            _isSelected = false;
            UpdateColor();
        }

        /// <summary>
        /// The theme colour becomes the deselected text colour, keeping its alpha.
        /// </summary>
        public void SetMainColor(Color color)
        {
            color.a = _deselectedColor.a;
            _deselectedColor = color;
            UpdateColor();
        }

        private void UpdateColor()
        {
            _text.color = _isSelected ? _selectedColor : _deselectedColor;
        }
    }
}
