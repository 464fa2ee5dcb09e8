/*
 * Nudges a ScrollRect vertically toward a selected child so it stays inside the visible window.
 * Each call moves only part of the way, scaled by Time.deltaTime and scrollSpeed, so reaching the
 * target takes repeated calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv {
    public class VerticalScrollToSelection : MonoBehaviour {
        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private RectTransform _scrollRectWindow;

        [SerializeField]
        private float scrollSpeed = 10.0f;

        public void UpdateVerticalScrollPosition(RectTransform selection) {
            // Negated so that items further down the list have larger positive positions,
            // comparable with the content's anchored y.
            float position = -selection.anchoredPosition.y;
            float length = selection.rect.height;
            float maskLength = _scrollRectWindow.rect.height;

            float listAnchorPosition = _scrollRect.content.anchoredPosition.y;

            float offset = GetScrollOffset(position, listAnchorPosition, length, maskLength);

            _scrollRect.verticalNormalizedPosition +=
                (offset * 2) / _scrollRect.content.rect.height * Time.deltaTime * scrollSpeed;
        }

        /// <summary>
        /// Positive when the item lies above the window top plus one item height, negative when its
        /// bottom passes the window bottom, otherwise 0. With anchor 100, length 50, mask 300 and
        /// position 500, the result is 400 - 550 = -150.
        /// </summary>
        private float GetScrollOffset(float position, float listAnchorPosition, float targetLength, float maskLength) {
            if (position < listAnchorPosition + targetLength) {
                return listAnchorPosition + targetLength - position;
            }

            if (position + targetLength > listAnchorPosition + maskLength) {
                return (listAnchorPosition + maskLength) - (position + targetLength);
            }

            return 0;
        }
    }
}
