/*
 * Detects swipes and single taps from the first touch on a UI RectTransform and reports them
 * through serialized UnityEvents. A gesture starts when a touch begins inside the rect. It is
 * evaluated when the touch ends inside the rect, or as soon as the finger is seen outside the rect
 * in any phase. HandleSwipe clears the started flag and drops gestures slower than the maximum
 * swipe time. It tests the vertical and horizontal axes independently, so a diagonal swipe can
 * raise one event of each.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace com.ultimate.pelmerex.tv {
    public class TouchDetector : MonoBehaviour {
        [Header("Values")] 
        [SerializeField]
        private float _minSwipeDistY;

        [SerializeField]
        private float _minSwipeDistX;

        [SerializeField]
        private float _maxSwipeTime = 0.5f;

        [SerializeField]
        private float _maxTapTime = 0.3f;

        [Space]
        [Header("Events")]
        [SerializeField]
        private UnityEvent _onLeftSwipe;

        [SerializeField]
        private UnityEvent _onRightSwipe;

        [SerializeField]
        private UnityEvent _onDownSwipe;

        [SerializeField]
        private UnityEvent _onUpSwipe;

        [SerializeField]
        private UnityEvent _onSingleTap;

        private Vector2 _startPos;
        private RectTransform _rect;
        private float _touchBegin;
        private bool _isSwipeBegan;

        public bool ShouldReactToTaps { get; set; } = true;

        private void Awake() {
            _rect = GetComponent<RectTransform>();
        }

        public void Update() {
            if(Input.touchCount <= 0)
                return;
            
            // Only the first touch is tracked; further fingers are ignored.
            var touch = Input.touches[0];

            // The point test uses Camera.main. Leaving the rect mid-gesture ends the gesture at
            // once, with the current position as its end point.
            if (!RectTransformUtility.RectangleContainsScreenPoint(_rect, touch.position, Camera.main)) {
                if (_isSwipeBegan)
                    HandleSwipe(touch);
                
                return;
            }

            switch (touch.phase) {
                case TouchPhase.Began:
                    _isSwipeBegan = true;
                    _touchBegin = Time.time;
                    _startPos = touch.position;
                    break;
                case TouchPhase.Ended:
                    if (_isSwipeBegan)
                        HandleSwipe(touch);
                    break;
            }
        }

        private void HandleSwipe(Touch touch) {
            _isSwipeBegan = false;

            // With the default 0.5 s, a touch held for 0.6 s produces neither a swipe nor a tap.
            if (Time.time - _touchBegin > _maxSwipeTime)
                return;
            
            // Each axis distance is the absolute difference of one coordinate: start (100,200) and
            // end (160,50) give vertical 150 and horizontal 60.
            var verticalSlide = (new Vector3(0, touch.position.y, 0) - new Vector3(0, _startPos.y, 0)).magnitude;
            if (verticalSlide > _minSwipeDistY) {
                float direction = Mathf.Sign(touch.position.y - _startPos.y);


                if (direction > 0f) {
                    _onUpSwipe.Invoke();
                } else if (direction < 0f) {
                    _onDownSwipe.Invoke();
                }
            }

            var horizontalSlide = (new Vector3(touch.position.x, 0, 0) - new Vector3(_startPos.x, 0, 0)).magnitude;
            if (horizontalSlide > _minSwipeDistX) {
                float direction = Mathf.Sign(touch.position.x - _startPos.x);

                if (direction > 0f) {
                    _onRightSwipe.Invoke();
                } else if (direction < 0f) {
                    _onLeftSwipe.Invoke();
                }
            }

            // A tap needs a duration under _maxTapTime (0.3 s by default) and movement at or below
            // both thresholds, so it never fires together with a swipe.
            if (Time.time - _touchBegin < _maxTapTime && verticalSlide <= _minSwipeDistY && horizontalSlide <= _minSwipeDistX) {
                if(ShouldReactToTaps)
                    _onSingleTap.Invoke();
            }
        }
    }
}
