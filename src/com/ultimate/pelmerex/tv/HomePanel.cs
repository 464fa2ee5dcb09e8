/*
 * A home screen that previews the active TV channel in an AVPro MediaPlayer and sends input to the
 * settings menu or to the full player. PelmerexApiManager's data-load callback fetches the channel
 * URL, and SetSourcePath opens it. The FirstFrameReady listener marks the player as started and
 * hides the loading icon. _isPlayerStarted decides whether re-enabling resumes with Play or
 * fetches a fresh URL, so each path that calls CloseMedia also clears it.
 */
using System.Collections;
using com.ultimate.pelmerex.tv;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using HTTPRequest = BestHTTP.HTTPRequest;

namespace com.ultimate.pelmerex.tv
{
    public class HomePanel : MonoBehaviour
    {
        [SerializeField] private DataLoadingDialog _dataLoadingDialog;
        [SerializeField] private UpdateAppDialog _updateAppDialog;
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private GameObject _loadingIconDialog;
        [SerializeField] private GameObject _loadingIcon;
        [SerializeField] private GameObject _logoImage;

        [Space]
        [Header("Player")]
        [SerializeField] private MediaPlayer _mediaPlayer;
        
        private HTTPRequest _loadChannelUrlRequest;
        private RectTransform _rectTransform;
        /// <summary>
        /// Set in Start, so only enables after the first one can trigger a data reload from
        /// OnEnable.
        /// </summary>
        private bool _isPanelStarted;
        private bool _isPlayerStarted;


        private void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            _rectTransform = GetComponent<RectTransform>();
            // Runs the aspect check once, because earlier layout callbacks found no cached
            // _rectTransform.
            OnRectTransformDimensionsChange();
        }

        private void Start()
        {
            _isPanelStarted = true;
            AddMediaPlayerListener();
            
            Singleton<PelmerexApiManager>.Instance.OnDataLoadCallback += OnDataLoadCallback;
            // The callback is subscribed first, so a load started by this check reaches
            // OnDataLoadCallback.
            Singleton<PelmerexApiManager>.Instance.CheckIsDataActual();
        }

        private void Update()
        {
            if (IsDialogVisible())
            {
                return;
            }
            
            if (Singleton<AppInputWrapper>.Instance.LeftArrow)
            {
                // Going to settings closes the media. Clearing the flag makes the next enable
                // fetch a URL instead of calling Play on nothing.
                _isPlayerStarted = false;
                _mediaPlayer.CloseMedia();
                Singleton<MainNavigation>.Instance.OpenSettingListPanel();
                return;
            }

            if (Singleton<AppInputWrapper>.Instance.SubmitDown)
            {
                OnWatchNowClick();
            }
        }

        private void OnEnable()
        {
            // With fresh data, the player resumes or loads the stream. With stale data on a later
            // enable, it closes the player and asks for a reload, and the reload's callback loads
            // the URL.
            if (Utils.IsChannelsLoaded() && Utils.IsEpgActual())
            {
                CheckPlayerStarted();
            }
            else if (_isPanelStarted)
            {
                _isPlayerStarted = false;
                _mediaPlayer.CloseMedia();
                Singleton<PelmerexApiManager>.Instance.CheckIsDataActual();
            }
            StartCoroutine(AllowExitToHome());
        }

        private void OnDisable()
        {
            AbortRequest();
            // Uses Stop only when playback has started. The media stays open, so OnEnable can
            // resume it with Play.
            if (_isPlayerStarted)
            {
                _mediaPlayer.Stop();
            }
            // Also cancels a pending AllowExitToHome, which would otherwise set the flag back to
            // true after the panel is hidden.
            StopAllCoroutines();
            AppInputWrapper.AllowExitToHome = false;
        }

