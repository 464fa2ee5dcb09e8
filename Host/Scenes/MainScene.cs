using com.ultimate.pelmerex.tv;
using com.ultimate.pelmerex.tv.Panel.InviteFriends;
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Home screen with live preview, news ticker and slideshow, the settings menu and its panels,
    /// the TV player and the programme guide; it opens on the home screen.
    /// </summary>
    public static class MainScene
    {
        public const string Name = "MainScene";

        public static void Build()
        {
            var canvas = Shared.Scene("MainCanvas");
            var media = Add<MediaPlayer>(Node("MediaPlayer", canvas));
            var slideshow = Node("MediaRssFeedPanel", canvas);
            var ticker = Node("FeedMessagePanel", canvas);
            var home = Node("HomePanel", canvas);
            var menu = Node("SettingListPanel", canvas);
            var parameters = Node("SettingParametersPanel", canvas, false);
            var accountInfo = Node("AccountInfoPanel", canvas, false);
            var coupon = Node("EnterCouponPanel", canvas, false);
            var invite = Node("InviteFriendsPanel", canvas, false);
            var player = Node("TvPlayerPanel", canvas, false);
            var guide = Node("TvGuidePanel", canvas, false);
            var debug = Node("DebugSettings", canvas, false);
            var keyLog = Node("KeyLog", canvas, false);
            var console = Node("ConsolePanel", canvas);
            var dataLoading = Node("DataLoadingDialog", canvas, false);
            var update = Node("UpdateAppDialog", canvas, false);
            var goSettings = Node("GoSettingsDialog", canvas, false);
            var message = Shared.MessageDialog(canvas);
            var loading = Shared.LoadingDialog(canvas);

            Add<MediaRssFeedPanel>(slideshow, ("_mediaPlayer", Add<MediaPlayer>(Node("SlidePlayer", slideshow.transform))),
                ("_rssFeedContainer", Node("Slides", slideshow.transform)), ("_imageSlideDelay", 7f), ("_feedUpdateHoursDelay", 2f),
                ("_rssFeedItemPrefab", Prefab(Prefabs.RssFeedItem)));

            var left = Node("FeedBackgroundLeft", ticker.transform);
            var right = Node("FeedBackgroundRight", ticker.transform, false);
            var headline = Add<TextMeshProUGUI>(Node("FeedMessage", ticker.transform));
            headline.rectTransform.anchoredPosition = new Vector2(0f, 60f);
            Add<FeedMessagePanel>(ticker, ("_feedMessageRect", headline.rectTransform), ("_canvasGroup", Add<CanvasGroup>(ticker)),
                ("_feedMessageText", headline), ("_backgroundLeftGameObject", left), ("_backgroundRightGameObject", right),
                ("_feedUpdateHoursDelay", 2f), ("_slideDownSpeed", 20f), ("_fadeOutSpeed", 1f), ("_messageVisibleSeconds", 5f),
                ("_messageSwitchSeconds", 1f));

            var t = update.transform;
            Label("UpdateText", t, "A new version is available");
            var updateButton = Btn("UpdateButton", t, "Update", null);
            var updateDialog = Add<UpdateAppDialog>(update, ("_selectOnEnable", updateButton), ("_titleText", Label("UpdateTitle", t, "")),
                ("_logoImage", Add<RawImage>(Node("UpdateLogo", t))));
            updateButton.onClick.AddListener(updateDialog.OnUpdateClick);
            Btn("UpdateCancelButton", t, "Later", updateDialog.OnCancelClick);

            var dataLoadingDialog = Add<DataLoadingDialog>(dataLoading, ("_message", Label("DataLoadingText", dataLoading.transform, "")));
            var homeError = Label("HomeErrorText", home.transform, "");
            var guideError = Label("GuideErrorText", guide.transform, "");
            var playerError = Label("TvPlayerErrorText", player.transform, "");
            Add<PelmerexApiManager>(canvas.gameObject, ("_dataLoadingDialog", dataLoadingDialog), ("_showMessageDialog", message),
                ("_updateAppDialog", updateDialog), ("_homePanelErrorText", homeError), ("_guidePanelErrorText", guideError),
                ("_tvPlayerPanelErrorText", playerError));

            t = home.transform;
            var logo = Node("Logo", t);
            Shared.Themed(Label("LogoText", logo.transform, "Pelmerex Air"));
            var homeLoading = Loading("HomeLoading", t);
            var homePanel = Add<HomePanel>(home, ("_dataLoadingDialog", dataLoadingDialog), ("_updateAppDialog", updateDialog),
                ("_showMessageDialog", message), ("_loadingIconDialog", loading), ("_loadingIcon", homeLoading), ("_logoImage", logo),
                ("_mediaPlayer", media));
            Shared.Themed(Btn("WatchNowButton", t, "Watch TV", homePanel.OnWatchNowClick));
            Btn("MenuButton", t, "Menu", homePanel.OpenMenuOnTouch).gameObject.AddComponent<TouchOnlyItem>();

            var navigation = Add<MainNavigation>(canvas.gameObject);

            t = menu.transform;
            menu.AddComponent<Animator>();
            Add<CanvasGroup>(menu).interactable = false;
            var list = Add<SettingListPanel>(menu);
            Button Entry(string name, string label, UnityAction onClick)
            {
                var button = Btn(name, t, label, onClick);
                button.gameObject.AddComponent<SelectTrigger>().onSelect.AddListener(() => list.SetLastSelectedObject(button.gameObject));
                Add<ButtonTextSelector>(button.gameObject, ("_text", button.GetComponentInChildren<Text>(true)), ("_deselectedColor", Shared.Dimmed));
                button.gameObject.AddComponent<ColorSchemeElement>();
                return button;
            }
            var guideEntry = Entry("TvGuideButton", "TV guide", list.OnTvGuideClick);
            Chain(guideEntry, Entry("SettingsButton", "Settings", navigation.OpenSettingParametersPanel),
                Entry("EnterCouponButton", "Enter a coupon", list.OnEnterCouponClick),
                Entry("InviteFriendsButton", "Invite friends", list.OnInviteFreindsClick),
                Entry("MyAccountButton", "My account", list.OnMyAccountClick),
                Entry("MoviesButton", "Movies", list.ShowNotImplementedMessage),
                Entry("HelpButton", "Help", list.OpenHelpUrl),
                Entry("DebugButton", "Debug", () => navigation.ShowDebugSettings(true)),
                Entry("LogoutButton", "Log out", list.OnLogoutClick));
            Set(list, "_selectOnEnable", guideEntry.gameObject);
            Set(list, "_animator", menu);
            Set(list, "_dataLoadingDialog", dataLoadingDialog);
            Set(list, "_loadingIcon", Loading("MenuLoading", t));
            Set(list, "_backButton", Btn("MenuBackButton", t, "Back", navigation.CloseSettingListPanel));

            t = parameters.transform;
            parameters.AddComponent<Animator>();
            var settings = Add<SettingParametersPanel>(parameters, ("_canvasGroup", Add<CanvasGroup>(parameters)));
            Button Parameter(string name, string label, UnityAction onClick)
            {
                var button = Btn(name, t, label, onClick);
                button.gameObject.AddComponent<SelectTrigger>().onSelect.AddListener(() => settings.SetLastSelectedObject(button.gameObject));
                Add<SelectableImageColor>(button.gameObject, ("_image", Add<Image>(button.gameObject)), ("_deselectedColor", Shared.Dimmed));
                button.gameObject.AddComponent<ColorSchemeElement>();
                return button;
            }
            var interval = Parameter("UpdateIntervalButton", "Update interval", settings.SwitchInterval);
            var fullscreen = Parameter("FullscreenButton", "Fullscreen", settings.ToggleFullScreen);
            var fullscreenText = Label("FullscreenStatusText", fullscreen.transform, "");
            fullscreenText.gameObject.AddComponent<FullscreenStatusText>();
            var language = Parameter("LanguageButton", "Language", null);
            var toggle = Add<ToggleLanguageParam>(language.gameObject, ("CurrentLanguageText", Label("LanguageText", language.transform, "")));
            language.onClick.AddListener(toggle.ApplyNextLanguage);
            var accountEntry = Parameter("AccountInfoButton", "Account info", settings.OnAccountInfoClick);
            Set(settings, "_selectOnEnable", interval.gameObject);
            Set(settings, "_textUpdateInterval", Label("UpdateIntervalText", interval.transform, ""));
            Set(settings, "_fullscreenStatus", fullscreenText);
            Set(settings, "_animator", parameters);
            Set(settings, "_backButton", Btn("ParametersBackButton", t, "Back", navigation.CloseSettingParametersPanel));
            Set(settings, "_toggleFullscreenButton", fullscreen);

            t = accountInfo.transform;
            Shared.Themed(Label("AccountInfoTitle", t, "Account"));
            var close = Btn("AccountCloseButton", t, "Close", () =>
            {
                accountInfo.SetActive(false);
                settings.SetInteractable(true);
            });
            Add<AccountInfoPanel>(accountInfo, ("_loginText", Label("LoginText", t, "")), ("_packageNameText", Label("PackageText", t, "")),
                ("_expirationDateText", Label("ExpirationText", t, "")), ("_regionText", Label("RegionText", t, "")),
                ("_macAddressText", Label("AccountMacText", t, "")), ("_appVersionText", Label("AccountVersionText", t, "")),
                ("_closeButton", close));

            t = coupon.transform;
            var input = Node("CouponInput", t);
            var couponField = Field("CouponField", input.transform, "Coupon code");
            var result = Node("CouponResultDialog", t, false);
            var ok = Btn("CouponOkButton", result.transform, "OK", null);
            var resultDialog = Add<EnterCouponDialog>(result, ("_selectOnEnable", ok), ("_title", Label("CouponResultTitle", result.transform, "")),
                ("_value", Label("CouponResultValue", result.transform, "")));
            ok.onClick.AddListener(resultDialog.OnOkClick);
            var couponPanel = Add<EnterCouponPanel>(coupon, ("_defaultSelectedKeyboard", couponField), ("_defaultSelectedTouch", couponField),
                ("_canvasGroup", Add<CanvasGroup>(coupon)), ("_couponInputField", couponField), ("_inputContent", input),
                ("_enterCouponDialog", resultDialog), ("_loadingDialog", loading));
            Chain(couponField, Shared.Themed(Btn("VerifyCouponButton", input.transform, "Verify", couponPanel.VerifyCoupon)));

            t = invite.transform;
            Shared.Themed(Label("InviteTitle", t, "Invite friends"));
            var email = Field("InviteEmailField", t, "Friend's e-mail");
            var invitePanel = Add<InviteFriendsPanel>(invite, ("_daysText", Label("InviteDaysText", t, "")), ("_emailInputField", email),
                ("_messageText", Label("InviteMessageText", t, "")));
            Chain(email, Btn("InviteButton", t, "Invite", invitePanel.Invite), Btn("InviteBackButton", t, "Back", invitePanel.Close));

            BuildPlayer(player, canvas, media);
            BuildGuide(guide, media);

            t = debug.transform;
            var keyLogButton = Btn("KeyLogButton", t, "Key log", null);
            var debugSettings = Add<DebugSettings>(debug, ("_selectOnEnable", keyLogButton), ("_keyLogValue", Label("KeyLogValue", keyLogButton.transform, "")),
                ("_keyLog", Add<KeyLog>(keyLog, ("_keyLogText", Label("KeyLogText", keyLog.transform, "")))));
            keyLogButton.onClick.AddListener(debugSettings.OnKeyLogClick);
            Chain(keyLogButton, Btn("DebugCloseButton", t, "Close", () => navigation.ShowDebugSettings(false)));

            var consoleImage = Add<Image>(Node("Console", console.transform, false));
            Add<ConsolePanel>(console, ("_consoleText", Label("ConsoleText", consoleImage.transform, "")), ("_consoleImage", consoleImage),
                ("_colorInteractable", new Color(0f, 0f, 0f, 0.8f)), ("_colorDisabled", new Color(0f, 0f, 0f, 0.4f)));

            t = goSettings.transform;
            var goButton = Btn("GoSettingsButton", t, "Settings", null);
            var goDialog = Add<GoSettingsDialog>(goSettings, ("_selectOnEnable", goButton), ("_messageText", Label("GoSettingsText", t, "")));
            goButton.onClick.AddListener(goDialog.OnButtonClick);

            Set(navigation, "_applicationGroup", canvas.gameObject);
            Set(navigation, "_homePanel", home);
            Set(navigation, "_settingListPanel", menu);
            Set(navigation, "_settingParametersPanel", parameters);
            Set(navigation, "_enterCouponPanel", coupon);
            Set(navigation, "_inviteFriendsPanel", invite);
            Set(navigation, "_feedMessagePanel", ticker);
            Set(navigation, "_accountInfoPanel", accountInfo);
            Set(navigation, "_tvPlayerPanel", player);
            Set(navigation, "_mediaRssFeedPanel", slideshow);
            Set(navigation, "_tvGuidePanel", guide);
            Set(navigation, "_debugSettings", debug);
            Shared.Activate();
        }

        private static void BuildPlayer(GameObject player, Transform canvas, MediaPlayer media)
        {
            var t = player.transform;
            var panel = Add<TvPlayerPanel>(player, ("_mediaPlayer", media), ("_showFooterTime", 4f));

            var channelTouch = Touch("ChannelTouchDetector", t, ("_onUpSwipe", panel.OnSwipeUp), ("_onDownSwipe", panel.OnSwipeDown),
                ("_onRightSwipe", panel.OnSwipeRight), ("_onSingleTap", panel.ShowHideFooter));

            var footer = Node("Footer", t);
            var f = footer.transform;
            var epgNow = EpgLine("EpgNow", f);
            var epgManager = Add<TvPlayerEpgManager>(footer, ("_epgItems", new[] { epgNow, EpgLine("EpgNext", f) }));
            var guideButton = FooterButton("FooterTvGuideButton", f, "TV guide", panel.OnTvGuideClick);
            var backButton = FooterButton("FooterBackButton", f, "Back", panel.OnBackButtonClick);
            var castButton = FooterButton("CastButton", f, "Cast", null);
            var castImage = castButton.GetComponent<Image>();
            Add<FooterColor>(footer, ("buttonImages", new[] { guideButton.GetComponent<Image>(), backButton.GetComponent<Image>(), castImage }));
            var castState = Add<CastButtonStateHandler>(castButton.gameObject, ("image", castImage));

            var blocking = Node("CastBlockingPanel", t, false);
            var castStatus = Add<TextMeshProUGUI>(Node("CastStatusText", blocking.transform));
            var cast = Add<CastController>(Node("CastController", canvas), ("castBlockingPanel", blocking), ("player", media),
                ("tvPlayerPanel", panel), ("castButtonStateHandler", castState), ("epgItem", epgNow), ("touchDetector", channelTouch),
                ("statusText", castStatus));
            castButton.onClick.AddListener(cast.OnStartCastActivityButtonClicked);

            var channelList = Node("ChannelList", t, false);
            var c = channelList.transform;
            var header = Node("GroupHeader", Node("Header", c).transform, false);
            Add<ChannelGroupItem>(header, ("_groupName", Label("GroupName", header.transform, "")), ("_logoImage", Add<RawImage>(Node("GroupLogo", header.transform))));
            var channels = Node("Channels", c);
            var channelContent = Node("ChannelContent", channels.transform);
            var channelScroll = Add<ScrollRect>(channels, ("content", channelContent.transform));
            var groups = Node("Groups", c, false);
            var groupContent = Node("GroupContent", groups.transform);
            Add<ScrollRect>(groups, ("content", groupContent.transform));
            Add<TvPlayerChannelList>(channelList, ("_tvPlayerPanel", panel), ("_channelContent", channelContent.transform),
                ("_verticalScrollToSelection", Add<VerticalScrollToSelection>(channels, ("_scrollRect", channelScroll), ("_scrollRectWindow", channels.transform))),
                ("_channelItemPrefab", Prefab(Prefabs.ChannelItem)), ("_channelGroupItem", header), ("_groupList", groups),
                ("_groupScrollSnap", Add<VerticalScrollSnap>(groups)), ("_groupItemPrefab", Prefab(Prefabs.GroupItem)));
            var hide = Btn("HideChannelListButton", t, "Hide channels", panel.OnHideChannelListClick);
            var menuTouch = Touch("MenuTouchDetector", t, ("_onSingleTap", panel.OnHideChannelListClick), ("_onLeftSwipe", panel.OnHideChannelListClick));

            Set(panel, "_tvPlayerChannelList", channelList);
            Set(panel, "_tvPlayerEpgManager", epgManager);
            Set(panel, "_inputChannelPosition", ChannelNumber(t));
            Set(panel, "_footerContainer", footer);
            Set(panel, "_positionText", Label("PositionText", f, ""));
            Set(panel, "_channelNameText", Label("ChannelNameText", f, ""));
            Set(panel, "_logoImage", Add<RawImage>(Node("ChannelLogo", f)));
            Set(panel, "_loadingIcon", Loading("PlayerLoading", t));
            Set(panel, "_channelTouchDetector", channelTouch);
            Set(panel, "_menuTouchDetector", menuTouch);
            Set(panel, "_hideChannelListButton", hide);
            Set(panel, "_tvGuideButton", guideButton);
            Set(panel, "_backButton", backButton);
            Set(panel, "_castButton", castButton);
        }

        private static void BuildGuide(GameObject guide, MediaPlayer media)
        {
            var t = guide.transform;
            var panel = Add<TvGuidePanel>(guide, ("_mediaPlayer", media),
                ("_groupNameText", Label("GroupNameText", t, "")), ("_channelNameText", Label("GuideChannelNameText", t, "")),
                ("_programNameText", Label("ProgramNameText", t, "")), ("_programTimeText", Label("ProgramTimeText", t, "")),
                ("_programDescriptionText", Label("ProgramDescriptionText", t, "")), ("_scrollSpeed", 800f), ("_scrollItemOffset", 2));

            var timeLine = Node("TimeLine", t);
            var times = new Text[4];
            for (var i = 0; i < times.Length; i++)
            {
                times[i] = Label("Time" + i, timeLine.transform, "");
            }
            var channels = Node("Channels", t);
            var content = Node("Content", channels.transform);
            var scroll = Add<LoopVerticalScrollRect>(channels, ("prefab", Prefab(Prefabs.ChannelEpgItem)), ("content", content.transform), ("rowCount", 8));

            var dialog = Node("GroupDialog", t, false);
            var grid = Add<GridLayoutGroup>(Node("Grid", dialog.transform));
            var all = Object.Instantiate(Prefab(Prefabs.TvGuideGroupItem), grid.transform);
            all.name = "AllGroups";
            all.GetComponentInChildren<Text>(true).text = "ALL";
            Add<TvGuideGroupDialog>(dialog, ("_selectOnEnable", all), ("_gridLayoutGroup", grid), ("_groupItemPrefab", Prefab(Prefabs.TvGuideGroupItem)));

            Set(panel, "_touchDetector", Touch("GuideTouchDetector", t, ("_onLeftSwipe", panel.OnLeftSwipe), ("_onRightSwipe", panel.OnRightSwipe)));
            Set(panel, "_channelEpgContent", content.transform);
            Set(panel, "_tvGroupDialog", dialog);
            Set(panel, "_loadingIcon", Loading("GuideLoading", t));
            Set(panel, "_channelEpgPrefab", Prefab(Prefabs.ChannelEpgItem));
            Set(panel, "_epgTimePeriodList", Add<EpgTimePeriodList>(timeLine, ("_epgTimeText", times)));
            Set(panel, "_loopVerticalScrollRect", scroll);
            Set(panel, "_inputChannelPosition", ChannelNumber(t));
            Set(panel, "_homeButton", TouchOnly(Btn("HomeButton", t, "Home", panel.OnHomeButtonClick)));
            Set(panel, "_categoryButton", TouchOnly(Btn("CategoryButton", t, "Groups", panel.OnCategoryButtonClick)));
            Set(panel, "_closeCategoryButton", TouchOnly(Btn("CloseCategoryButton", dialog.transform, "Close", panel.OnCloseCategoryButtonClick)));
        }

        private static GameObject Loading(string name, Transform parent)
        {
            var go = Node(name, parent, false);
            Label(name + "Text", go.transform, "Loading...");
            return go;
        }

        private static InputChannelPosition ChannelNumber(Transform parent)
        {
            var go = Node("ChannelNumber", parent);
            return Add<InputChannelPosition>(go, ("_positionText", Label("ChannelNumberText", go.transform, "")), ("_inputDelay", 2f));
        }

        private static PlayerEpgItem EpgLine(string name, Transform parent)
        {
            var go = Node(name, parent);
            return Add<PlayerEpgItem>(go, ("_time", Label(name + "Time", go.transform, "")), ("_name", Label(name + "Title", go.transform, "")));
        }

        private static Button FooterButton(string name, Transform parent, string label, UnityAction onClick)
        {
            var button = Btn(name, parent, label, onClick);
            button.gameObject.AddComponent<Image>();
            return button;
        }

        /// <summary>
        /// A touch area raising the given events; the others stay without listeners.
        /// </summary>
        private static TouchDetector Touch(string name, Transform parent, params (string field, UnityAction action)[] events)
        {
            var detector = Add<TouchDetector>(Node(name, parent), ("_minSwipeDistX", 50f), ("_minSwipeDistY", 50f));
            foreach (var field in new[] { "_onLeftSwipe", "_onRightSwipe", "_onDownSwipe", "_onUpSwipe", "_onSingleTap" })
            {
                var touchEvent = new UnityEvent();
                foreach (var (bound, action) in events)
                {
                    if (bound == field)
                    {
                        touchEvent.AddListener(action);
                    }
                }
                Set(detector, field, touchEvent);
            }
            return detector;
        }

        private static Button TouchOnly(Button button)
        {
            button.gameObject.AddComponent<TouchOnlyItem>();
            return button;
        }
    }
}
