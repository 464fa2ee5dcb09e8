/*
 * Builds the UI templates that scenes clone at run time: the EPG block and its empty variant, the
 * channel row with its EPG strip, the TV guide group tile, the channel and group list rows, the
 * media feed slide and the web view. Each template is registered with Engine under its path
 * constant, except the web view, which is registered under a literal name. Order matters: the EPG
 * block and the empty block are registered before the channel row refers to them. Every click
 * listener is attached only after the component that owns the handler has been added.
 */
using com.ultimate.pelmerex.tv;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The prefabs the scenes clone, registered under their resource paths.
    /// </summary>
    public static class Prefabs
    {
        public const string ChannelEpgItem = "Prefabs/ChannelEpgItem";
        public const string EpgItem = "Prefabs/EpgItem";
        public const string EpgEmptyItem = "Prefabs/EpgEmptyItem";
        public const string TvGuideGroupItem = "Prefabs/TvGuideGroupItem";
        public const string ChannelItem = "Prefabs/ChannelItem";
        public const string GroupItem = "Prefabs/GroupItem";
        public const string RssFeedItem = "Prefabs/RssFeedItem";

        public static void Build()
        {
            var epg = Block("EpgItem");
            var background = epg.AddComponent<RawImage>();
            // Half-transparent black, the same value as _backroundColorDeselected, so an
            // unselected block already looks deselected before any selection event.
            background.color = new Color(0f, 0f, 0f, 0.5f);
            var epgButton = epg.AddComponent<Button>();
            var epgItem = Add<EpgItem>(epg, ("_programNameText", Label("Title", epg.transform, "")), ("_button", epgButton),
                ("_backgroundImage", background), ("_textColorSelected", Color.black), ("_textColorDeselected", Color.white),
                ("_backroundColorSelected", Color.white), ("_backroundColorDeselected", new Color(0f, 0f, 0f, 0.5f)));
            // The listener can be attached only here, because the handler belongs to the EpgItem
            // instance that the call above creates.
            epgButton.onClick.AddListener(epgItem.OnEpgClick);
            epg.AddComponent<ColorSchemeElement>();
            Engine.RegisterPrefab(EpgItem, epg);
            // The empty block must be registered here, because the channel row built next asks for
            // it by path through Prefab(EpgEmptyItem).
            Engine.RegisterPrefab(EpgEmptyItem, Block("EpgEmptyItem"));

            var row = Node("ChannelEpgItem", null, false);
            var channel = Node("Channel", row.transform);
            var channelButton = channel.AddComponent<Button>();
            // The same Row builder is used later for the plain channel list row, so both kinds of
            // ChannelItem get identical text, logo and selection fields.
            Add<ChannelItem>(channel, Row(channel.transform, "_positionText", "Position"));
            channel.AddComponent<ColorSchemeElement>();
            var empty = Label("EmptyText", row.transform, "No programme information");
            // Hidden at first; the ChannelEpgItem receives it as _textEmpty.
            empty.gameObject.SetActive(false);
            var channelEpgItem = Add<ChannelEpgItem>(row, ("_channelItem", channel), ("_textEmpty", empty), ("_channelButton", channelButton),
                ("_epgContainer", Add<HorizontalLayoutGroup>(Node("Epg", row.transform))), ("_epgItemPrefab", epg),
                ("_epgEmptyItemPrefab", Prefab(EpgEmptyItem)));
            channelButton.onClick.AddListener(channelEpgItem.OnChannelItemClick);
            Engine.RegisterPrefab(ChannelEpgItem, row);

            var tile = Node("GroupTile", null, false);
            var selected = Node("Selected", tile.transform, false);
            // The selection frame is created inactive under the tile and handed to the component
            // as _selectedFrame.
            var guideGroup = Add<TvGuideGroupItem>(tile, ("_nameText", Label("Name", tile.transform, "")),
                ("_logoImage", Add<RawImage>(Node("Logo", tile.transform))), ("_selectedFrame", selected));
            tile.AddComponent<Button>().onClick.AddListener(guideGroup.OnClick);
            Engine.RegisterPrefab(TvGuideGroupItem, tile);

            var channelRow = Node("ChannelRow", null, false);
            var channelItem = Add<ChannelItem>(channelRow, Row(channelRow.transform, "_positionText", "Position"));
            channelRow.AddComponent<Button>().onClick.AddListener(channelItem.OnClick);
            // The favourite button calls the same OnLongClick handler as a long press on the row,
            // and it carries TouchOnlyItem.
            Btn("Favourite", channelRow.transform, "Favourite", channelItem.OnLongClick).gameObject.AddComponent<TouchOnlyItem>();
            channelRow.AddComponent<ColorSchemeElement>();
            Engine.RegisterPrefab(ChannelItem, channelRow);

            var groupRow = Node("GroupRow", null, false);
            var groupItem = Add<GroupItem>(groupRow, Row(groupRow.transform, "_groupName", "Name"));
            groupRow.AddComponent<Button>().onClick.AddListener(groupItem.OnClick);
            groupRow.AddComponent<ColorSchemeElement>();
            Engine.RegisterPrefab(GroupItem, groupRow);

            var slide = Node("RssFeedItem", null, false);
            var video = Node("Video", slide.transform, false);
            Add<RssFeedItem>(slide, ("_image", Add<RawImage>(Node("Image", slide.transform))), ("_playerDisplay", Add<DisplayUGUI>(video)),
                ("_rectTransform", slide.transform), ("_imageSlideSpeed", 200f));
            Engine.RegisterPrefab(RssFeedItem, slide);

            var web = Node("PelmerexWebView", null, false);
            var toolbar = Node("Toolbar", web.transform);
            var view = Add<PelmerexWebView>(web, ("_webView", Add<UniWebView>(Node("WebView", web.transform))),
                ("_title", Label("WebViewTitle", toolbar.transform, "")));
            Btn("WebViewBackButton", toolbar.transform, "Back", view.GoBackOrClose);
            Btn("WebViewCloseButton", toolbar.transform, "Close", view.Close);
            // No constant exists for this path, so anything that looks the web view up must use
            // this exact string.
            Engine.RegisterPrefab("PelmerexWebView", web);
        }

        /// <summary>
        /// The fields ChannelItem and GroupItem share: their text, logo and selection background.
        /// </summary>
        private static (string, object)[] Row(Transform t, string textField, string textName)
        {
            // The selection background is created inactive, and its ">" mark is a child of it, so
            // the mark shows and hides with the background.
            var background = Add<Image>(Node("Selected", t, false));
            Label("SelectedMark", background.transform, ">");
            return new (string, object)[]
            {
                (textField, Label(textName, t, "")), ("_logoImage", Add<RawImage>(Node("Logo", t))), ("_backgroundActive", background),
                ("_textColorSelected", Color.black), ("_textColorDeselected", Shared.Dimmed)
            };
        }

        /// <summary>
        /// A programme block one hour wide; blocks are scaled from this width.
        /// </summary>
        private static GameObject Block(string name)
        {
            var go = Node(name, null, false);
            var rect = (RectTransform) go.transform;
            // Anchors are pinned to the parent's centre, so sizeDelta is the block's absolute size
            // rather than an offset from stretched anchors.
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(300f, 60f);
            return go;
        }
    }
}