        private void OnRectTransformDimensionsChange()
        {
            // Unity can call this before Awake caches the component, so those early calls are
            // skipped.
            if (_rectTransform == null)
            {
                return;
            }
            
            var rect = _rectTransform.rect;
            var screenRatio = rect.width / rect.height;
            // The logo appears only for width-to-height ratios below 0.94. For example, 1080x1920
            // gives 0.5625 and shows it, while 1920x1080 gives about 1.78 and hides it.
            _logoImage.SetActive(screenRatio < 0.94f);
        }
        
        public void OnWatchNowClick()
        {
            // Records non-touch input before choosing. Without channels, it triggers a reload and
            // shows an error instead of opening the player.
            AppInputWrapper.UpdateTouchSupported(false);
            if (Utils.IsChannelsLoaded())
            {
                Singleton<MainNavigation>.Instance.OpenTvPlayerPanel();
            }
            else
            {
                Singleton<PelmerexApiManager>.Instance.CheckIsDataActual();
                Utils.ShowMessage(StringConstants.ERROR_TV_PLAYER_UNAVAILABLE);
            }
        }
        
        public void OpenMenuOnTouch()
        {
            if (IsDialogVisible())
            {
                return;
            }
            AppInputWrapper.UpdateTouchSupported(true);
            _isPlayerStarted = false;
            _mediaPlayer.CloseMedia();
            Singleton<MainNavigation>.Instance.OpenSettingListPanel();
        }
        
        public void ShowPanel()
        {
            gameObject.SetActive(true);
        }
        
        public void CloseWithDelay(float delay)
        {
            // Playback stops at once, but deactivation waits delay seconds. Invoke finds
            // SetInactive by its name.
            _mediaPlayer.Stop();
            Invoke(nameof(SetInactive), delay);
        }

        private void CheckPlayerStarted()
        {
            if (_isPlayerStarted)
            {
                _mediaPlayer.Play();
            }
            else
            {
                LoadActiveChannelUrl();
            }
        }
        
        private void OnDataLoadCallback()
        {
            // Ignores loads that finish while the panel is hidden. OnEnable deals with the data
            // when the panel returns.
            if (!gameObject.activeSelf)
            {
                return;
            }
            LoadActiveChannelUrl();
        }

        private void LoadActiveChannelUrl()
        {
            _loadingIcon.SetActive(true);
            _loadChannelUrlRequest = Singleton<PelmerexApiManager>.Instance.LoadActiveChannelUrl(false,
                SetSourcePath,
                (code, message) =>
                {
                    // On failure only the icon is hidden. On success it stays until
                    // FirstFrameReady.
                    _loadingIcon.SetActive(false);
                });
        }

        private void SetSourcePath(string url)
        {
            // Autoplay is requested only when no cast session is connected.
            _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, url, !CastController.Instance.IsConnected);
        }
        
        private void AddMediaPlayerListener()
        {
            _mediaPlayer.Events.AddListener((player, type, code) =>
            {
                if (type != MediaPlayerEvent.EventType.FirstFrameReady) return;
                
                _isPlayerStarted = true;
                // A visible panel restarts playback with Stop then Play. A hidden one only stops,
                // so nothing plays off screen.
                if (gameObject.activeSelf)
                {
                    _mediaPlayer.Stop();
                    _mediaPlayer.Play();
                }
                else
                {
                    _mediaPlayer.Stop();    
                }
                _loadingIcon.SetActive(false);
            });
        }

        private void SetInactive()
        {
            gameObject.SetActive(false);
        }

        private bool IsDialogVisible()
        {
            return _dataLoadingDialog.gameObject.activeSelf || _updateAppDialog.gameObject.activeSelf || 
                _showMessageDialog.gameObject.activeSelf || 
                _loadingIconDialog.activeSelf || AppManager.IsLoadingOverlayVisible();
        }

        private void AbortRequest()
        {
            Utils.AbortRequest(_loadChannelUrlRequest);
        }

        private IEnumerator AllowExitToHome()
        {
            yield return null;
            AppInputWrapper.AllowExitToHome = true;
        }
    }
}
