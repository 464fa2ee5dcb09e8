/*
 * Fetches an RSS feed's item titles over HTTP and shows them one at a time in a strip at the
 * bottom of the screen. Each headline's emoji shortnames are converted to Unicode first. The
 * headline slides down to y = 0, stays for a set time, fades out, waits, then the next one follows
 * on the opposite side. Titles are fetched again only when more than _feedUpdateHoursDelay hours
 * have passed since the last successful parse; otherwise an enable replays the cached list from
 * the start. Disabling aborts the request, stops the animation and puts the strip back at rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using BestHTTP;
using TMPro;
using TextMesh_Pro.Scripts;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public class FeedMessagePanel : MonoBehaviour
    {
        private const string SCROLLING_TEXT_URL = "https://www.newsfeed.example/feed/";

        /// <summary>
        /// Titles from the last successful parse, in feed order; LoadText clears the list before
        /// each fetch, and later enables replay it from index 0 while it is fresh.
        /// </summary>
        private readonly List<string> _feedMessageList = new List<string>();

        [Header("UI")]
        
        [SerializeField] private RectTransform _feedMessageRect;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private TextMeshProUGUI _feedMessageText;
        [SerializeField] private GameObject _backgroundLeftGameObject;
        [SerializeField] private GameObject _backgroundRightGameObject;

        
        [Space]
        [Header("Values")]
        
        [SerializeField] private float _feedUpdateHoursDelay = 2;
        [SerializeField] private float _slideDownSpeed;
        [SerializeField] private float _fadeOutSpeed;
        [SerializeField] private float _messageVisibleSeconds;
        [SerializeField] private float _messageSwitchSeconds;

        private IEnumerator _slideDownCourutine;
        private IEnumerator _fadeOutCourutine;

        private HTTPRequest _loadXmlRequest;
        /// <summary>
        /// Ticks of the last successful parse; it stays 0 until then, so IsUpdateMessage sees a
        /// huge gap and the first enable always fetches.
        /// </summary>
        private long _lastUpdateTime;
        private int _activeMessagePosition;
        /// <summary>
        /// Resting y of the strip, captured in Awake; each slide starts from here and OnDisable
        /// puts the strip back here.
        /// </summary>
        private float _feedMessageAnchoredPositionY;

        private void Awake()
        {
            _feedMessageAnchoredPositionY = _feedMessageRect.anchoredPosition.y;
        }

        private void OnDisable()
        {
            // Aborting the request keeps its callback from starting a slide on a disabled panel;
            // stopping both coroutines and resetting position and alpha lets the next enable start
            // clean.
            Utils.AbortRequest(_loadXmlRequest);

            if (_slideDownCourutine != null)
                StopCoroutine(_slideDownCourutine);

            if (_fadeOutCourutine != null)
                StopCoroutine(_fadeOutCourutine);

            SetDefaultPosition();
        }

        private void OnEnable()
        {
            if (IsUpdateMessage())
                LoadText();
            else
            {
                SetAlignment(true);
                _activeMessagePosition = 0;
                StartSlideDown();
            }
        }

        private void LoadText()
        {
            SetAlignment(true);
            _activeMessagePosition = 0;
            _feedMessageList.Clear();

            // On a null or failed response the callback just returns, leaving the list empty and
            // _lastUpdateTime unchanged, so the next enable fetches again.
            _loadXmlRequest = new HTTPRequest(new System.Uri(SCROLLING_TEXT_URL), (request, response) =>
            {
                if (response == null || !response.IsSuccess) return;

                ParseNodes(response.DataAsText);
                StartSlideDown();
            }).Send();
        }

        private void ParseNodes(string xml)
        {
            var xmlDocument = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities that the feed
            // refers to.
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(xml);
            var nodeList = xmlDocument.SelectNodes("rss/channel/item/title");
            if (nodeList == null) return;

            for (var i = 0; i < nodeList.Count; i++)
            {
                var item = nodeList[i].InnerText;
                item = ParseEmojis(item);
                _feedMessageList.Add(item);
            }

            // The time is stamped only after the titles parse, so the refresh window counts from
            // the last good load.
            _lastUpdateTime = System.DateTime.Now.Ticks;
        }

        private static string ParseEmojis(string text)
        {
            return EmojiNameResolver.ShortnameToUnicode(text);
        }

        private void StartSlideDown()
        {
            SetDefaultPosition();
            _slideDownCourutine = SlideDownCourutine();
            StartCoroutine(_slideDownCourutine);
        }

        private void SetDefaultPosition()
        {
            SetFeedMessagePositionY(_feedMessageAnchoredPositionY);
            _canvasGroup.alpha = 1;
        }

        private IEnumerator SlideDownCourutine()
        {
            // With no headlines the panel stays at rest.
            if (_activeMessagePosition >= _feedMessageList.Count) yield break;

            _feedMessageText.text = _feedMessageList[_activeMessagePosition];
            
            // The strip moves down by _slideDownSpeed * deltaTime * 10 each frame until y falls
            // below 0, then is snapped to exactly 0; e.g. start 100, speed 5, 0.02 s frames gives
            // a step of 1 and about 100 frames.
            for (var positionY = _feedMessageRect.anchoredPosition.y; positionY >= 0; positionY -= _slideDownSpeed * Time.deltaTime * 10)
            {
                SetFeedMessagePositionY(positionY);
                yield return new WaitForEndOfFrame();
            }
            SetFeedMessagePositionY(0);
            yield return new WaitForSeconds(_messageVisibleSeconds);
            // The chain for one message is slide, hold for _messageVisibleSeconds, then fade; the
            // fade then waits and calls ShowNextMessage.
            _fadeOutCourutine = FadeOutCourutine();
            StartCoroutine(_fadeOutCourutine);
        }

        private void SetFeedMessagePositionY(float positionY)
        {
            var rectPosition = _feedMessageRect.anchoredPosition;
            rectPosition.y = positionY;
            _feedMessageRect.anchoredPosition = rectPosition;
        }

        private IEnumerator FadeOutCourutine()
        {
            var alpha = 1f;
            // Alpha drops by _fadeOutSpeed per second, so a speed of 2 fades in about half a
            // second; the loop ends once alpha is below 0.
            while (alpha >= 0)
            {
                alpha -= _fadeOutSpeed * Time.deltaTime;
                _canvasGroup.alpha = alpha;
                yield return new WaitForEndOfFrame();
            }
            
            yield return new WaitForSeconds(_messageSwitchSeconds);
            ShowNextMessage();
        }

        private void ShowNextMessage()
        {
            // Flips the side for each message: BottomLeft passes false, giving the right
            // background and BottomRight; any other alignment goes back to the left.
            SetAlignment(_feedMessageText.alignment != TextAlignmentOptions.BottomLeft);

            _activeMessagePosition++;
            // After the last headline the strip returns to rest and stays there; the cycle starts
            // again only on the next enable.
            if (_activeMessagePosition < _feedMessageList.Count)
                StartSlideDown();
            else
                SetDefaultPosition();
        }

        private void SetAlignment(bool isLeft)
        {
            _backgroundLeftGameObject.SetActive(isLeft);
            _backgroundRightGameObject.SetActive(!isLeft);
            _feedMessageText.alignment = isLeft ? TextAlignmentOptions.BottomLeft : TextAlignmentOptions.BottomRight; 
        }

        private bool IsUpdateMessage()
        {
            var ts = System.TimeSpan.FromTicks(System.DateTime.Now.Ticks - _lastUpdateTime);
            // The test is strict: with a delay of 2, a gap of exactly 2 hours does not refresh.
            return ts.TotalHours > _feedUpdateHoursDelay;
        }
    }
}
