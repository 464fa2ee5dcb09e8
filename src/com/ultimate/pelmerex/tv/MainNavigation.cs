/*
 * Controls which panels of the main scene are active and which of them accept input. Full-screen
 * switches such as home, the player and the TV guide start with ClearAll. The settings flow
 * instead layers panels over each other and passes interactivity between the settings list, the
 * parameters panel and overlays such as coupon, invite friends and account info. The two URL
 * actions open external pages through the platform's URL handler; the account page is given
 * credentials taken from AppPrefs.
 */
using com.ultimate.pelmerex.tv.Panel.InviteFriends;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class MainNavigation : Singleton<MainNavigation> 
    {
        [Header("General")] 
        [SerializeField] private CanvasGroup _applicationGroup;
        
        [Header("Panels")] 
        [SerializeField] private HomePanel _homePanel;
        [SerializeField]  private SettingListPanel _settingListPanel;
        [SerializeField]  private SettingParametersPanel _settingParametersPanel;
        [SerializeField]  private EnterCouponPanel _enterCouponPanel;
        [SerializeField]  private InviteFriendsPanel _inviteFriendsPanel;
        [SerializeField]  private FeedMessagePanel _feedMessagePanel;
        [SerializeField]  private AccountInfoPanel _accountInfoPanel;
        [SerializeField]  private TvPlayerPanel _tvPlayerPanel;
        [SerializeField]  private MediaRssFeedPanel _mediaRssFeedPanel;
        [SerializeField]  private TvGuidePanel _tvGuidePanel;

        [SerializeField] private DebugSettings _debugSettings;

        public void OpenHomePanel()
        {
            ClearAll();
            _homePanel.gameObject.SetActive(true);
            _mediaRssFeedPanel.gameObject.SetActive(true);
            _feedMessagePanel.gameObject.SetActive(true);
            _settingListPanel.gameObject.SetActive(true);
            // The settings list stays visible beside the home panel but is non-interactable until
            // OpenSettingListPanel enables it.
            _settingListPanel.SetInteractable(false);
        }
        
        /// <summary>
        /// There is no ClearAll here: the feed panels stay up, home is hidden, and the parameters
        /// panel is shown non-interactable while the list becomes interactable.
        /// </summary>
        public void OpenSettingListPanel()
        {
            _homePanel.gameObject.SetActive(false);
            _settingParametersPanel.gameObject.SetActive(true);
            _settingParametersPanel.SetInteractable(false);
            _settingListPanel.SetInteractable(true);
            _settingListPanel.ShowPanel();
        }

        public void CloseSettingListPanel()
        {
            _settingListPanel.ClosePanel();
            _settingParametersPanel.gameObject.SetActive(false);
            _homePanel.ShowPanel();
        }

        /// <summary>
        /// Overlays above the settings list follow one pattern: opening one makes the list
        /// non-interactable, and closing it makes the list interactable again.
        /// </summary>
        public void OpenEnterCouponPanel()
        {
            _settingListPanel.SetInteractable(false);
            _enterCouponPanel.gameObject.SetActive(true);
        }
        
        public void CloseEnterCouponPanel()
        {
            _enterCouponPanel.gameObject.SetActive(false);
            _settingListPanel.SetInteractable(true);
        }
        
        public void OpenInviteFriendsPanel()
        {
            _settingListPanel.SetInteractable(false);
            _inviteFriendsPanel.gameObject.SetActive(true);
        }
        
        public void CloseInviteFriendsPanel()
        {
            _settingListPanel.SetInteractable(true);
            _inviteFriendsPanel.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Only the parameters panel is made non-interactable here; the login data is passed
        /// straight to the account info panel's ShowPanel.
        /// </summary>
        public void OpenAccountInfoPanel(LoginDTO loginDto)
        {
            _settingParametersPanel.SetInteractable(false);
            _accountInfoPanel.ShowPanel(loginDto);
        }
        
        public void OpenSettingParametersPanel()
        {
            _settingListPanel.SetInteractable(false);
            _settingParametersPanel.ShowPanel();
        }

        public void CloseSettingParametersPanel()
        {
            _settingParametersPanel.ClosePanel();
            _settingListPanel.SetInteractable(true);
        }
        
        public void OpenTvPlayerPanel()
        {   
            ClearAll();
            _tvPlayerPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// The order matters. OpenSettingListPanel makes the parameters panel non-interactable and
        /// the list interactable, then OpenSettingParametersPanel reverses both, so the parameters
        /// panel ends up focused. Calling them the other way round would leave the list
        /// interactable and the parameters panel inert.
        /// </summary>
        public void OpenParamsOnLoginError()
        {
            ClearAll();
            _mediaRssFeedPanel.gameObject.SetActive(true);
            _feedMessagePanel.gameObject.SetActive(true);
            _settingListPanel.gameObject.SetActive(true);
            OpenSettingListPanel();
            OpenSettingParametersPanel();
        }
        
        public void OpenTvGuidePanel(bool isShowGroups)
        {
            ClearAll();
            _tvGuidePanel.gameObject.SetActive(true);

            // The group dialog is opened only after the guide panel has been activated.
            if (isShowGroups)
            {
                _tvGuidePanel.ShowGroupDialog();                
            }
        }

        public void OpenMyAccountUrl()
        {
            string url = GetMyAccountUrl();
            OpenInWebView(url, StringConstants.TITLE_MY_ACCOUNT);
        }
        
        public void OpenHelpUrl()
        {
            string url = "https://get.teamviewer.com/9683bwe";
            OpenInWebView(url, StringConstants.TITLE_HELP, true);
        }
        
        /// <summary>
        /// Settings list interactivity is the inverse of the debug panel's visibility: showing the
        /// debug panel locks the list, and hiding it unlocks the list.
        /// </summary>
        public void ShowDebugSettings(bool isShow)
        {
            _debugSettings.gameObject.SetActive(isShow);
            _settingListPanel.SetInteractable(!isShow);
        }

        /// <summary>
        /// Turns off the nine panels listed; the coupon panel and the debug settings are outside
        /// this reset and change only through their own methods.
        /// </summary>
        private void ClearAll()
        {
            _homePanel.gameObject.SetActive(false);
            _settingListPanel.gameObject.SetActive(false);
            _settingParametersPanel.gameObject.SetActive(false);
            _accountInfoPanel.gameObject.SetActive(false);
            _tvPlayerPanel.gameObject.SetActive(false);
            _mediaRssFeedPanel.gameObject.SetActive(false);
            _feedMessagePanel.gameObject.SetActive(false);
            _tvGuidePanel.gameObject.SetActive(false);
            _inviteFriendsPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hands the URL to Application.OpenURL, so the page opens outside the app in the
        /// platform's handler.
        /// </summary>
        private void OpenInWebView(string url, string title, bool closeOnPause = false)
        {
            Application.OpenURL(url);
        }

        private static string GetMyAccountUrl()
        {
            // Each value is escaped with Uri.EscapeDataString so characters such as & or = cannot
            // split the query; for example, a username of a&b becomes a%26b. A missing stored
            // username or password is sent as an empty value.
            return string.Format("https://sso.streaming.example/misc/light-rest/?action=login&username={0}&password={1}&api_key={2}",
                System.Uri.EscapeDataString(AppPrefs.GetUsername() ?? string.Empty),
                System.Uri.EscapeDataString(AppPrefs.GetPassword() ?? string.Empty),
                System.Uri.EscapeDataString("YOUR_API_KEY"));
        }
    }
}
