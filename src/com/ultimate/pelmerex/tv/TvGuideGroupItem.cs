/*
 * One group tile in the group dialog, showing a name and logo and passing its group id and name to
 * the parent TvGuidePanel on click. A null GroupModel stands for the all-channels entry: no name
 * or logo is loaded, and the click sends ALL_GROUP_ID. The logo is loaded again on each enable
 * after the first start, and released on disable.
 */
using BestHTTP;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
	public class TvGuideGroupItem : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private Text _nameText;

		[SerializeField]
		private RawImage _logoImage;

		[SerializeField]
		private GameObject _selectedFrame;
		
		private HTTPRequest _loadLogoRequest;

		/// <summary>
		/// OnEnable runs before Start on the first activation, and this flag stops that first
		/// OnEnable from loading a logo, since Start loads it itself.
		/// </summary>
		private bool _isStarted;
		
		public GroupModel GroupModel { get; set;  }

		void Start()
		{
			_isStarted = true;

			if (GroupModel == null)
			{
				return;
			}

			_nameText.text = GroupModel.Name;
			LoadLogo();
		}

		void OnDisable()
		{
			AbortRequest();
			_selectedFrame.SetActive(false);
			
			// Only the downloaded texture is destroyed; the favorites icon comes from
			// Resources.Load and is left alone.
			if(GroupModel == null  || GroupModel.Id == AppConstants.FAVORITES_GROUP_ID)
			{
				return;
			}
			
			Destroy(_logoImage.texture);
		}

		void OnEnable()
		{
			if (_isStarted && GroupModel != null)
			{
				LoadLogo();	
			}			
		}

		public void OnClick()
		{
			var groupId = GroupModel == null ? AppConstants.ALL_GROUP_ID : GroupModel.Id;
			GetComponentInParent<TvGuidePanel>().OnGroupSelected(_nameText.text, groupId);
		}

		private void AbortRequest()
		{
			Utils.AbortRequest(_loadLogoRequest);
		}
		
		private void LoadLogo()
		{
			if (GroupModel.Id == AppConstants.FAVORITES_GROUP_ID)
			{
				_logoImage.texture = Resources.Load<Texture>("Image/ic_favourites_110");
				return;
			}
			_loadLogoRequest = ImageLoader.LoadLogo(GroupModel.Logo, _logoImage);
		}
	}
}
