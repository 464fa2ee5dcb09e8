/*
 * Shows one group entry in a selectable list, with its name, a logo and a selected or plain look.
 * Start fills the entry once a GroupModel is set and applies a preselection, and OnEnable reloads
 * the logo on later enables. The favourites group uses a bundled texture, while other groups
 * download theirs through ImageLoader. Disabling cancels that download and destroys the downloaded
 * texture. On touch devices a tap scrolls the parent VerticalScrollSnap to this item's sibling
 * index.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class GroupItem : MonoBehaviour
    {
        #region UI elements

        [Header("UI")]
        [SerializeField]
        private Text _groupName;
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

        public GroupModel GroupModel { get; set; }

        /// <summary>
        /// Can be set before Start so the entry comes up highlighted through OnSelect.
        /// </summary>
        public bool IsSelected { get; set; }

        private HTTPRequest _loadLogoRequest;
        private bool _isStarted;

        #endregion


        #region Unity methods

        private void Start()
        {
            _isStarted = true;

            if (GroupModel == null) return;

            _groupName.text = GroupModel.Name;

            LoadLogo();

            if (IsSelected)
            {
                OnSelect();
            }
        }

        private void OnEnable()
        {
            // Skipped on the first enable, which precedes Start; Start does the first load.
            if (_isStarted)
            {
                LoadLogo();
            }
        }

        private void OnDisable()
        {
            AbortRequest();

            // The favourites texture from Resources is kept; only textures that came through
            // ImageLoader are destroyed.
            if (this.GroupModel.Id != AppConstants.FAVORITES_GROUP_ID)
            {
                Destroy(_logoImage.texture);
            }
        }

        #endregion


        #region Public methods

        public void OnSelect()
        {
            _backgroundActive.gameObject.SetActive(true);
            _groupName.color = _textColorSelected;
            IsSelected = true;
        }

        public void OnDeselect()
        {
            _backgroundActive.gameObject.SetActive(false);
            _groupName.color = _textColorDeselected;
            IsSelected = false;
        }

        public void AbortRequest()
        {
            Utils.AbortRequest(_loadLogoRequest);
        }

        /// <summary>
        /// Select this group by pressing it
        /// </summary>
        public void OnClick()
        {
            if (!AppInputWrapper.IsTouchSupported) return;

            int position = GetPosition();

            // The sibling index is used as the screen number, so the snap scroll moves to the page
            // holding this item.
            GetComponentInParent<UnityEngine.UI.Extensions.VerticalScrollSnap>().GoToScreen(position);
        }

        public int GetPosition()
        {
            return transform.GetSiblingIndex();
        }

        /// <summary>
        /// Sets deselected text color permanently for the group
        /// </summary>
        public void SetDeselectedTextColor(Color color)
        {
            // Read before the colour is replaced: only an entry currently showing the old
            // deselected colour is repainted, so a selected entry keeps its colour.
            bool isDeselected = _groupName.color == _textColorDeselected;

            // Keeps the configured alpha, so only the RGB of the passed colour is used.
            color.a = _textColorDeselected.a;
            _textColorDeselected = color;

            if (isDeselected)
            {
                _groupName.color = _textColorDeselected;
            }
        }

        #endregion


        #region Private methods

        private void LoadLogo()
        {
            if (this.GroupModel.Id == AppConstants.FAVORITES_GROUP_ID)
            {
                _logoImage.texture = Resources.Load<Texture>("Image/ic_favourites_110");
            }
            else
            {
                _loadLogoRequest = ImageLoader.LoadLogo(this.GroupModel.Logo, _logoImage);
            }
        }

        #endregion

    }
}
