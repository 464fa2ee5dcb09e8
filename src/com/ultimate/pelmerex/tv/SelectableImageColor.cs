using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Colours an image by whether its selectable is selected.
    /// </summary>
    public class SelectableImageColor : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private Image _image;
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
        /// The theme colour is used in both states; each state keeps its own alpha.
        /// </summary>
        public void SetColors(Color color)
        {
            color.a = _selectedColor.a;
            _selectedColor = color;
            color.a = _deselectedColor.a;
            _deselectedColor = color;
            UpdateColor();
        }

        private void UpdateColor()
        {
            _image.color = _isSelected ? _selectedColor : _deselectedColor;
        }
    }
}
