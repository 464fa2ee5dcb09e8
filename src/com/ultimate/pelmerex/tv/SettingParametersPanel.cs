/*
 * Settings panel that shows and hides through an animator and takes navigation input only while
 * its CanvasGroup is interactable. While it is interactable, a left arrow or back press closes it
 * through MainNavigation. It cycles the update interval through the IntervalEnum values, toggles
 * fullscreen on standalone builds, and requests a login before opening account info. The panel is
 * disabled while that request runs, and the request is aborted when the panel is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Linq;
using I2.Loc;
using BestHTTP;
using Network.API;

namespace com.ultimate.pelmerex.tv
{
	public class SettingParametersPanel : MonoBehaviour
	{
		[SerializeField, Header("Event System")]
		private GameObject _selectOnEnable;

		[SerializeField, Space, Header("UI")]
		private CanvasGroup _canvasGroup;
		[SerializeField]
		private Text _textUpdateInterval;
		[SerializeField]
		private Text _fullscreenStatus;

		[SerializeField, Space, Header("Animation")]
		private Animator _animator;

		[SerializeField, Space, Header("Touch Support")]
		private Button _backButton;

		[SerializeField, Space, Header("Touch Support")]
		private Button _toggleFullscreenButton;
		
		private GameObject _lastSelectedObject;
		private HTTPRequest _postLoginRequest;

		private void Start()
		{
			_backButton.gameObject.SetActive(AppInputWrapper.IsTouchSupported);
		}
		
		/// <summary>
		/// Input is ignored while the panel is non-interactable, for example while the login
		/// request is pending or after ClosePanel.
		/// </summary>
		private void Update()
		{
			if (!_canvasGroup.interactable)
			{
				return;
			}
			if (Singleton<AppInputWrapper>.Instance.LeftArrow || Singleton<AppInputWrapper>.Instance.Back)
			{
				Singleton<MainNavigation>.Instance.CloseSettingParametersPanel();
			}
		}

		private void OnEnable()
		{
			UpdateIntervalText();
			_toggleFullscreenButton.gameObject.SetActive(AppManager.IsStandalone);
		}

		private void OnDisable()
		{
			Utils.AbortRequest(_postLoginRequest);
		}

		public void ShowPanel()
		{
			_canvasGroup.interactable = true;
			_animator.SetBool("IsVisible", true);
			StartCoroutine(HighlightSelection());
		}

		public void ClosePanel()
		{
			_animator.SetBool("IsVisible", false);
			EventSystem.current.SetSelectedGameObject(null);
			_canvasGroup.interactable = false;
		}

		/// <summary>
		/// Re-enabling restores the object recorded by SetLastSelectedObject, so focus returns to
		/// where it was.
		/// </summary>
		public void SetInteractable(bool isInteractable)
		{
			if (isInteractable) 
			{
				_canvasGroup.interactable = true;
				EventSystem.current.SetSelectedGameObject(_lastSelectedObject);
			}
			else 
			{
				EventSystem.current.SetSelectedGameObject(null);
				_canvasGroup.interactable = false;
			}
		}

		public void SetLastSelectedObject(GameObject selectedObject)
		{
			_lastSelectedObject = selectedObject;
		}

		/// <summary>
		/// The panel stays non-interactable until the request either opens the account panel or
		/// fails; on failure the message is shown and input is allowed again.
		/// </summary>
		public void OnAccountInfoClick()
		{
			SetInteractable(false);
			_postLoginRequest = PelmerexAPI.PostLogin(AuthUtils.GetLoginRequestBody(),
				data => Singleton<MainNavigation>.Instance.OpenAccountInfoPanel(data.Data),
				(code, message) =>
				{
					Utils.ShowMessage(message);
					SetInteractable(true);
				});
		}

		/// <summary>
		/// Moves to the next enum value and wraps: with three values and the current one at index
		/// 2, (2 + 1) % 3 gives 0. A stored value not found in the enum gives IndexOf -1, so the
		/// first value is chosen.
		/// </summary>
		public void SwitchInterval()
		{
			var intervals = GetIntervalValues();
			AppPrefs.SetUpdateInterval(intervals[(Array.IndexOf(intervals, AppPrefs.GetUpdateInterval()) + 1) % intervals.Length]);
			UpdateIntervalText();
		}

		public void UpdateIntervalText()
		{
			var currentOption = (IntervalEnum) AppPrefs.GetUpdateInterval();

			if (currentOption == IntervalEnum.Disabled)
			{
				_textUpdateInterval.text = StringConstants.UPDATE_INTERVAL_DISABLED;
				return;
			}
			// Every value other than Disabled has its numeric value used as the hour count, for
			// example a value of 6 shows "6" followed by the hours text.
			_textUpdateInterval.text = (int) currentOption + " " + StringConstants.UPDATE_INTERVAL_HOURS;
		}

		/// <summary>
		/// Takes the last entry of Screen.resolutions. Leaving fullscreen halves it, for example
		/// 1920x1080 becomes a 960x540 window, while entering fullscreen uses the full size.
		/// </summary>
		public void ToggleFullScreen()
		{
			var maxResolution = Screen.resolutions.Last();
			var currentStatus = Screen.fullScreen;
			var resolutionWidth = currentStatus ? maxResolution.width / 2 : maxResolution.width;
			var resolutionHeight = currentStatus ? maxResolution.height / 2 : maxResolution.height;
			Screen.SetResolution(resolutionWidth, resolutionHeight, !currentStatus);
		}

		/// <summary>
		/// Selection is set at the end of the frame instead of in the same call that starts the
		/// show animation.
		/// </summary>
		private IEnumerator HighlightSelection()
		{
			yield return new WaitForEndOfFrame();
			EventSystem.current.SetSelectedGameObject(_selectOnEnable);
		}

		private int[] GetIntervalValues()
		{
			var intervalEnumValues=Enum.GetValues(typeof(IntervalEnum));
			var intervalValues=new int[intervalEnumValues.Length];
            for (var i=0; i<intervalEnumValues.Length; ++i)
            {
            	intervalValues[i]=(int)intervalEnumValues.GetValue(i);
            }
            
            return intervalValues;
		}
	}
}
