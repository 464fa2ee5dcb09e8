/*
 * Shows one channel group as a name and a logo, filled in once Start has run and a GroupModel is
 * set. The favourites group takes its logo from a bundled resource. Any other group fetches its
 * logo through ImageLoader, and the request is kept so it can be cancelled. Disabling cancels that
 * request and destroys the texture for every group except favourites.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
    public class ChannelGroupItem : MonoBehaviour
    {
        #region UI elements

        [Header("UI")]
        [SerializeField]
        private Text _groupName;
        [SerializeField]
        private RawImage _logoImage;

        #endregion


        #region Parameters and properties

        public GroupModel GroupModel { get; set; }

        private HTTPRequest _loadLogoRequest;
        /// <summary>
        /// Set by Start. This keeps OnEnable from loading on the first enable, which comes before
        /// Start and before any group may be assigned.
        /// </summary>
        private bool _isStarted;

        #endregion


        #region Unity methods

        private void Start()
        {
            _isStarted = true;

            // A group set after Start gets its name only here; OnEnable loads its logo once a group
            // is set.
            if (GroupModel == null) return;

            _groupName.text = GroupModel.Name;

            LoadLogo();
        }

        private void OnEnable()
        {
            if (_isStarted && GroupModel != null)
            {
                LoadLogo();
            }
        }

        private void OnDisable()
        {
            AbortRequest();

            // Textures loaded from Resources for the favourites group are left alone, so only
            // textures that came through ImageLoader are destroyed here.
            if (this.GroupModel != null && this.GroupModel.Id != AppConstants.FAVORITES_GROUP_ID)
            {
                Destroy(_logoImage.texture);
            }
        }

        #endregion


        #region Public methods

        public int GetPosition() {
            return transform.GetSiblingIndex();
        }

        public void AbortRequest()
        {
            Utils.AbortRequest(_loadLogoRequest);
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
