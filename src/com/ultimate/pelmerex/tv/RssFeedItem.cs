/*
 * Shows one slideshow entry, either an image read from disk into a texture or a video opened on
 * the shared MediaPlayer. The owning panel sets the media and two callbacks: one fires when the
 * content is ready, the other when the item's time is up. For images that is a timer of _duration
 * seconds; for videos it is the end of playback. ShowItem places or slides the item into view, and
 * HideItem slides it out and destroys it. Disabling releases the media and parks the item, and
 * enabling again reopens it.
 */
using System.Collections;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace com.ultimate.pelmerex.tv
{
    public class RssFeedItem : MonoBehaviour
    {
        [Space]
        [Header("UI")]
        [SerializeField] private RawImage _image;
        [SerializeField] private DisplayUGUI _playerDisplay;
        [SerializeField] private RectTransform _rectTransform;

        [Space]
        [Header("Value")] 
        [SerializeField] private float _imageSlideSpeed; 


        public delegate void OnFeedDisappear();
        /// <summary>
        /// Raised when the item's time is up, by the image timer or by the video finishing; the
        /// panel then builds the next item.
        /// </summary>
        public OnFeedDisappear OnFeedDisappearCallback;

        public delegate void OnFeedLoad();

        /// <summary>
        /// Raised when the content is ready: at once for images, on the first video frame for
        /// videos.
        /// </summary>
        public OnFeedLoad OnFeedLoadCallback;
        
        private MediaPlayer _mediaPlayer;
        private string _filePath;
        private float _duration;
        private bool _isVideoFile;
        /// <summary>
        /// Set when the hide slide starts; a disable after that destroys the item instead of
        /// parking it.
        /// </summary>
        private bool _isDisappearing;
        /// <summary>
        /// Tells OnEnable to reopen the media instead of parking the item off-screen as on first
        /// enable.
        /// </summary>
        private bool _isDisabled;
        private bool _isAnimated;
        private float _itemWidth;

        private void Awake()
        {
            _itemWidth = _rectTransform.rect.width;
        }

        private void OnEnable()
        {
            if (_isDisabled)
            {
                _isDisabled = false;
                if(_isVideoFile)
                    _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, _filePath);
                else
                    ShowImageFromFile(_filePath);
            }
            else
                SetItemPositionX(_itemWidth);
        }

        private void OnDisable()
        {
            _isDisabled = true;
            // Cleared so that after re-enabling, ShowItem snaps to place instead of sliding.
            _isAnimated = false;
            StopAllCoroutines();
            // Cancels the pending image timer so it cannot advance the show while the item is
            // hidden; reloading the image starts a new one.
            CancelInvoke(nameof(CallFeedDisappear));

            if (_isDisappearing)
            {
                Destroy(gameObject);
                return;
            }
                
            // Reset to 0 so the item is in place when it is enabled and its media reopens.
            SetItemPositionX(0);
            
            if (_isVideoFile)
                _mediaPlayer.CloseMedia();
            else
                 Destroy(_image.texture);
        }

        private void OnDestroy()
        {
            if (_isVideoFile)
            {
                _mediaPlayer.CloseMedia();
                // The listener added in ShowVideoFromFile is removed only here.
                _mediaPlayer.Events.RemoveListener(MediaPlayerEventCallback);
            }
            else
                Destroy(_image.texture);
        }

        public void SetFeedMedia(string filePath, float duration, bool isVideoFile, MediaPlayer mediaPlayer, bool isAnimated)
        {
            _mediaPlayer = mediaPlayer;
            _isVideoFile = isVideoFile;
            _filePath = filePath;
            _duration = duration;
            _isAnimated = isAnimated;
            
            ShowVideoGameObject(_isVideoFile);
            
            if (_isVideoFile)
                ShowVideoFromFile(filePath);
            else
                ShowImageFromFile(filePath);
        }

        public void HideItem()
        {
            StartCoroutine(HideContentCoroutine());    
        }
        
        public void ShowItem()
        {
            if (_isAnimated)
                StartCoroutine(ShowContentCoroutine());
            else
                SetItemPositionX(0);
        }

        private void ShowVideoFromFile(string filePath)
        {
            _playerDisplay.CurrentMediaPlayer = _mediaPlayer;
            _mediaPlayer.Events.AddListener(MediaPlayerEventCallback);
            _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, filePath);
        }

        private void MediaPlayerEventCallback(MediaPlayer mediaPlayer, MediaPlayerEvent.EventType type, ErrorCode code)
        {
            // Events from the shared player are ignored while this item is disabled.
            if (_isDisabled) return;
            
            switch (type)
            {
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    OnFeedDisappearCallback.Invoke();
                    break;
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    OnFeedLoadCallback.Invoke();
                    break;
            }
        }

        private void ShowImageFromFile(string filePath)
        {
            var fileData = File.ReadAllBytes(filePath);
            var texture = new Texture2D(0, 0, TextureFormat.BGRA32, false);
            texture.LoadImage(fileData);  //..this will auto-resize the texture dimensions.
            _image.texture = texture;
            
            // An image is ready as soon as it is loaded, so the load callback fires at once and
            // the disappear timer starts.
            OnFeedLoadCallback.Invoke();
            Invoke(nameof(CallFeedDisappear), _duration);
        }

        private void ShowVideoGameObject(bool isShow)
        {
            _playerDisplay.gameObject.SetActive(isShow);
            _image.gameObject.SetActive(!isShow);
        }

        private IEnumerator ShowContentCoroutine()
        {
            // Slides from -width to 0 at _imageSlideSpeed * 10 units per second; e.g. width 1920
            // and speed 96 take about 2 s, and the last line snaps to exactly 0.
            for (var i = -_itemWidth; i <= 0; i += Time.deltaTime * _imageSlideSpeed * 10)
            {
                SetItemPositionX(i);
                yield return null;
            }

            SetItemPositionX(0);
        }

        private void CallFeedDisappear()
        {
            OnFeedDisappearCallback.Invoke();
        }

        private IEnumerator HideContentCoroutine()
        {
            _isDisappearing = true;
            // Slides from 0 to width, then destroys the object; OnDestroy then releases the
            // texture or closes the video.
            for (var i = 0f; i <= _itemWidth; i += Time.deltaTime * _imageSlideSpeed * 10)
            {
                SetItemPositionX(i);
                yield return null;
            }
            Destroy(gameObject);
        }

        private void SetItemPositionX(float position)
        {
            var anchoredPosition = _rectTransform.anchoredPosition;
            anchoredPosition.x = position;
            _rectTransform.anchoredPosition = anchoredPosition;
        }
    }
}
