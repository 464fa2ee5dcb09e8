/*
 * Loads channel data from the API into the local database and fetches stream URLs on demand.
 * CheckIsDataActual aborts pending loads, then LoadChannelList either reuses stored channels or
 * downloads them. In both cases it continues to LoadAllChannelEpg, which ends by invoking
 * OnDataLoadCallback once the guide is stored or found current. An Unauthorized response starts a
 * fresh login through AirApiManager with the saved credentials; this class, as its listener,
 * restarts the channel load on success or leaves the scene on failure. At start it also checks the
 * package list for a newer version of this app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using BestHTTP;
using Network.API;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace com.ultimate.pelmerex.tv
{
    public class PelmerexApiManager : Singleton<PelmerexApiManager>, AirApiListener
    {
        public delegate void DataLoadCallback();

        public delegate void LoadChannelUrlSuccess(string url);

        public delegate void LoadChannelUrlError(HttpStatusCode code, String message);

        [Header("Dialog")]
        [SerializeField] private DataLoadingDialog _dataLoadingDialog;
        [SerializeField] private ShowMessageDialog _showMessageDialog;
        [SerializeField] private UpdateAppDialog _updateAppDialog;

        [Space]
        [Header("Url Load Error Text")]
        [SerializeField] private Text _homePanelErrorText;
        [SerializeField] private Text _guidePanelErrorText;
        [SerializeField] private Text _tvPlayerPanelErrorText;

        private const int SWISSCOM_GROUP_ID = 58;
        private const int ADULT_GROUP_ID = 45;

        /// <summary>
        /// Invoked without a null check on both completion paths of LoadAllChannelEpg, so it must
        /// be assigned before CheckIsDataActual runs or a login completes.
        /// </summary>
        public DataLoadCallback OnDataLoadCallback;

        /// <summary>
        /// Only the most recent URL request is kept, so AbortRequests cancels just that one when
        /// several were started.
        /// </summary>
        private HTTPRequest _getChannelUrlRequest;
        private HTTPRequest _loadChannelListRequest;
        private HTTPRequest _loadEpgRequest;
        private HTTPRequest _applicationInfoRequest;
        /// <summary>
        /// Handle of the running one-second error display, kept so ClearErrorMessage can stop it
        /// before a new URL load.
        /// </summary>
        private Coroutine _hideErrorMessageCoroutine;
        private AirApiManager _airApiManager;

        private void Start()
        {
            _airApiManager = new AirApiManager(this);
            _applicationInfoRequest = PelmerexAPI.GetApplicationInfo(data =>
            {
                // A package matches only with the same identifier and a higher VersionNumber, and
                // Application.version must parse as a plain int. For example, version "12" with a
                // listed VersionNumber of 13 shows the update dialog, while equal numbers do not.
                var update = data.packageList.Find(app => app.PackageName == Application.identifier &&
                                                          app.VersionNumber > int.Parse(Application.version));
                if (update != null) _updateAppDialog.ShowPanel(update);
            }, (code, message) => { });
        }

        private void OnDestroy()
        {
            // Login requests are aborted only here, not in OnDisable.
            if (_airApiManager != null) _airApiManager.AbortRequests();
        }

        private void OnDisable()
        {
            // The application info request is aborted separately because AbortRequests does not
            // cover it; this lets CheckIsDataActual reuse AbortRequests without cancelling the
            // version check.
            AbortRequests();
            Utils.AbortRequest(_applicationInfoRequest);
        }


        public void CheckIsDataActual()
        {
            AbortRequests();
            LoadChannelList();
        }

        public HTTPRequest LoadActiveChannelUrl(bool isLog, LoadChannelUrlSuccess loadChannelUrlSuccess,
            LoadChannelUrlError loadChannelUrlError)
        {
            // Uses the Id from the database row for the stored active channel rather than the
            // stored value directly.
            var activeChannelModel = DbHelper.GetInstance().GetChannelById(ChannelPrefs.GetActiveChannelId());
            return LoadChannelUrlById(activeChannelModel.Id, loadChannelUrlSuccess, loadChannelUrlError, isLog);
        }

        public HTTPRequest LoadChannelUrlById(int id, LoadChannelUrlSuccess loadChannelUrlSuccess,
            LoadChannelUrlError loadChannelUrlError, bool isLog = false)
        {
            // Negative ids are sent as their absolute value, so -15 requests channel 15; Math.Abs
            // throws OverflowException for int.MinValue.
            id = Math.Abs(id);
            // Clears any earlier URL error text and stops its hide timer before the new request.
            ClearErrorMessage();

            _getChannelUrlRequest = PelmerexAPI.GetChannelUrl(id, isLog,
                data =>
                {
                    var channelUrl = data.ChannelUrl;
                    ChannelPrefs.SetCurrentChannelUrl(channelUrl);
                    loadChannelUrlSuccess.Invoke(channelUrl);
                }, (code, message) =>
                {
                    // On Unauthorized only a re-login starts and the caller's error callback is
                    // not invoked; a successful login reloads the channel list rather than
                    // retrying this URL.
                    if (code == HttpStatusCode.Unauthorized)
                    {
                        AuthorizeUser();
                    }

                    else
                    {
                        // Other errors show the message on all three panels for one second and
                        // then reach the caller.
                        _hideErrorMessageCoroutine = StartCoroutine(SetUrlLoadErrorMessage(message));
                        loadChannelUrlError.Invoke(code, message);
                    }
                });

            return _getChannelUrlRequest;
        }

        private void LoadChannelList()
        {
            // With channels already stored, the favorite group is handled and the download is
            // skipped; otherwise the list is fetched with the loading dialog shown.
            if (Utils.IsChannelsLoaded())
            {
                DbHelper.GetInstance().HandleFavoriteGroup();
                LoadAllChannelEpg();
            }
            else
            {
                ShowLoadingDialog(StringConstants.DOWNLOAD_CHANNELS);
                _loadChannelListRequest = PelmerexAPI.GetChannelList(HandleLoadChannelsResponse,
                    (code, message) =>
                    {
                        CloseLoadingDialog();
                        OnError(code, message);
                    });
            }
        }

        private void HandleLoadChannelsResponse(ChannelListResponse data)
        {
            CloseLoadingDialog();
            var tvGroupList = data.TvGroupList;
            // Groups are filtered before saving, so empty and excluded groups never reach the
            // database.
            CheckGroups(tvGroupList);
            DbHelper.GetInstance().SaveGroupsWithChannels(tvGroupList);
            // The previously active channel stays active if it is still in the database after
            // saving. Otherwise the first channel of the first remaining group is used, which
            // requires at least one group to survive CheckGroups.
            ChannelPrefs.SetActiveChannelId(GetActiveChannelId(tvGroupList[0].GroupChannelDataDto.ChannelList[0].Id));
            // Stores the load time in ticks for later freshness checks.
            ChannelPrefs.SetChannelUpdate(DateTime.Now.Ticks);
            LoadAllChannelEpg();
        }

        private int GetActiveChannelId(int defaultValue)
        {
            var activeId = ChannelPrefs.GetActiveChannelId();
            if (!DbHelper.GetInstance().IsChannelExist(activeId))
            {
                return defaultValue;
            }

            return activeId;
        }

        private void CheckGroups(List<TvGroupDTO> tvGroupList)
        {
            var removeList = new List<TvGroupDTO>();
            // Groups to remove are collected first and removed after the loop, so the list is not
            // changed while it is indexed. Example: groups 3 (no channels), 45 (five channels) and
            // 7 (two channels) leave only group 7.
            for (var i = 0; i < tvGroupList.Count; i++)
            {
                var groupDto = tvGroupList[i];
                if (groupDto.GroupChannelDataDto.ChannelList.Count == 0)
                {
                    removeList.Add(groupDto);
                }
                else if (groupDto.Id == SWISSCOM_GROUP_ID || groupDto.Id == ADULT_GROUP_ID)
                {
                    removeList.Add(groupDto);
                }
            }

            foreach (var removeGroup in removeList)
            {
                tvGroupList.Remove(removeGroup);
            }
        }

        private void LoadAllChannelEpg()
        {
            // If the stored guide is current, the flow completes at once without a request.
            if (Utils.IsEpgActual())
            {
                CloseLoadingDialog();
                OnDataLoadCallback.Invoke();
            }
            else
            {
                ShowLoadingDialog(StringConstants.DOWNLOAD_CHANNELS_SCHEDULE);
                _loadEpgRequest = PelmerexAPI.GetEpgAll(HandleLoadEpgResponse,
                    (code, message) =>
                    {
                        OnError(code, message);
                        CloseLoadingDialog();
                    });
                // Guide data for all channels is large, so the connect and total timeouts are raised
                // to two minutes.
                _loadEpgRequest.ConnectTimeout = TimeSpan.FromMinutes(2);
                _loadEpgRequest.Timeout = TimeSpan.FromMinutes(2);
            }
        }

        private void HandleLoadEpgResponse(EpgAllResponse data)
        {
            DbHelper.GetInstance().SaveEpgAllDtos(data.EpgAllList);
            // The timestamp is stored after the guide is saved and before the callback runs.
            ChannelPrefs.SetEpgUpdate(DateTime.Now.Ticks);

            CloseLoadingDialog();
            OnDataLoadCallback.Invoke();
        }

        private void ShowLoadingDialog(string message)
        {
            _dataLoadingDialog.gameObject.SetActive(true);
            _dataLoadingDialog.SetMessage(message);
        }

        private void CloseLoadingDialog()
        {
            _dataLoadingDialog.gameObject.SetActive(false);
        }

        private IEnumerator SetUrlLoadErrorMessage(string message)
        {
            // The chained assignment writes the same message to the home, guide and player error
            // texts.
            _homePanelErrorText.text = _guidePanelErrorText.text = _tvPlayerPanelErrorText.text = message;
            // WaitForSeconds uses scaled time, so the text stays longer if Time.timeScale is below
            // 1.
            yield return new WaitForSeconds(1f);
            ClearErrorMessage();
        }

        private void ClearErrorMessage()
        {
            if (_hideErrorMessageCoroutine != null)
            {
                StopCoroutine(_hideErrorMessageCoroutine);
                _hideErrorMessageCoroutine = null;
            }

            _homePanelErrorText.text = _guidePanelErrorText.text = _tvPlayerPanelErrorText.text = "";
        }

        private void OnError(HttpStatusCode statusCode, String message)
        {
            // Unauthorized starts a re-login and NotFound shows the message; any other status
            // produces no further action here.
            if (statusCode == HttpStatusCode.Unauthorized)
            {
                AuthorizeUser();
            }

            else if (statusCode == HttpStatusCode.NotFound)
            {
                Utils.ShowMessage(message);
            }
        }

        private void AuthorizeUser()
        {
            // Pending login requests are aborted first, so overlapping Unauthorized responses
            // leave only the latest authorization running.
            _airApiManager.AbortRequests();
            _airApiManager.AuthorizeUser(AppPrefs.GetUsername(), AppPrefs.GetPassword());
        }

        private void AbortRequests()
        {
            Utils.AbortRequest(_loadChannelListRequest);
            Utils.AbortRequest(_getChannelUrlRequest);
            Utils.AbortRequest(_loadEpgRequest);
        }

        #region AirApiListener

        /// <summary>
        /// A rejected login clears stored data and returns to the authorization scene once the
        /// message is confirmed.
        /// </summary>
        public void OnUserNotExists()
        {
            _showMessageDialog.ShowPanel(StringConstants.ERROR_INVALID_USERNAME_PASSWORD, () =>
            {
                Utils.ClearData();
                SceneNavigation.OpenAuthorizationScene();
            });
        }

        public void OnSubscriptionExpired()
        {
            SceneNavigation.OpenSubscriptionScene();
        }

        /// <summary>
        /// Restarts from LoadChannelList without aborting, so the flow again ends in
        /// OnDataLoadCallback.
        /// </summary>
        public void OnSuccessLogin()
        {
            LoadChannelList();
        }

        /// <summary>
        /// Any other login failure takes the same path as OnUserNotExists but shows the server's
        /// message.
        /// </summary>
        public void OnRequestError(String message)
        {
            _showMessageDialog.ShowPanel(message, () =>
            {
                Utils.ClearData();
                SceneNavigation.OpenAuthorizationScene();
            });
        }

        #endregion
    }
}
