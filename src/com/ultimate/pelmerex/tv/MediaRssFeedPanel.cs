/*
 * Runs a slideshow of images and videos whose URLs come from the item texts of an RSS feed. When a
 * refresh is flagged or nothing is cached, the feed is read and the old cache and long-item
 * records are cleared. Then the media are downloaded one after another into a temporary cache
 * folder, with images scaled to the panel size and saved as JPEG. The first saved file starts the
 * show. Each RssFeedItem calls back when it is ready, which hides the previous item, and again
 * when its time is up, which advances through the files on disk. Runs of the same URL on
 * consecutive items become one slide shown for double time, recorded through DbHelper so the
 * record survives later enables.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BestHTTP;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Application = UnityEngine.Application;

namespace com.ultimate.pelmerex.tv
{
    public class MediaRssFeedPanel : MonoBehaviour
    {
        [Header("Media Player")]
        [SerializeField] private MediaPlayer _mediaPlayer;
    
        [Space]
        [Header("UI")]
        [SerializeField] private GameObject _rssFeedContainer;

        [Space]
        [Header("Value")]
        [SerializeField] private float _imageSlideDelay = 7;
        [SerializeField] private float _feedUpdateHoursDelay;

        [Space]
        [Header("Prefab")]
        [SerializeField] private GameObject _rssFeedItemPrefab;

        /// <summary>
        /// Distinct media URLs in feed order; an index here is also the download position and the
        /// suffix of the saved file name.
        /// </summary>
        private readonly List<string> _rssFeedImageUrlList = new List<string>();
        /// <summary>
        /// Indexes into _rssFeedImageUrlList whose URL repeated on consecutive items; the downloads
        /// at these positions are shown for double time.
        /// </summary>
        private List<int> _longRssPositionList = new List<int>();
        /// <summary>
        /// Saved file paths of long items, persisted through DbHelper so OnEnable can restore them
        /// when it reuses the cache.
        /// </summary>
        private List<LongRssFeedModel> _longRssFeedModelList = new List<LongRssFeedModel>();

        private const string FEED_FILE_PREFIX = "rss_feed_";
        /// <summary>
        /// _loadMediaPosition is the next URL to download; _activeMediaPosition is the index, in
        /// the cache folder's listing, of the file on screen.
        /// </summary>
        private int _loadMediaPosition, _activeMediaPosition;
        private bool _isItemInstantiated;
        private int _imageWidth;
        private int _imageHeight;

        private HTTPRequest _loadMediaHttpRequest;
        private RssFeedItem _previousRssFeedItem, _currentRssFeedItem;
        private string _feedFilePath;

        private void Awake()
        {
            // The trailing slash matters because file paths are built by string concatenation.
            _feedFilePath = Application.temporaryCachePath + "/RssFeed/";
        }

        private void Start()
        {
            // The panel rect size, truncated to whole pixels, is the target size for scaled
            // images.
            var panelRect = GetComponent<RectTransform>().rect;
        
            _imageWidth = (int) panelRect.width;
            _imageHeight = (int) panelRect.height;
        }

        private void OnEnable()
        {
            if (IsUpdateEnabledForRssFeed())
                LoadRssFeedMediaUrls();
            else if (_loadMediaPosition < _rssFeedImageUrlList.Count)
                LoadMediaByStep();

            // When files are cached and no item is showing, as after a failed refresh or an enable
            // without refresh, the long records are reloaded from the database before the first
            // item is built.
            if (!_isItemInstantiated && GetLoadedMediaCount() > 0)
            {
                _longRssFeedModelList = DbHelper.GetInstance().GetLongRssFeedModelList();
                InstantiateRssFeedItem();
            }
        }

        private void OnDisable()
        {
            Utils.AbortRequest(_loadMediaHttpRequest);
        }

        private bool IsUpdateEnabledForRssFeed()
        {
            // A refresh runs when the stored flag is set or the cache folder is empty or missing.
            return AppPrefs.IsUpdateEnabledForRssFeed() || GetLoadedMediaCount() == 0;
        }

        private void LoadRssFeedMediaUrls()
        {
            var xmlDocument = new XmlDocument();
            var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
            try
            {
                // XmlReader.Create with a URL reads the feed synchronously; with
                // DtdProcessing.Ignore the doctype is skipped and not processed.
                using (var reader = XmlReader.Create(AppPrefs.GetRssFeedUrl(), readerSettings))
                    xmlDocument.Load(reader);
            }
            catch (System.Exception)
            {
                // The cached media stay. The flag stays set, so the next enable tries again.
                return;
            }
            // Clearing happens only after a good load, so a failed fetch keeps the old media
            // playing.
            ClearData();
            // The flag is cleared only after the document loads.
            AppPrefs.SetUpdateRssFeed(false);
            var nodeList = xmlDocument.SelectNodes("rss/channel/item");
            if (nodeList == null) return;

            var previousMediaUrl = "";
            for (var i = 0; i < nodeList.Count; i++)
            {
                var node = nodeList[i];
                // Removes the `<img src=` and ` >` markers, so text `<img src=X >` leaves X; a
                // null node gives an empty string.
                var mediaUrl = (node != null ? node.InnerText : "").Replace("<img src=", "").Replace(" >", "");
                // Consecutive duplicates collapse: items A, A, B give URLs [A, B] and long
                // positions [0]; A, A, A gives [A] and [0, 0].
                if (!mediaUrl.Equals(previousMediaUrl))
                {
                    _rssFeedImageUrlList.Add(mediaUrl);
                }
                else
                    _longRssPositionList.Add(_rssFeedImageUrlList.Count - 1);

                previousMediaUrl = mediaUrl;
            }

            LoadMediaByStep();
        }

        private void ClearData()
        {
            if (_currentRssFeedItem != null)
                Destroy(_currentRssFeedItem.gameObject);

            DbHelper.GetInstance().ClearLongRssFeedTable();
            _longRssFeedModelList.Clear();
            _longRssPositionList.Clear();
            _rssFeedImageUrlList.Clear();
            _loadMediaPosition = 0;
            _activeMediaPosition = 0;
            _isItemInstantiated = false;
            DeleteFeedMedia();
        }

        private void LoadMediaByStep()
        {
            // Stops when there are no URLs or every URL has been downloaded; the check also keeps
            // the index in range.
            if (_rssFeedImageUrlList.Count == 0 || _rssFeedImageUrlList.Count == _loadMediaPosition)
                return;

            var url = _rssFeedImageUrlList[_loadMediaPosition];
            _loadMediaHttpRequest = new HTTPRequest(new System.Uri(url), (request, response) =>
            {
                // On failure the chain stops without advancing _loadMediaPosition, so an enable
                // without refresh resumes at the same URL.
                if (response == null || !response.IsSuccess) return;
                
                HandleMediaResponse(url, response);
            }).Send();
        }

        private void HandleMediaResponse(string url, HTTPResponse response)
        {
            var isVideoFile = IsVideoFile(url);
            // Videos keep the extension from the URL's last dot, so ".mp4" stays recognisable to
            // IsVideoFile; everything else is re-encoded and saved as, e.g., rss_feed_3.jpg.
            var fileExtension = isVideoFile ? url.Substring(url.LastIndexOf(".")) : ".jpg";
            var fileName = FEED_FILE_PREFIX + _loadMediaPosition + fileExtension;
            var mediaBytes = response.Data;
            if (!isVideoFile)
                mediaBytes = ScaleImage(response);

            var filePath = SaveMediaFile(fileName, mediaBytes);

            // The long record keys on the saved file path, which is what IsLongRssFeed later
            // compares.
            if (IsLongRssFeedPosition())
            {
                var longRssFeedModel = new LongRssFeedModel(filePath);
                DbHelper.GetInstance().SaveLongRssFeed(longRssFeedModel);
                _longRssFeedModelList.Add(longRssFeedModel);
            }
            
            LoadNextMediaFile();
        }

        private bool IsLongRssFeedPosition()
        {
            foreach (var longPosition in _longRssPositionList)
            {
                if (longPosition == _loadMediaPosition) return true;
            }
            
            return false;
        }
        

        private byte[] ScaleImage(HTTPResponse response)
        {
            var imageTexture = response.DataAsTexture2D;
            // Scales the texture in place to the panel size; the texture is destroyed once encoded
            // because only the bytes are kept.
            TextureScaler.scale(imageTexture, _imageWidth, _imageHeight, FilterMode.Trilinear);
            var mediaBytes = imageTexture.EncodeToJPG();
            Destroy(imageTexture);
            return mediaBytes;
        }

        private string SaveMediaFile(string fileName, byte[] mediaByteArray)
        {
            var filePath = _feedFilePath + fileName;
            if (!Directory.Exists(_feedFilePath))
                Directory.CreateDirectory(_feedFilePath);
            File.WriteAllBytes(filePath, mediaByteArray);
            return filePath;
        }

        private void LoadNextMediaFile()
        {
            // Shown before the increment so ShowRssFeedMedia still sees position 0 for the first
            // file.
            ShowRssFeedMedia();
            _loadMediaPosition++;
            LoadMediaByStep();
        }

        private void ShowRssFeedMedia()
        {
            // Only the first downloaded file starts the slideshow; later files join the rotation
            // because GetLoadedMediaCount reads the folder.
            if (_loadMediaPosition == 0 && !_isItemInstantiated)
                InstantiateRssFeedItem();
        }

        private void InstantiateRssFeedItem()
        {
            // The previous item is kept so OnItemLoaded hides it only once the new one is ready.
            _previousRssFeedItem = _currentRssFeedItem;
            var feedObject = Instantiate(_rssFeedItemPrefab, _rssFeedContainer.transform);
           
            _currentRssFeedItem = feedObject.GetComponent<RssFeedItem>();

            var filePath = GetFilePathByPosition(_activeMediaPosition);
            var isVideoFile = IsVideoFile(filePath);
            // The first item after a reset appears in place; each later one slides in.
            var isAnimated = _isItemInstantiated;
            // Long items get twice _imageSlideDelay, e.g. 7 becomes 14 s; RssFeedItem uses the
            // duration only for images, since videos end on playback finish.
            var duration = IsLongRssFeed(filePath) ? _imageSlideDelay * 2 : _imageSlideDelay;
            _currentRssFeedItem.OnFeedDisappearCallback = ShowNextFeedItem;
            _currentRssFeedItem.OnFeedLoadCallback = OnItemLoaded;
            _currentRssFeedItem.SetFeedMedia(filePath, duration, isVideoFile, _mediaPlayer, isAnimated);
            _isItemInstantiated = true;
        }

        private bool IsLongRssFeed(string filePath)
        {
            foreach (var longRssFeedModel in _longRssFeedModelList)
            {
                if (string.Equals(filePath, longRssFeedModel.FilePath)) return true;
            }
            
            return false;
        }
        

        private void ShowNextFeedItem()
        {
            // Wraps around: with 3 files, index 2 goes to 0; the count is read from disk, so files
            // saved in the meantime join the loop.
            _activeMediaPosition = (_activeMediaPosition + 1) % GetLoadedMediaCount();
            InstantiateRssFeedItem();
        }

        private void OnItemLoaded()
        {
            if (_currentRssFeedItem != null)
                _currentRssFeedItem.ShowItem();
            if (_previousRssFeedItem != null)
                _previousRssFeedItem.HideItem();
        }

        private string GetFilePathByPosition(int position)
        {
            // The position indexes the folder's current listing, so it must be below the file
            // count.
            var files = Directory.GetFiles(_feedFilePath);
            return files[position];
        }

        private int GetLoadedMediaCount()
        {
            if (!Directory.Exists(_feedFilePath)) return 0;

            return Directory.GetFiles(_feedFilePath).Length;
        }

        private void DeleteFeedMedia()
        {
            if (Directory.Exists(_feedFilePath))
                Directory.Delete(_feedFilePath, true);
        }

        /// <summary>
        /// Only the ".mp4" ending counts as video; the check is used on both URLs and cached file
        /// paths.
        /// </summary>
        private bool IsVideoFile(string filePath)
        {
            return filePath.EndsWith(".mp4");
        }
    }
}
