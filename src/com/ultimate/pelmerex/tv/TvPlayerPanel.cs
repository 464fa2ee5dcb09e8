/*
 * Plays live channels from the locally stored list, tracking the active one by its index in
 * _channelList and saving its id in ChannelPrefs. Changing channel refreshes the footer (name,
 * number, logo, program guide), closes the current media and requests the channel URL from
 * PelmerexApiManager. The URL callback opens it in the media player, and the first ready frame
 * restarts playback unless a cast session is connected. Keys and swipes are ignored while the
 * channel list is open. The footer hides after _showFooterTime seconds unless casting, and
 * favorite additions and removals shift the active index to follow the list.
 */
using BestHTTP;
using RenderHeads.Media.AVProVideo;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
  public class TvPlayerPanel : MonoBehaviour
  {
    [Space]
    [Header("Player")]
    [SerializeField]
    private MediaPlayer _mediaPlayer;

    [Space]
    [Header("Scripts")]
    [SerializeField]
    private TvPlayerChannelList _tvPlayerChannelList;
    [SerializeField]
    private TvPlayerEpgManager _tvPlayerEpgManager;
    [SerializeField]
    private InputChannelPosition _inputChannelPosition;

    [Space]
    [Header("UI")]
    [SerializeField]
    private GameObject _footerContainer;
    [SerializeField]
    private Text _positionText;
    [SerializeField]
    private Text _channelNameText;
    [SerializeField]
    private RawImage _logoImage;
    [SerializeField]
    private GameObject _loadingIcon;

    [Space]
    [Header("Values")]
    [SerializeField]
    private float _showFooterTime = 4f;

    [Space]
    [Header("Touch Support")]
    [SerializeField]
    private GameObject _channelTouchDetector;
    [SerializeField]
    private GameObject _menuTouchDetector;
    [SerializeField]
    private Button _hideChannelListButton;
    [SerializeField]
    private Button _tvGuideButton;
    [SerializeField]
    private Button _backButton;
    [SerializeField]
    private Button _castButton;


    /// <summary>
    /// _activeChannelPosition indexes into this list; OnEnable reloads it from DbHelper when the
    /// stored update time has changed.
    /// </summary>
    private List<ChannelModel> _channelList = new List<ChannelModel>();

    private HTTPRequest _loadChannelUrlRequest;
    private HTTPRequest _loadLogoRequest;

    private IEnumerator _hideFooterCoroutine;
    private IEnumerator _openChannelsListDelay;

    private bool _allowToCloseChannelMenu;

    private bool _isStarted;
    private int _activeChannelPosition;
    /// <summary>
    /// Update stamp read from ChannelPrefs at the last load; OnEnable compares it with the current
    /// value to decide whether to reload the list.
    /// </summary>
    private long _currentChannelsUpdateTime;


    private void Start()
    {
      HandleTouchObjects();

      AddMediaPlayerListener();

      Singleton<PelmerexApiManager>.Instance.OnDataLoadCallback += OnDataLoadCallback;

      _inputChannelPosition.AddListener(OnChannelSelect);

      _currentChannelsUpdateTime = ChannelPrefs.GetChannelUpdate();
      _channelList = DbHelper.GetInstance().GetAllChannels();
      // An id not found in the list falls back to position 0, the first channel.
      _activeChannelPosition = FindChannelPositionById(ChannelPrefs.GetActiveChannelId());

      _isStarted = true;


      _hideFooterCoroutine = HideFooter();
      _openChannelsListDelay = OpenChannelsListDelay();

      UpdateFooter();
    }

    private void Update()
    {
      // While the channel list is open it owns the input, so nothing below runs.
      if (!IsHandleInput())
      {
        return;
      }

      // handle back
      if (Singleton<AppInputWrapper>.Instance.Back)
      {
        Singleton<MainNavigation>.Instance.OpenHomePanel();
        return;
      }

      // On touch devices only Back is read from keys; everything else comes through the swipe and
      // button handlers.
      if (AppInputWrapper.IsTouchSupported)
      {
        return;
      }

      // handle next channel
      if (Singleton<AppInputWrapper>.Instance.UpArrow)
      {
        NextChannel();
        return;
      }

      // handle previous channel
      if (Singleton<AppInputWrapper>.Instance.DownArrow)
      {
        PreviousChannel();
        return;
      }

      // handle channel list
      if (Singleton<AppInputWrapper>.Instance.LeftArrow)
      {
        OpenChannelListMenu();
        return;
      }

      // show footer
      if (Singleton<AppInputWrapper>.Instance.SubmitDown)
      {
        ShowHideFooter();
        return;
      }

      // Menu, Right, right Control or the red key open the TV guide only when the database holds
      // guide entries.
      if (Singleton<AppInputWrapper>.Instance.Menu ||
          Singleton<AppInputWrapper>.Instance.RightArrow ||
          Singleton<AppInputWrapper>.Instance.GetKeyDown(KeyCode.RightControl) ||
          Singleton<AppInputWrapper>.Instance.IsProgRedPressed)
      {
        var epgCount = DbHelper.GetInstance().GetEpgCount();

        if (epgCount > 0)
        {
          Singleton<MainNavigation>.Instance.OpenTvGuidePanel(false);
        }
        else
        {
          Utils.ShowMessage(StringConstants.ERROR_TV_GUIDE_UNAVAILABLE);
        }

        return;
      }

      // handle channel number input
      if (Singleton<AppInputWrapper>.Instance.AnyKeyDown())
      {
        // Non-digit keys give an empty value and are ignored; digits go on to build a channel
        // number, and the chosen channel comes back through OnChannelSelect.
        var numberKeyDown = AppInputWrapper.GetNumberKeyDown();

        if (string.IsNullOrEmpty(numberKeyDown))
        {
          return;
        }

        _inputChannelPosition.OnNumberKeyPressed(numberKeyDown);
      }
    }

    private void OnEnable()
    {
      // OnEnable runs before Start on the first activation, so this block only handles later
      // re-enables, after Start has loaded the list.
      if (_isStarted)
      {
        // update channels if changed
        if (_currentChannelsUpdateTime != ChannelPrefs.GetChannelUpdate())
        {
          _channelList = DbHelper.GetInstance().GetAllChannels();
        }

        _activeChannelPosition = FindChannelPositionById(ChannelPrefs.GetActiveChannelId());
        UpdateFooter();
      }

      // play only if cast is not connected
      if (!CastController.Instance.IsConnected)
      {
        _mediaPlayer.Play();
      }
    }

    private void OnDisable()
    {
      _mediaPlayer.Stop();
    }

    /// <summary>
    /// Called by the number-entry component with a channel id; choosing the channel already playing
    /// returns early so its stream is not reloaded.
    /// </summary>
    public void OnChannelSelect(int channelId)
    {
      // return if active
      if (ChannelPrefs.GetActiveChannelId() == channelId)
      {
        return;
      }

      _activeChannelPosition = FindChannelPositionById(channelId);

      UpdateChannel();
    }

    public void OnSwipeUp()
    {
      if (!IsHandleInput())
      {
        return;
      }

      NextChannel();
    }

    public void OnSwipeDown()
    {
      if (!IsHandleInput())
      {
        return;
      }

      PreviousChannel();
    }

    public void OnSwipeRight()
    {
      if (!IsHandleInput())
      {
        return;
      }

      OpenChannelListMenu();
    }

    public void ShowHideFooter()
    {
      if (!IsHandleInput())
      {
        return;
      }

      // Stopping the auto-hide timer means a footer shown this way stays until toggled again; the
      // guide is refreshed either way.
      StopCoroutine(_hideFooterCoroutine);

      _footerContainer.SetActive(!_footerContainer.activeSelf);

      _tvPlayerEpgManager.UpdateChannelEpg(_channelList[_activeChannelPosition]);
    }

    public void OnHideChannelListClick()
    {
      // Taps are ignored until the open delay has passed, and when the list is not showing.
      if (!_allowToCloseChannelMenu || !_tvPlayerChannelList.gameObject.activeSelf)
      {
        return;
      }

      _tvPlayerChannelList.CloseGroupList();
      _tvPlayerChannelList.CloseChannelList();
    }

    public void OnBackButtonClick()
    {
      if (!IsHandleInput())
      {
        return;
      }

      Singleton<MainNavigation>.Instance.OpenHomePanel();
    }

    public void OnTvGuideClick()
    {
      if (!IsHandleInput())
      {
        return;
      }

      Singleton<MainNavigation>.Instance.OpenTvGuidePanel(false);
    }

    public void AddFavoriteChannel(int position, ChannelModel channelModel)
    {
      // With the active channel at 3, inserting at 2 or 3 moves the active index to 4, so the same
      // channel stays active.
      _channelList.Insert(position, channelModel);

      if (position <= _activeChannelPosition)
      {
        _activeChannelPosition++;
      }
    }

    public void RemoveFavoriteChannel(int id)
    {
      var position = FindChannelPositionById(id);

      // Removing the playing channel first switches to a neighbour. At position 0, NextChannel
      // plays index 1 and the decrement makes it 0, which is correct once index 0 is removed;
      // elsewhere PreviousChannel plays the channel before, whose index is unaffected.
      if (_activeChannelPosition == position)
      {
        if (position == 0)
        {
          NextChannel();
          _activeChannelPosition--;
        }
        else
        {
          PreviousChannel();
        }
      }
      else if (position < _activeChannelPosition)
      {
        // A removal before the active channel shifts it down by one; active 5 becomes 4.
        _activeChannelPosition--;
      }

      _channelList.RemoveAt(position);
    }





    private void HandleTouchObjects()
    {
      _channelTouchDetector.SetActive(AppInputWrapper.IsTouchSupported);
      _menuTouchDetector.SetActive(AppInputWrapper.IsTouchSupported);
      _hideChannelListButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
      _tvGuideButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
      _backButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
      _castButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
    }

    private int FindChannelPositionById(int channelId)
    {
      for (var i = 0; i < _channelList.Count; i++)
      {
        if (_channelList[i].Id == channelId)
        {
          return i;
        }
      }

      return 0;
    }

    private void NextChannel()
    {
      if (_activeChannelPosition + 1 >= _channelList.Count)
      {
        return;
      }

      _activeChannelPosition++;

      UpdateChannel();
    }

    private void PreviousChannel()
    {
      if (_activeChannelPosition - 1 < 0)
      {
        return;
      }

      _activeChannelPosition--;

      UpdateChannel();
    }

    private void UpdateChannel()
    {
      ChannelModel activeChannelModel = _channelList[_activeChannelPosition];

      // The id is stored before loading, so OnChannelSelect and a later OnEnable see the new
      // channel as active.
      ChannelPrefs.SetActiveChannelId(activeChannelModel.Id);

      UpdateFooter();

      // Closing the old media first keeps the previous stream from playing while the new URL
      // loads.
      _mediaPlayer.CloseMedia();

      LoadActiveChannelUrl(activeChannelModel);
    }

    private void LoadActiveChannelUrl(ChannelModel activeChannelModel)
    {
      _loadingIcon.SetActive(true);
      // Any URL request still running for an earlier channel is aborted, so a late reply cannot
      // open the wrong stream.
      AbortRequest();

      // On success SetSourcePath opens the URL and the first-frame event hides the loading icon;
      // on error the icon is hidden here.
      _loadChannelUrlRequest = Singleton<PelmerexApiManager>.Instance.LoadChannelUrlById(activeChannelModel.Id,
        SetSourcePath,
        (code, message) =>
        {
          _loadingIcon.SetActive(false);
        },
        true);
    }

    public void UpdateFooter()
    {
      ClearFooter();

      ChannelModel activeChannelModel = _channelList[_activeChannelPosition];

      _channelNameText.text = activeChannelModel.Name;
      _positionText.text = activeChannelModel.Position.ToString();

      LoadLogo(activeChannelModel);

      _tvPlayerEpgManager.UpdateChannelEpg(activeChannelModel);

      // With the channel list open, the footer text is updated but not shown, and the hide timer
      // is left alone.
      if (_tvPlayerChannelList.gameObject.activeSelf)
      {
        return;
      }

      _footerContainer.SetActive(true);

      StopCoroutine(_hideFooterCoroutine);

      HandleCastStatus();
    }

    private void LoadLogo(ChannelModel channelModel)
    {
      Utils.AbortRequest(_loadLogoRequest);

      _loadLogoRequest = ImageLoader.LoadLogo(channelModel.GetLogo(), _logoImage);
    }

    private void ClearFooter()
    {
      // Clearing the footer also aborts the URL request, so every footer refresh drops a pending
      // URL load as well as the guide data and logo.
      Utils.AbortRequest(_loadChannelUrlRequest);

      _tvPlayerEpgManager.ClearEpg();

      _logoImage.texture = null;
    }

    private void OnDataLoadCallback()
    {
      // Data reloads while the panel is hidden are ignored; a visible panel reloads the active
      // channel's URL.
      if (!gameObject.activeSelf)
      {
        return;
      }

      LoadActiveChannelUrl(_channelList[_activeChannelPosition]);
    }

    private void SetSourcePath(string url)
    {
      // The cast controller is told about the change before the media opens, and autoplay is
      // passed as false while casting.
      CastController.Instance.HandleChannelChange();

      _mediaPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, url, !CastController.Instance.IsConnected);
    }

    private void AddMediaPlayerListener()
    {
      _mediaPlayer.Events.AddListener((player, type, code) =>
      {
        if (type != MediaPlayerEvent.EventType.FirstFrameReady)
        {
          return;
        }

        if (gameObject.activeSelf)
        {
          // When the panel is visible the stream is stopped and played again, locally only without
          // a cast session; the loading icon is hidden either way.
          _mediaPlayer.Stop();

          // play only if cast is not connected
          if (!CastController.Instance.IsConnected)
          {
            _mediaPlayer.Play();
          }
        }

        _loadingIcon.SetActive(false);
      });
    }

    private IEnumerator HideFooter()
    {
      yield return new WaitForSeconds(_showFooterTime);
      // Runs once; HandleCastStatus creates a new enumerator each time, since a finished one
      // cannot be restarted.
      _footerContainer.SetActive(false);
    }

    private IEnumerator OpenChannelsListDelay()
    {
      _allowToCloseChannelMenu = false;
      yield return new WaitForSeconds(1f);
      _allowToCloseChannelMenu = true;
    }

    private void OpenChannelListMenu()
    {
      // A new enumerator is needed each time, so the one-second guard against closing the menu
      // applies on every open.
      _openChannelsListDelay = OpenChannelsListDelay();
      StartCoroutine(_openChannelsListDelay);

      _tvPlayerChannelList.OpenChannelList();

      if (CastController.Instance.IsConnected)
      {
        return;
      }

      StopCoroutine(_hideFooterCoroutine);
      _footerContainer.SetActive(false);
    }

    private bool IsHandleInput()
    {
      return !_tvPlayerChannelList.gameObject.activeSelf;
    }

    private void AbortRequest()
    {
      Utils.AbortRequest(_loadChannelUrlRequest);
    }

    private void HandleCastStatus()
    {
      // Tints the footer buttons by cast state; while casting no hide timer starts, so the footer
      // stays up.
      bool connected = CastController.Instance.IsConnected;

      _footerContainer.GetComponent<FooterColor>().SetButtonColors(connected);

      // return if connected
      if (connected)
      {
        return;
      }

      _hideFooterCoroutine = HideFooter();
      StartCoroutine(_hideFooterCoroutine);
    }
  }
}
