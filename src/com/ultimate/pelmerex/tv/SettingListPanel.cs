/*
 * Settings menu panel reached by keyboard or remote and touch, with handlers for its buttons. The
 * CanvasGroup's interactable flag is the lock: it is cleared while a download or logout request
 * runs and set again on completion, which also restores the remembered selection. The TV guide
 * opens at once when the stored schedule is current; otherwise the whole schedule is downloaded
 * and saved first. Logout clears local data and opens the authorization scene, after first
 * resetting the second mobile MAC on the server when that authorization is active.
 */
using System.Collections;
using System.Net;
using BestHTTP;
using Network.API;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class SettingListPanel : MonoBehaviour
    {
        [Header("Event System")]
        [SerializeField] private GameObject _selectOnEnable;

        [Space]
        [Header("UI")]
        [SerializeField] private CanvasGroup _canvasGroup;

        [Space]
        [Header("Animation")]
        [SerializeField] private Animator _animator;

        [Space]
        [Header("Dialog")]
        [SerializeField] private DataLoadingDialog _dataLoadingDialog;
        [SerializeField] private GameObject _loadingIcon;

        [Space]
        [Header("Touch Support")]
        [SerializeField] private Button _backButton;
        
        /// <summary>
        /// Selection restored when the panel is unlocked, and on enable if set.
        /// </summary>
        private GameObject _lastSelectedObject;
        /// <summary>
        /// Kept so OnDisable can abort a logout reset that is still in flight.
        /// </summary>
        private HTTPRequest _setMacmobileTwoRequest;

        private void OnEnable()
        {
            // Waits until the end of the frame before selecting the default or remembered control.
            StartCoroutine(nameof(HighlightSelection));
        }

        private void Update()
        {
            // Input is ignored while the panel is locked by a request or closed.
            if (!_canvasGroup.interactable) return;

            if (Singleton<AppInputWrapper>.Instance.RightArrow || Singleton<AppInputWrapper>.Instance.Back)
                Singleton<MainNavigation>.Instance.CloseSettingListPanel();
        }

        private void Awake()
        {
            // Replaces the serialized reference with the CanvasGroup on this object, so one must
            // be present.
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnDisable()
        {
            Utils.AbortRequest(_setMacmobileTwoRequest);
        }

        public void OnTvGuideClick()
        {
            if (Utils.IsEpgActual())
                Singleton<MainNavigation>.Instance.OpenTvGuidePanel(true);
            else
            {
                // Locks the panel during the download so a second click cannot start another
                // fetch.
                SetInteractable(false);
                _dataLoadingDialog.SetMessage(StringConstants.DOWNLOAD_CHANNELS_SCHEDULE);
                _dataLoadingDialog.gameObject.SetActive(true);
                PelmerexAPI.GetEpgAll((EpgAllResponse data) =>
                {
                    DbHelper.GetInstance().SaveEpgAllDtos(data.EpgAllList);
                    // The fetch time is stored in ticks together with the schedule.
                    ChannelPrefs.SetEpgUpdate(System.DateTime.Now.Ticks);

                    _dataLoadingDialog.gameObject.SetActive(false);
                    // An empty schedule is still saved and stamped; the user gets an error and the
                    // panel is unlocked.
                    if (data.EpgAllList.Count == 0)
                    {
                        Utils.ShowMessage(StringConstants.ERROR_TV_GUIDE_UNAVAILABLE);
                        SetInteractable(true);
                    }
                    else
                        Singleton<MainNavigation>.Instance.OpenTvGuidePanel(true);
                }, (HttpStatusCode code, string message) =>
                {
                    Utils.ShowMessage(message);
                    _dataLoadingDialog.gameObject.SetActive(false);
                    SetInteractable(true);
                });
            }
        }

        public void SetInteractable(bool isInteractable)
        {
            _canvasGroup.interactable = isInteractable;

            // Only unlocking restores the last selection; locking leaves the current selection as
            // it is.
            if (isInteractable)
                EventSystem.current.SetSelectedGameObject(_lastSelectedObject);
        }

        public void SetLastSelectedObject(GameObject selectedObject)
        {
            _lastSelectedObject = selectedObject;
        }

        public void ShowPanel()
        {
            // The back button is shown only on touch devices; keys use Update's close handling.
            _backButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
            _animator.SetBool("IsVisible", true);
            _canvasGroup.interactable = true;
        }

        public void ClosePanel()
        {
            _animator.SetBool("IsVisible", false);
            _canvasGroup.interactable = false;
        }

        public void OpenHelpUrl()
        {
            Singleton<MainNavigation>.Instance.OpenHelpUrl();
        }

        public void ShowNotImplementedMessage()
        {
            Utils.ShowMessage(StringConstants.ERROR_NOT_IMPLEMENTED);
        }

        public void OnEnterCouponClick()
        {
            // Coupon entry needs both a stored username and a stored password.
            if (string.IsNullOrEmpty(AppPrefs.GetUsername()) || string.IsNullOrEmpty(AppPrefs.GetPassword()))
                Utils.ShowMessage(StringConstants.ERROR_FILL_USERNAME_PASSWORD);
            else
                Singleton<MainNavigation>.Instance.OpenEnterCouponPanel();
        }

        public void OnInviteFreindsClick()
        {
            if (!AuthUtils.IsTokenExist())
                Utils.ShowMessage(StringConstants.ERROR_VERIFY_ACCOUNT);
            else
                Singleton<MainNavigation>.Instance.OpenInviteFriendsPanel();
        }

        public void OnMyAccountClick()
        {
            Singleton<MainNavigation>.Instance.OpenMyAccountUrl();
        }

        public void OnLogoutClick()
        {
            // With second mobile MAC authorization, the server value is reset to the default
            // before local data is cleared; otherwise logout is purely local.
            if (AppPrefs.IsMacmobileTwoAuthorized())
                ResetMacmobileTwo();
            else
            {
                Utils.ClearData();
                SceneNavigation.OpenAuthorizationScene();
            }
        }

        private void ResetMacmobileTwo()
        {
            // Locked with the spinner shown until one of the two callbacks runs.
            SetInteractable(false);
            _loadingIcon.SetActive(true);

            _setMacmobileTwoRequest = PelmerexAirAPI.SetMacmobileTwo(AppPrefs.GetUsername(), AppPrefs.GetPassword(),
                    PelmerexAirAPI.DEFAULT_MAC_MOBILE_2,
                    (data, args) =>
                    {
                        SetInteractable(true);
                        _loadingIcon.SetActive(false);
                        // Status is converted to a bool; false shows the server's error and keeps
                        // the user logged in.
                        if (System.Convert.ToBoolean(data.Status))
                        {
                            Utils.ClearData();
                            SceneNavigation.OpenAuthorizationScene();
                        }
                        else
                            Utils.ShowMessage(data.Error);
                    },
                    (code, message, args) =>
                    {
                        SetInteractable(true);
                        _loadingIcon.SetActive(false);
                        Utils.ShowMessage(message);
                    }
                );
        }

        private IEnumerator HighlightSelection()
        {
            yield return new WaitForEndOfFrame();
            // Falls back to the configured default when nothing was selected before.
            EventSystem.current.SetSelectedGameObject(_lastSelectedObject == null ? _selectOnEnable : _lastSelectedObject);
        }
    }
}
