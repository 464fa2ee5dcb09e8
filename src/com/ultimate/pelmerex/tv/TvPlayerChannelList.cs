/*
 * Builds the player's channel menu from DbHelper and drives it with AppInputWrapper keys.
 * OpenChannelList rebuilds the group items only when the ordered group ids change, then ShowGroup
 * fills a pool of channel items that is reused from group to group, plus a header cloned from a
 * template. Update only records a close request; LateUpdate then closes the menu and hands the
 * chosen channel to TvPlayerPanel. LateUpdate reads _channelItems[_channelIndex] every frame, so
 * the menu relies on OpenChannelList, which activates it, having filled the items first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// The player's channel menu: the channels of one group, a header for that group and a group
    /// list. Up and Down move, Left opens the group list, Submit plays the channel and closes the
    /// menu, holding Submit adds or removes a favourite, Right or Back close.
    /// </summary>
    public class TvPlayerChannelList : MonoBehaviour
    {
        /// <summary>
        /// Seconds Submit must stay held, counted from the SubmitDown frame, before it toggles a
        /// favourite instead of choosing.
        /// </summary>
        private const float LONG_CLICK_TIME = 1f;

        [Header("Scripts")]
        [SerializeField]
        private TvPlayerPanel _tvPlayerPanel;
        [SerializeField]
        private VerticalScrollToSelection _verticalScrollToSelection;

        [Header("Channels")]
        [SerializeField]
        private Transform _channelContent;
        [SerializeField]
        private GameObject _channelItemPrefab;
        /// <summary>
        /// An inactive template; a clone of it heads the channels for the group shown.
        /// </summary>
        [SerializeField]
        private ChannelGroupItem _channelGroupItem;

        [Header("Groups")]
        [SerializeField]
        private GameObject _groupList;
        [SerializeField]
        private VerticalScrollSnap _groupScrollSnap;
        [SerializeField]
        private GameObject _groupItemPrefab;

        /// <summary>
        /// A pool that grows to the largest group shown and never shrinks; the first
        /// _channels.Count items are active and match _channels by index, and the rest are
        /// inactive.
        /// </summary>
        private readonly List<ChannelItem> _channelItems = new List<ChannelItem>();
        /// <summary>
        /// Kept in the same order as _groups, so item i is page i of the group scroll snap.
        /// </summary>
        private readonly List<GroupItem> _groupItems = new List<GroupItem>();
        private List<ChannelModel> _channels = new List<ChannelModel>();
        private List<GroupModel> _groups = new List<GroupModel>();
        private ChannelGroupItem _header;
        /// <summary>
        /// Index into _groups and the current page of the group scroll snap.
        /// </summary>
        private int _groupIndex;
        /// <summary>
        /// Index into both _channels and _channelItems of the selected channel.
        /// </summary>
        private int _channelIndex;
        /// <summary>
        /// Frame in which the menu was opened; -1 matches no frame.
        /// </summary>
        private int _openedFrame = -1;
        /// <summary>
        /// Time.time of the Submit press being held, or -1 when no press is pending.
        /// </summary>
        private float _submitDownTime = -1;
        /// <summary>
        /// Set in Update or on Back and acted on in LateUpdate.
        /// </summary>
        private bool _closeRequested;
        /// <summary>
        /// Set only when Submit is released in time; null closes the menu without a channel change.
        /// </summary>
        private ChannelModel _chosenChannel;

        private void Awake()
        {
            // Group pages changed by swiping or by GoToScreen arrive here.
            _groupScrollSnap.OnSelectionPageChangedEvent.AddListener(OnGroupPageChanged);
        }

        private void Update()
        {
            // The key that opened the menu is not read again by the menu.
            if (Time.frameCount == _openedFrame)
            {
                return;
            }

            var input = Singleton<AppInputWrapper>.Instance;

            if (input.Back)
            {
                // On key devices Back first closes an open group list; on touch screens the group
                // list is always shown, so Back closes the whole menu.
                if (_groupList.activeSelf && !AppInputWrapper.IsTouchSupported)
                {
                    CloseGroupList();
                }
                else
                {
                    _closeRequested = true;
                }

                return;
            }

            if (AppInputWrapper.IsTouchSupported)
            {
                // Touch screens use taps, through SelectChannelOnClick and OnChannelLongClick, so
                // keys past Back are ignored.
                return;
            }

            if (_groupList.activeSelf)
            {
                HandleGroupInput(input);
            }
            else
            {
                HandleChannelInput(input);
            }
        }

        /// <summary>
        /// Closing waits for LateUpdate so that TvPlayerPanel does not take this frame's key too.
        /// </summary>
        private void LateUpdate()
        {
            if (!_closeRequested)
            {
                // Keeps the selected channel item scrolled into view each frame.
                _verticalScrollToSelection.UpdateVerticalScrollPosition(_channelItems[_channelIndex].GetComponent<RectTransform>());
                return;
            }

            // Copied first because CloseChannelList deactivates the object, and OnDisable then
            // sets _chosenChannel to null.
            var chosen = _chosenChannel;
            CloseGroupList();
            CloseChannelList();

            if (chosen != null)
            {
                _tvPlayerPanel.OnChannelSelect(chosen.Id);
            }
        }

        private void OnDisable()
        {
            // Resets the press state, so a reopened menu neither closes at once nor treats an
            // earlier press as held.
            _closeRequested = false;
            _chosenChannel = null;
            _submitDownTime = -1;
        }

        #region Public methods

        public void OpenChannelList()
        {
            _openedFrame = Time.frameCount;
            gameObject.SetActive(true);

            var groups = DbHelper.GetInstance().GetAllGroups();
            // Group ids are compared in order, so the items are rebuilt only when groups are
            // added, removed or reordered; a renamed group with the same id keeps its old item.
            if (!groups.Select(g => g.Id).SequenceEqual(_groups.Select(g => g.Id)))
            {
                BuildGroupItems(groups);
            }

            var active = DbHelper.GetInstance().GetChannelById(ChannelPrefs.GetActiveChannelId());
            // Shows the group of the playing channel. With no active channel, or a group id not in
            // the list (FindIndex gives -1), group 0 is shown.
            ShowGroup(active == null ? 0 : Math.Max(0, _groups.FindIndex(g => g.Id == active.GroupId)));

            // Touch screens show the groups beside the channels, to be tapped.
            _groupList.SetActive(AppInputWrapper.IsTouchSupported);
        }

        public void CloseChannelList()
        {
            gameObject.SetActive(false);
        }

        public void CloseGroupList()
        {
            _groupList.SetActive(false);
        }

        public void SelectChannelOnClick(int position)
        {
            // Unlike Submit, a tap plays the channel at once and leaves the menu open.
            SelectChannel(position);
            _tvPlayerPanel.OnChannelSelect(_channels[position].Id);
        }

        public void OnChannelLongClick(int position)
        {
            // A long tap selects the channel and toggles it as a favourite.
            SelectChannel(position);
            ToggleFavorite();
        }

        #endregion


        #region Private methods

        private void HandleChannelInput(AppInputWrapper input)
        {
            // Only one branch runs per frame. A press at t=10.0 released at t=10.4 chooses the
            // channel and closes; still held at t=11.0, it toggles the favourite and resets to -1,
            // so the later release is ignored.
            if (input.SubmitDown)
            {
                _submitDownTime = Time.time;
            }
            else if (_submitDownTime >= 0 && input.SubmitUp)
            {
                _submitDownTime = -1;
                _chosenChannel = _channels[_channelIndex];
                _closeRequested = true;
            }
            else if (_submitDownTime >= 0 && Time.time - _submitDownTime >= LONG_CLICK_TIME)
            {
                _submitDownTime = -1;
                ToggleFavorite();
            }
            else if (input.UpArrow && _channelIndex > 0)
            {
                // Up and Down stop at the ends of the list and do not wrap.
                SelectChannel(_channelIndex - 1);
            }
            else if (input.DownArrow && _channelIndex + 1 < _channels.Count)
            {
                SelectChannel(_channelIndex + 1);
            }
            else if (input.LeftArrow)
            {
                _groupList.SetActive(true);
            }
            else if (input.RightArrow)
            {
                _closeRequested = true;
            }
        }

        private void HandleGroupInput(AppInputWrapper input)
        {
            if (input.UpArrow)
            {
                // The group shown changes when the scroll snap reports the new page to
                // OnGroupPageChanged, not here.
                _groupScrollSnap.GoToScreen(_groupIndex - 1);
            }
            else if (input.DownArrow)
            {
                _groupScrollSnap.GoToScreen(_groupIndex + 1);
            }
            else if (input.RightArrow || input.SubmitDown)
            {
                // Closing the list keeps the group already shown by the page changes.
                CloseGroupList();
            }
        }

        private void OnGroupPageChanged(int page)
        {
            // ShowGroup sets _groupIndex before calling GoToScreen, so the page change it causes
            // itself is ignored here and does not run ShowGroup again.
            if (page != _groupIndex)
            {
                ShowGroup(page);
            }
        }

        /// <summary>
        /// Group items cannot change their group once started, so they are made anew.
        /// </summary>
        private void BuildGroupItems(List<GroupModel> groups)
        {
            foreach (var groupItem in _groupItems)
            {
                // DestroyImmediate removes the old items at once, so the content holds only the
                // new items when they are added below.
                DestroyImmediate(groupItem.gameObject);
            }

            _groupItems.Clear();
            // Replaced together with the items, so _groupItems[i] stays the item of _groups[i].
            _groups = groups;

            var content = _groupScrollSnap.GetComponent<ScrollRect>().content;
            foreach (var group in groups)
            {
                var groupItem = Instantiate(_groupItemPrefab, content).GetComponent<GroupItem>();
                groupItem.GroupModel = group;
                groupItem.gameObject.SetActive(true);
                _groupItems.Add(groupItem);
            }
        }

        /// <summary>
        /// Shows the group's channels with the given one selected, or else the playing one.
        /// </summary>
        private void ShowGroup(int index, int channelPosition = -1)
        {
            _groupIndex = index;
            _groupScrollSnap.GoToScreen(index);
            // Exactly one group item, the shown one, ends up selected.
            for (var i = 0; i < _groupItems.Count; i++)
            {
                if (i == index) _groupItems[i].OnSelect();
                else _groupItems[i].OnDeselect();
            }

            var group = _groups[index];
            ShowHeader(group);

            // Pooled items are reused by index and rebound only when the channel id differs. Going
            // from a group of 12 to one of 5 rebinds items 0 to 4 as needed and deactivates items
            // 5 to 11.
            _channels = DbHelper.GetInstance().GetChannelsByGroupId(group.Id);
            for (var i = 0; i < _channels.Count; i++)
            {
                ChannelItem channelItem;
                if (i < _channelItems.Count)
                {
                    channelItem = _channelItems[i];
                    channelItem.gameObject.SetActive(true);
                    if (channelItem.ChannelModel.Id != _channels[i].Id)
                    {
                        channelItem.UpdateChannelModel(_channels[i]);
                    }
                }
                else
                {
                    channelItem = Instantiate(_channelItemPrefab, _channelContent).GetComponent<ChannelItem>();
                    channelItem.ChannelModel = _channels[i];
                    channelItem.gameObject.SetActive(true);
                    _channelItems.Add(channelItem);
                }

                // Every active item starts deselected; SelectChannel below selects one.
                channelItem.OnDeselect();
            }

            for (var i = _channels.Count; i < _channelItems.Count; i++)
            {
                _channelItems[i].gameObject.SetActive(false);
            }

            if (channelPosition < 0)
            {
                // Ids are compared by absolute value, so a channel matches an id that differs only
                // in sign, as with the negated id used for favourites in ToggleFavorite.
                var activeId = Math.Abs(ChannelPrefs.GetActiveChannelId());
                channelPosition = Math.Max(0, _channels.FindIndex(c => Math.Abs(c.Id) == activeId));
            }

            // Reset so that SelectChannel deselects item 0, already deselected above, rather than
            // an index left over from the previous group.
            _channelIndex = 0;
            // A position past the end selects the last channel: position 8 in a group of 5 selects
            // index 4.
            SelectChannel(Math.Min(channelPosition, _channels.Count - 1));
        }

        private void ShowHeader(GroupModel group)
        {
            // The header is kept when the group is unchanged; otherwise the old clone is destroyed
            // and a new one made.
            if (_header != null && _header.GroupModel.Id == group.Id)
            {
                return;
            }

            if (_header != null)
            {
                Destroy(_header.gameObject);
            }

            // The clone goes under the template's parent; the template itself stays inactive.
            _header = Instantiate(_channelGroupItem.gameObject, _channelGroupItem.transform.parent).GetComponent<ChannelGroupItem>();
            _header.GroupModel = group;
            _header.gameObject.SetActive(true);
        }

        private void SelectChannel(int position)
        {
            // The old item is deselected before the index changes, so only one item shows as
            // selected.
            _channelItems[_channelIndex].OnDeselect();
            _channelIndex = position;
            _channelItems[_channelIndex].OnSelect();
        }

        /// <summary>
        /// Adds or removes the selected channel's favourite, tells TvPlayerPanel and shows the
        /// groups again, as the favourites group may have come or gone.
        /// </summary>
        private void ToggleFavorite()
        {
            var db = DbHelper.GetInstance();
            var channel = _channels[_channelIndex];

            // The database is changed first, then TvPlayerPanel is told; a removal passes the
            // negated absolute id.
            if (db.IsFavoriteChannel(channel.Id))
            {
                db.RemoveFavoriteChannel(channel.Id);
                _tvPlayerPanel.RemoveFavoriteChannel(-Math.Abs(channel.Id));
            }
            else
            {
                var favorite = db.AddFavoriteChannel(channel);
                // A new favourite is passed with its index in the full channel list read after the
                // addition.
                _tvPlayerPanel.AddFavoriteChannel(db.GetAllChannels().FindIndex(c => c.Id == favorite.Id), favorite);
            }

            // The group id is saved because BuildGroupItems replaces _groups. If the group is
            // gone, as when the favourites group empties, group 0 is shown with the playing
            // channel; otherwise the same group is shown with the same position, clamped to its
            // new size.
            var groupId = _groups[_groupIndex].Id;
            BuildGroupItems(db.GetAllGroups());
            var index = _groups.FindIndex(g => g.Id == groupId);
            ShowGroup(Math.Max(0, index), index < 0 ? -1 : _channelIndex);
        }

        #endregion
    }
}
