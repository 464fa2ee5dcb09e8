/*
 * Links the touch player UI to a cast session through CastManager. The cast button registers
 * session callbacks once via Initialize and opens the cast controller. A started session sets
 * IsConnected, streams the active channel, and blocks and pauses the local player, while an error
 * reverses that. HandleChannelChange resends the stream during a live session. With no touch
 * support, every entry point returns early.
 */
using com.ninevastudios.cast;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class CastController : MonoBehaviour
    {
        [SerializeField] private GameObject castBlockingPanel;
        [SerializeField] private MediaPlayer player;
        [SerializeField] private TvPlayerPanel tvPlayerPanel;
        [SerializeField] private CastButtonStateHandler castButtonStateHandler;
        [SerializeField] private PlayerEpgItem epgItem;
        [SerializeField] private TouchDetector touchDetector;
        [SerializeField] private TMP_Text statusText;

        private bool _isInitialized;
        
        /// <summary>
        /// Assigned in Start, so it is null until this component's Start has run.
        /// </summary>
        public static CastController Instance { get; private set; }
        public bool IsConnected { get; private set; }

        /// <summary>
        /// Read fresh from DbHelper on every access, keyed by the active channel id in
        /// ChannelPrefs.
        /// </summary>
        private static string CurrentChannelName => DbHelper.GetInstance()
            .GetChannelById(ChannelPrefs.GetActiveChannelId()).Name;

        private void Start()
        {
            Instance = this;
        }

        public void OnStartCastActivityButtonClicked()
        {
            if (!AppInputWrapper.IsTouchSupported)
            {
                return;
            }
            
            Initialize();

            CastManager.ShowCastController(
                IsConnected ? StringConstants.CAST_TITLE_ACTIVE_SESSION : StringConstants.CAST_TITLE_INACTIVE_SESSION,
                player.ExtractFrame(null, -1d, true, 1000, 100));
        }

        public void HandleChannelChange()
        {
            if (!_isInitialized || !IsConnected || !AppInputWrapper.IsTouchSupported)
            {
                return;
            }

            StreamCurrentChannel();
        }

        private void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            if (!AppInputWrapper.IsTouchSupported)
            {
                return;
            }

            // Session start marks the connection and shows the device name, an error clears it,
            // and state changes are only logged; _isInitialized then stops a second registration.
            CastManager.Initialize(session =>
                {
                    HandleConnection(true);
                    SetText(session.GetDevice().GetFriendlyName());
                }, error => { HandleConnection(false); },
                value => { Debug.Log("New cast connection state: " + value); });

            _isInitialized = true;
        }

        private void StreamCurrentChannel()
        {
            var epgTitle = epgItem.ChannelEpg?.Title;
            // Example: with EPG title "News", PlayMedia gets the channel name and then "News";
            // with no title it gets a fixed label and then the channel name.
            var showEpg = !string.IsNullOrEmpty(epgTitle);
            // The database logo path is appended to the media server base stored at login.
            var imageUrl = AppPrefs.GetMediaServer() + DbHelper.GetInstance()
                .GetChannelById(ChannelPrefs.GetActiveChannelId()).GetLogo();

            CastManager.PlayMedia(ChannelPrefs.GetCurrentChannelUrl(), showEpg ? CurrentChannelName : "NORDERIX",
                showEpg ? epgTitle : CurrentChannelName, imageUrl);
        }

        private void HandleConnection(bool connected)
        {
            IsConnected = connected;
            // Streams only on connect.
            if (connected)
            {
                StreamCurrentChannel();
            }

            // While casting, the panel blocks the player, taps are ignored and playback pauses; a
            // disconnect undoes each step and resumes play.
            castBlockingPanel.SetActive(connected);
            tvPlayerPanel.UpdateFooter();
            castButtonStateHandler.HandleStateChange(connected);
            touchDetector.ShouldReactToTaps = !connected;

            if (connected)
            {
                player.Pause();
            }
            else
            {
                player.Play();
            }
        }
        
        private void SetText(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                // Null or empty names fall back to a generic label built from
                // StringConstants.CAST_DEVICE.
                deviceName = "Cast " + StringConstants.CAST_DEVICE;
            }
            
            statusText.text = StringConstants.CAST_CASTING_ON + " " + deviceName + ".";
        }
    }
}
