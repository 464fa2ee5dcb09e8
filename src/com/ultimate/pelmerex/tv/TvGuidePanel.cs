/*
 * Drives a programme guide screen made of a recycled vertical list of channel rows and a details
 * area for the highlighted programme. Each row shows its programmes for a two-hour window, and a
 * video player previews the active channel. Channels come from DbHelper, either all of them or one
 * group's. The selected channel is tracked both as a list index and as a top-cell offset, which
 * keeps it in view while scrolling. Remote or keyboard input is read each frame in Update, and
 * touch input arrives through swipe and button handlers; both are ignored while the group dialog
 * is open. Choosing a different channel stores it as the active channel and asks the API for its
 * stream URL, which the media player then opens.
 */
using BestHTTP;
using RenderHeads.Media.AVProVideo;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class TvGuidePanel : MonoBehaviour
    {
        #region UI elements

        [Header("Player")]
        [SerializeField]
        private MediaPlayer _mediaPlayer;

        [Header("UI"), Space]
        [SerializeField]
        private Transform _channelEpgContent;
        [SerializeField]
        private Text _groupNameText;
        [SerializeField]
        private Text _channelNameText;
        [SerializeField]
        private Text _programNameText;
        [SerializeField]
        private Text _programTimeText;
        [SerializeField]
        private Text _programDescriptionText;
        [SerializeField]
        private GameObject _tvGroupDialog;
        [SerializeField]
        private GameObject _loadingIcon;

        [Header("Prefab"), Space]
        [SerializeField]
        private GameObject _channelEpgPrefab;

        [Header("Script"), Space]
        [SerializeField]
        private EpgTimePeriodList _epgTimePeriodList;
        [SerializeField]
        private LoopVerticalScrollRect _loopVerticalScrollRect;
        [SerializeField]
        private InputChannelPosition _inputChannelPosition;

        [Header("Touch Support"), Space]
        [SerializeField]
        private GameObject _touchDetector;
        [SerializeField]
        private Button _homeButton;
        [SerializeField]
        private Button _categoryButton;
        [SerializeField]
        private Button _closeCategoryButton;

        #endregion


        #region Variables and properties

        /// <summary>
        /// Start of the visible guide window in DateTime ticks. It moves in two-hour steps and is
        /// passed to the time header and, through the rows, to each programme list.
        /// </summary>
        public long BeginTimeTicks { get; set; }

        /// <summary>
        /// Written on every programme selection; this class itself never reads it back.
        /// </summary>
        public long LastSelectedEpgBegin { get; set; }

        [Header("Values"), Space]
        [SerializeField]
        private float _scrollSpeed = 800f;
        /// <summary>
        /// How many rows are kept between the selected channel and the top or bottom edge of the
        /// view before the list scrolls.
        /// </summary>
        [SerializeField]
        private int _scrollItemOffset = 2;

        /// <summary>
        /// The row currently highlighted. It is replaced whenever the selection moves, and it is
        /// also taken over by a recycled row that reports the selected position.
        /// </summary>
        private ChannelEpgItem _lastSelectedChannelItem;

        private List<ChannelModel> _channelModelList = new List<ChannelModel>();

        /// <summary>
        /// Earliest programme begin and latest programme end from the database, compared against
        /// GetUnixTotalSeconds of the window; together they bound how far the window can move.
        /// </summary>
        private long _minimalBegin;
        private long _maximalEnd;
        /// <summary>
        /// Index into _channelModelList of the selected channel.
        /// </summary>
        private int _selectedChannelPosition;
        /// <summary>
        /// Index of the channel in the top cell of the list, as passed to RefillCells and
        /// SrollToCell.
        /// </summary>
        private int _selectedCellPosition;
        /// <summary>
        /// Number of ChannelEpgItem rows that exist after a refill, used as the count of rows on
        /// screen.
        /// </summary>
        private int _visibleItemsCount;
        private bool _isStarted;

        private HTTPRequest _loadChannelUrlRequest;
        private EpgItem _lastSelectedEpgItem;

        #endregion


        #region Unity methods

        private void Start()
        {
            HandleTouchObjects();

            AddMediaPlayerListener();

            _isStarted = true;

            // Digits typed on the remote end up here, and the matching channel id is selected.
            _inputChannelPosition.AddListener(SelectChannelById);

            // The window must be computed before UpdateChannels, whose last step refreshes every
            // row's programmes for BeginTimeTicks.
            CalculateEpgPeriod();
            UpdateChannels();

        }

        private void Update()
        {
            if (!IsHandleInput())
                return;

            // At most one action runs per frame, with Back checked first; number keys are looked
            // at only when no named key fired.
            if (AppInputWrapper.Instance.Back)
            {
                MainNavigation.Instance.OpenHomePanel();
            }
            else if (AppInputWrapper.Instance.RightArrow)
            {
                SelectNextEpg();
            }
            else if (AppInputWrapper.Instance.LeftArrow)
            {
                SelectPreviousEpg();
            }
            else if (AppInputWrapper.Instance.UpArrow)
            {
                SelectPreviousChannel();
            }
            else if (AppInputWrapper.Instance.DownArrow)
            {
                SelectNextChannel();
            }
            else if (AppInputWrapper.Instance.SubmitDown)
            {
                HandleChannelEpgSubmit();
            }
            else if (AppInputWrapper.Instance.Menu)
            {
                _tvGroupDialog.SetActive(true);
            }
            else if (AppInputWrapper.Instance.AnyKeyDown())
            {
                // Keys that are not digits give an empty string and are ignored. Digits go to the
                // channel-number entry, whose listener is SelectChannelById.
                string numberKeyDown = AppInputWrapper.GetNumberKeyDown();
                if (string.IsNullOrEmpty(numberKeyDown)) return;

                _inputChannelPosition.OnNumberKeyPressed(numberKeyDown);
            }
        }

        private void OnDisable()
        {
            _mediaPlayer.Stop();
        }

        private void OnEnable()
        {
            // On a re-enable the window is recomputed from the current time and the list is
            // reloaded around the stored active channel. The first enable precedes Start, which
            // does this itself.
            if (_isStarted)
            {
                CalculateEpgPeriod();
                UpdateChannels();
            }

            // A stream that is already open only resumes; otherwise the active channel's URL is
            // requested again.
            if (_mediaPlayer.MediaOpened)
            {
                _mediaPlayer.Play();
            }
            else
            {
                LoadActiveChannelUrl();
            }
        }
        #endregion


        #region Public methods

        public ChannelModel GetChannelAtPosition(int position)
        {
            return _channelModelList[position];
        }

        public void HandleChannelSelection(ChannelEpgItem channelEpgItem)
        {
            // Rows are recycled as the list scrolls, so whichever row reports the selected
            // position takes the highlight and becomes the tracked row.
            if (channelEpgItem.Position == _selectedChannelPosition)
            {
                _lastSelectedChannelItem = channelEpgItem;
                channelEpgItem.SelectChannelEpg();
            }
        }

        public void OnEpgSelected(EpgItem epgItem)
        {
            // Moving to a new programme removes the old highlight. Reselecting the same item keeps
            // its highlight and only rewrites the details.
            if (_lastSelectedEpgItem != epgItem)
            {
                DeselectEpgItem();
            }
            _lastSelectedEpgItem = epgItem;

            EpgModel epg = epgItem.EpgModel;

            LastSelectedEpgBegin = epg.Begin;
            _programNameText.text = epg.Title;
            _programTimeText.text = string.Format("{0} - {1}", DateUtils.GetLocalUnixHourMinute(epg.Begin), DateUtils.GetLocalUnixHourMinute(epg.End));
            _programDescriptionText.text = epg.Description;
        }

        public void OnGroupSelected(string groupName, int id)
        {
            _groupNameText.text = groupName;

            // Replaces the list and resets scrolling to the top, then makes the group's first
            // channel active, which may switch playback. An empty group leaves no programme
            // selected and the details blank.
            LoadChannelsByGroupId(id);

            if(_channelModelList.Count != 0)
            {
                SetActiveChannelAtPosition(0);
            }
            else
            {
                ClearEpgDescription();
                DeselectEpgItem();
            }

            // Closed 0.1 s later through Invoke by method name, so HideGroupDialog must keep that
            // exact name.
            Invoke("HideGroupDialog", 0.1f);
        }

        public void ShowGroupDialog()
        {
            _tvGroupDialog.SetActive(true);
            HandleTouchButtonVisibility();
        }

        public void OnLeftSwipe()
        {
            if (!IsHandleInput()) return;

            // A left swipe moves the window later in time and a right swipe moves it earlier.
            ShowNextEpgPeriod();
        }

        public void OnRightSwipe()
        {
            if (!IsHandleInput()) return;

            ShowPreviousEpgPeriod();
        }

        public void OnHomeButtonClick()
        {
            if (!IsHandleInput()) return;

            MainNavigation.Instance.OpenHomePanel();
        }

        public void OnCategoryButtonClick()
        {
            if (!IsHandleInput()) return;

            ShowGroupDialog();
        }

        public void OnCloseCategoryButtonClick()
        {
            HideGroupDialog();
        }

        public void SelectChannelOnTouch(ChannelEpgItem channelEpgItem)
        {
            // Tapping the row that is already selected does nothing, so playback is not reloaded.
            if (channelEpgItem == _lastSelectedChannelItem) return;

            if (_lastSelectedChannelItem != null)
            {
                _lastSelectedChannelItem.DeselectChannel();
            }

            DeselectEpgItem();

            _lastSelectedChannelItem = channelEpgItem;
            // Only the stored position, header and active channel change here; the list is not
            // scrolled.
            _selectedChannelPosition = channelEpgItem.Position;

            UpdateChannel();
        }

        public void HandleChannelEpgSubmit()
        {
            MainNavigation.Instance.OpenTvPlayerPanel();
        }

        #endregion


        #region Private methods

        #region Touch handling

        private void HandleTouchObjects()
        {
            // The swipe detector only runs on touch devices.
            _touchDetector.SetActive(AppInputWrapper.IsTouchSupported);
            HandleTouchButtonVisibility();
        }

        private void HandleTouchButtonVisibility()
        {
            // On devices without touch the buttons keep whatever state the scene gives them.
            if (AppInputWrapper.IsTouchSupported)
            {
                bool groupActive = _tvGroupDialog.activeSelf;

                _categoryButton.gameObject.SetActive(!groupActive);
                _homeButton.gameObject.SetActive(!groupActive);
                _closeCategoryButton.gameObject.SetActive(groupActive);
            }
        }

        #endregion

        private void LoadChannelsByGroupId(int groupId)
        {
            // ALL_GROUP_ID reads every channel; any other id reads only that group's channels.
            _channelModelList = groupId == AppConstants.ALL_GROUP_ID ?
                DbHelper.GetInstance().GetAllChannels() :
                DbHelper.GetInstance().GetChannelsByGroupId(groupId);

            UpdateList();
        }

        private void UpdateChannels()
        {
            // Read once before the list is rebuilt; the fallback check below compares against this
            // value.
            var activeChannelId = ChannelPrefs.GetActiveChannelId();

            LoadAllChannels();
            SelectChannelById(activeChannelId);
            // An active id missing from the list falls back to the first channel.
            if (_channelModelList.Count != 0 && !_channelModelList.Exists(channel => channel.Id == activeChannelId))
            {
                SetActiveChannelAtPosition(0);
            }
            UpdateChannelEpgs();
        }

        private void LoadAllChannels()
        {
            _groupNameText.text = "ALL";
            _channelModelList = DbHelper.GetInstance().GetAllChannels();

            UpdateList();
        }

        private void UpdateList()
        {
            // totalCount tells the loop scroll rect how many rows exist, and RefillCells(0)
            // rebuilds the pooled rows from the first channel, which is why the top-cell offset
            // returns to 0.
            _loopVerticalScrollRect.totalCount = _channelModelList.Count;
            _loopVerticalScrollRect.RefillCells(0);
            _selectedCellPosition = 0;


            // Counted after the refill, so it reflects the rows created for the new list.
            _visibleItemsCount = GetComponentsInChildren<ChannelEpgItem>().Length;
        }

        private void SelectChannelById(int channelId)
        {
            // The loop does not stop at a match, so if an id appears twice each match is selected
            // in turn and the last one wins. An unknown id selects nothing.
            for (int i = 0; i < _channelModelList.Count; i++)
            {
                if (_channelModelList[i].Id == channelId)
                {
                    // When the channel is outside the current view, the list is rebuilt from the
                    // new top cell first, because SetActiveChannelAtPosition looks the row up
                    // among the existing children.
                    if (FindCellPositionForChannel(i))
                    {
                        _loopVerticalScrollRect.RefillCells(_selectedCellPosition);
                    }
                    SetActiveChannelAtPosition(i);
                }
            }
        }

        private void SelectNextEpg()
        {
            if (_channelModelList.Count == 0) return;

            // When the row reports false, the window moves two hours on, and UpdateChannelEpgs
            // then selects the nearest programme there.
            if (!_lastSelectedChannelItem.SelectNextEpg())
            {
                ShowNextEpgPeriod();
            }
        }

        private void SelectPreviousEpg()
        {
            if (_channelModelList.Count == 0) return;

            if (!_lastSelectedChannelItem.SelectPreviousEpg())
            {
                ShowPreviousEpgPeriod();
            }
        }

        private void SelectNextChannel()
        {
            // Stops at the last channel; there is no wrap-around.
            if (_channelModelList.Count == 0 || _selectedChannelPosition + 1 >= _channelModelList.Count) return;

            SetActiveChannelAtPosition(_selectedChannelPosition + 1);
            ScrollToSelectedChannel();
        }

        private void SelectPreviousChannel()
        {
            if (_channelModelList.Count == 0 || _selectedChannelPosition - 1 < 0) return;

            SetActiveChannelAtPosition(_selectedChannelPosition - 1);
            ScrollToSelectedChannel();
        }

        private void ScrollToSelectedChannel()
        {
            // Scrolls only when the top-cell offset changed; a move that stays inside the margin
            // leaves the list still.
            if (FindCellPositionForChannel(_selectedChannelPosition))
            {
                _loopVerticalScrollRect.SrollToCell(_selectedCellPosition, _scrollSpeed);
            }
        }

        private void SetActiveChannelAtPosition(int position)
        {
            // The details and old highlights are cleared before the new row is chosen, so nothing
            // from the previous channel stays on screen.
            ClearEpgDescription();
            DeselectEpgItem();

            if (_lastSelectedChannelItem != null)
            {
                _lastSelectedChannelItem.DeselectChannel();
            }

            _selectedChannelPosition = position;

            // Looked up by Position among the pooled rows that currently exist.
            _lastSelectedChannelItem = GetActiveItem();
            _lastSelectedChannelItem.SelectChannelEpg();

            UpdateChannel();
        }

        private void DeselectEpgItem()
        {
            if(_lastSelectedEpgItem != null)
            {
                _lastSelectedEpgItem.OnDeselect();
                _lastSelectedEpgItem = null;
                ClearEpgDescription();
            }
        }

        private void UpdateChannel()
        {
            _channelNameText.text = _lastSelectedChannelItem.ChannelModel.Name;

            // Only a real change of channel stores the new id and reloads the stream; reselecting
            // the active channel keeps playback going.
            if (_lastSelectedChannelItem.ChannelModel.Id != ChannelPrefs.GetActiveChannelId())
            {
                ChannelPrefs.SetActiveChannelId(_lastSelectedChannelItem.ChannelModel.Id);
                LoadActiveChannelUrl();
            }
        }

        private ChannelEpgItem GetActiveItem()
        {
            return GetComponentsInChildren<ChannelEpgItem>().FirstOrDefault(item => item.Position == _selectedChannelPosition);
        }

        private void LoadActiveChannelUrl()
        {
            // The icon stays on until the first frame is ready or the request fails.
            _loadingIcon.SetActive(true);
            _mediaPlayer.Stop();
            _mediaPlayer.CloseMedia();

            // The player is closed and any earlier URL request is aborted before the new one
            // starts, so an older response does not open a previous channel.
            AbortRequest();

            // On success the URL goes to SetSourcePath. On failure only the loading icon is
            // hidden, and the player stays closed.
            _loadChannelUrlRequest = PelmerexApiManager.Instance.LoadActiveChannelUrl(false, SetSourcePath, (code, message) =>
            {
                _loadingIcon.SetActive(false);
                return;
            });
        }

        private void SetSourcePath(string url)
        {
            CastController.Instance.HandleChannelChange();

            // The last argument asks AVPro to start playback as soon as the media opens.
            _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, url, true);
        }

        private void UpdateEpgTimeText()
        {
            _epgTimePeriodList.UpdateTime(BeginTimeTicks);
        }

        private void ShowPreviousEpgPeriod()
        {
            // The window never starts before the earliest programme in the database.
            if (DateUtils.GetUnixTotalSeconds(BeginTimeTicks) <= _minimalBegin) return;

            // The step is two hours, the same as the width of the window.
            BeginTimeTicks -= TimeSpan.FromHours(2).Ticks;

            UpdateChannelEpgs();
        }

        private void ShowNextEpgPeriod()
        {
            // The window advances only while its current end is before the latest programme end.
            // For example, with _maximalEnd 10000 and a start of 1000, 1000 + 7200 = 8200 is below
            // 10000, so the start moves to 8200; from 8200 the sum 15400 stops it.
            if (DateUtils.GetUnixTotalSeconds(BeginTimeTicks) + TimeSpan.FromHours(2).TotalSeconds >= _maximalEnd) return;

            BeginTimeTicks += TimeSpan.FromHours(2).Ticks;

            UpdateChannelEpgs();
        }

        private void UpdateChannelEpgs()
        {
            UpdateEpgTimeText();

            // Every existing row reloads its programme list for the new window, not only the
            // selected row.
            foreach(var item in GetComponentsInChildren<ChannelEpgItem>())
            {
                item.UpdateActiveEpgList();
            }

            // The nearest programme in the new window is selected so horizontal moves can carry on
            // from it; with no channels there is no row.
            if (_lastSelectedChannelItem != null)
            {
                _lastSelectedChannelItem.SelectNearEpgItem();
            }
        }

        private bool FindCellPositionForChannel(int channelPosition)
        {
            // When every channel already has a row, the list cannot scroll, so the offset never
            // changes.
            if (_channelModelList.Count == _visibleItemsCount) return false;

            // The two bounds are the allowed range for the top cell. For example, with
            // _scrollItemOffset 2, _visibleItemsCount 6 and channel 10 of 20, the top bound is 8
            // and the bottom bound is 10 - 6 + 2 + 1 = 7. A top cell of 5 becomes 7, leaving two
            // rows below channel 10. A top cell of 9 becomes 8, leaving two rows above it. A top
            // cell of 7 or 8 stays put.
            int lastTopChannelPosition = channelPosition - _scrollItemOffset > 0 ? channelPosition - _scrollItemOffset : 0;
            int lastBottomChannelPosition = channelPosition - _visibleItemsCount + _scrollItemOffset + 1;

            // Near the end of the list the bottom bound is lowered by one. With 20 channels and an
            // offset of 2, this applies only to position 19.
            if (channelPosition > _channelModelList.Count - _scrollItemOffset)
            {
                lastBottomChannelPosition--;
            }

            if (_selectedCellPosition < lastBottomChannelPosition)
            {
                _selectedCellPosition = lastBottomChannelPosition;
                return true;
            }

            if (_selectedCellPosition > lastTopChannelPosition)
            {
                _selectedCellPosition = lastTopChannelPosition;
                return true;
            }

            return false;
        }

        private void CalculateEpgPeriod()
        {
            long now = DateTime.Now.Ticks;

            // Rounds the local time down to a half-hour boundary and adds one tick. For example,
            // 14:47 becomes 14:30 plus one tick.
            BeginTimeTicks = now - (now % TimeSpan.FromMinutes(30).Ticks) + 1;

            // These bounds are read again on every enable, so programmes stored since the last
            // visit widen the range.
            _minimalBegin = DbHelper.GetInstance().GetEpgMinimalBegin();
            _maximalEnd = DbHelper.GetInstance().GetEpgMaximalEnd();
        }

        private void ClearEpgDescription()
        {
            _programNameText.text = "";
            _programTimeText.text = "";
            _programDescriptionText.text = "";
        }

        private void HideGroupDialog()
        {
            _tvGroupDialog.SetActive(false);
            HandleTouchButtonVisibility();
        }

        #region UI event handling

        private void AddMediaPlayerListener()
        {
            _mediaPlayer.Events.AddListener((player, type, code) =>
            {
                switch (type)
                {
                    case MediaPlayerEvent.EventType.FirstFrameReady:
                        // The player restarts at the first frame only while the panel's object is
                        // active, and the loading icon is hidden either way.
                        if (gameObject.activeSelf)
                        {
                            _mediaPlayer.Stop();
                            _mediaPlayer.Play();
                        }
                        _loadingIcon.SetActive(false);
                        break;
                }
            });
        }

        #endregion


        #region Request handling

        private void AbortRequest()
        {
            Utils.AbortRequest(_loadChannelUrlRequest);
        }

        #endregion

        private bool IsHandleInput()
        {
            // Input is accepted only while the group dialog is closed; the dialog handles its own
            // selection.
            return !_tvGroupDialog.activeSelf;
        }

        #endregion

    }
}
