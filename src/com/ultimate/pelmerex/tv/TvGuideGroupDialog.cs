/*
 * Dialog that lists channel groups from the database as a grid of TvGuideGroupItem objects. The
 * grid is built in Start, which Unity runs once per object, so reopening the dialog does not
 * duplicate items. A back press hides the dialog, and on non-touch devices the default item gets
 * focus at the end of the frame each time the dialog is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
	public class TvGuideGroupDialog : MonoBehaviour
	{
		[SerializeField, Header("Event System")]
		private GameObject _selectOnEnable;

		[SerializeField, Space, Header("List")]
		private GridLayoutGroup _gridLayoutGroup;

		[SerializeField]
		private GameObject _groupItemPrefab;

		void Update()
		{
			if (Singleton<AppInputWrapper>.Instance.Back)
			{
				gameObject.SetActive(false);
			}
		}

		void OnEnable()
		{
			if (!AppInputWrapper.IsTouchSupported)
			{
				StartCoroutine("HighlightSelection");
			}
		}

		void Start()
		{
			var allGroups = DbHelper.GetInstance().GetAllGroups();
			foreach (var group in allGroups)
			{
				var groupItemGameObject = Instantiate(_groupItemPrefab, _gridLayoutGroup.transform);
				groupItemGameObject.GetComponent<TvGuideGroupItem>().GroupModel = group;
			}
		}

		private IEnumerator HighlightSelection()
		{
			yield return new WaitForEndOfFrame();
			EventSystem.current.SetSelectedGameObject(_selectOnEnable);
		}
	}
}
