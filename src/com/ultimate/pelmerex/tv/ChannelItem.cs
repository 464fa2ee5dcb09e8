/*
 * Displays one channel row with its position number, its logo and a highlighted or plain look.
 * Start fills the row once a ChannelModel is set. UpdateChannelModel lets a reused row switch to
 * another channel, and it cancels the pending logo request first. Selection toggles a background
 * image and swaps between two text colours. On touch devices, taps are forwarded by sibling index
 * to the TvPlayerChannelList above the row. Disabling cancels the logo download and destroys
 * whatever texture the row holds.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class ChannelItem : MonoBehaviour
    {
        #region UI elements

        [Header("UI")]
        [SerializeField]
        private Text _positionText;
        [SerializeField]
        private RawImage _logoImage;

        [Header("Selection")]
        [SerializeField]
        private Image _backgroundActive;
        [SerializeField]
        private Color _textColorSelected;
        [SerializeField]
        private Color _textColorDeselected;

        #endregion


        #region Variables and properties

        public ChannelModel ChannelModel { get; set; }

        /// <summary>
        /// Can be set before Start so the row comes up highlighted; Start then calls OnSelect
        /// itself.
        /// </summary>
        public bool IsSelected { get; set; }

        private HTTPRequest _loadLogoRequest;
        private bool _isStarted;

        #endregion


        #region Unity methods

        private void Start()
        {
            _isStarted = true;

            if (ChannelModel == null) return;

            _positionText.text = ChannelModel.Position.ToString();

            LoadLogo();

            if (IsSelected)
            {
                OnSelect();
            }
        }

        private void OnEnable()
        {
            // Skipped on the first enable, which happens before Start; Start loads the logo
            // itself.
            if (_isStarted)
            {
                LoadLogo();
            }
        }

        private void OnDisable()
        {
            AbortRequest();
            Destroy(_logoImage.texture);
        }

        #endregion


        #region Public methods

        public void UpdateChannelModel(ChannelModel channelModel)
        {
            // Aborting before the model changes keeps the previous channel's logo request from
            // completing into this row's image.
            AbortRequest();

            this.ChannelModel = channelModel;
            _positionText.text = ChannelModel.Position.ToString();
            // Destroying and clearing the texture makes the row show no logo, rather than the old
            // channel's, until the new one arrives.
            Destroy(_logoImage.texture);
            _logoImage.texture = null;

            LoadLogo();
        }

        public void OnSelect()
        {
            _backgroundActive.gameObject.SetActive(true);
            _positionText.color = _textColorSelected;
            IsSelected = true;
        }

        public void OnDeselect()
        {
            _backgroundActive.gameObject.SetActive(false);
            _positionText.color = _textColorDeselected;
            IsSelected = false;
        }

        public void OnClick()
        {
            if (!AppInputWrapper.IsTouchSupported) return;

            // The row's index among its siblings is what the list receives as the position.
            int position = GetPosition();

            GetComponentInParent<TvPlayerChannelList>().SelectChannelOnClick(position);

        }

        public void OnLongClick()
        {
            if (!AppInputWrapper.IsTouchSupported) return;

            int position = GetPosition();
            GetComponentInParent<TvPlayerChannelList>().OnChannelLongClick(position);
        }

        public int GetPosition()
        {
            return transform.GetSiblingIndex();
        }

        public void AbortRequest()
        {
            Utils.AbortRequest(_loadLogoRequest);
        }

        /// <summary>
        /// Sets deselected text color permanently for the channel item
        /// </summary>
        public void SetDeselectedTextColor(Color color)
        {
            // Checked before the colour is replaced, so only a row currently showing the old
            // deselected colour is repainted; a selected row keeps its selected colour.
            bool isDeselected = _positionText.color == _textColorDeselected;

            // The configured alpha is kept. For example, opaque white passed over a deselected
            // colour with alpha 0.5 gives white at 0.5.
            color.a = _textColorDeselected.a;
            _textColorDeselected = color;

            if (isDeselected)
            {
                _positionText.color = _textColorDeselected;
            }
        }

        #endregion


        #region Private methods

        private void LoadLogo()
        {
            _loadLogoRequest = ImageLoader.LoadLogo(ChannelModel.GetLogo(), _logoImage);
        }

        #endregion
    }
}
