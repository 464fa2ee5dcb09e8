/*
 * Builds one row of a TV guide grid for one channel and handles selection of the channel and its
 * programs. A row can be rebound to any channel index through ScrollCellIndex. Each rebind clears
 * the old program objects and loads the programs that fall in a two-hour window starting at the
 * parent TvGuidePanel's BeginTimeTicks. It lays out one EpgItem per program, with spacer objects
 * for uncovered time, each sized in proportion to its duration. Selection moves between these
 * items by index, and each move is reported to the panel through EpgItem.OnSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
	public class ChannelEpgItem : MonoBehaviour
	{
		[SerializeField, Header("Script")]
		private ChannelItem _channelItem;

		[SerializeField, Space, Header("UI")]
		private Text _textEmpty;

		[SerializeField]
		private Button _channelButton;

		[SerializeField, Space, Header("EPG")]
		private HorizontalLayoutGroup _epgContainer;
		
		[SerializeField]
		private GameObject _epgItemPrefab;

		[SerializeField]
		private GameObject _epgEmptyItemPrefab;
		
		/// <summary>
		/// Program items in creation order, so an index here is the left-to-right position used by
		/// the Next and Previous selection methods.
		/// </summary>
		private readonly List<EpgItem> _epgItemList = new List<EpgItem>();
		/// <summary>
		/// Spacers for gaps between programs, kept only so they can be destroyed on the next
		/// rebuild.
		/// </summary>
		private readonly List<GameObject> _epgEmptyObjectList = new List<GameObject>();

		private long _beginUnixSeconds;
		private long _endUnixSeconds;
		/// <summary>
		/// Index into _epgItemList of the last program passed to SetSelectedEpg.
		/// </summary>
		private int _selectedEpgPosition;
		private TvGuidePanel _tvGuidePanel;

		public ChannelModel ChannelModel { get; private set; }

		public int Position { get; set; }

		private void Start()
		{
			HandleTouchObjects();
		}

		/// <summary>
		/// Rebinds this row to the channel at idx, resets the channel cell's highlight and rebuilds
		/// the program list; on touch devices the panel is also told about the newly bound row.
		/// </summary>
		public void ScrollCellIndex(int idx)
		{
			Position = idx;
			ChannelModel = GetTvGuidePanel().GetChannelAtPosition(idx);
			
			_channelItem.OnDeselect();
			_channelItem.UpdateChannelModel(ChannelModel);
			
			UpdateEpgItems();
			if (AppInputWrapper.IsTouchSupported)
			{
				GetTvGuidePanel().HandleChannelSelection(this);
			}
		}

		public void UpdateActiveEpgList()
		{
			UpdateEpgItems();
		}

		public void SelectChannelEpg()
		{
			_channelItem.OnSelect();
			SelectNearEpgItem();
		}

		public void OnChannelItemClick()
		{
			if (_channelItem.IsSelected)
			{
				GetTvGuidePanel().HandleChannelEpgSubmit();
			} 
			else
			{
				SelectChannelOnTouch();
			}
		}

		public void SelectChannelOnTouch()
		{
			_channelItem.OnSelect();
			GetTvGuidePanel().SelectChannelOnTouch(this);
		}

		/// <summary>
		/// Picks the program whose clamped Begin is nearest the panel's LastSelectedEpgBegin, so
		/// vertical moves keep roughly the same time column; on ties the earlier item wins because
		/// the comparison is strict.
		/// </summary>
		public void SelectNearEpgItem()
		{
			if (_epgItemList.Count <= 0)
			{
				return;
			}
			var lastSelectedBegin = GetTvGuidePanel().LastSelectedEpgBegin;
			var closestIndex = 0;
			var smallestDifference = Math.Abs(lastSelectedBegin - _epgItemList[0].Begin);
			for (var i = 0; i < _epgItemList.Count; i++)
			{
				var difference = Math.Abs(lastSelectedBegin - _epgItemList[i].Begin);
				if (difference < smallestDifference)
				{
					closestIndex = i;
					smallestDifference = difference;
				}
			}
			SetSelectedEpg(closestIndex);
		}

		public void DeselectChannel()
		{
			EventSystem.current.SetSelectedGameObject(null);
			_channelItem.OnDeselect();
		}

		/// <summary>
		/// Returns false and leaves the selection unchanged at the last item; with an empty list 0
		/// + 1 &gt;= 0 also returns false.
		/// </summary>
		public bool SelectNextEpg()
		{
			if (_selectedEpgPosition + 1 >= _epgItemList.Count)
			{
				return false;
			}
			SetSelectedEpg(_selectedEpgPosition + 1);
			return true;
		}

		public bool SelectPreviousEpg()
		{
			if (_epgItemList.Count == 0 || _selectedEpgPosition == 0)
			{
				return false;	
			}
			SetSelectedEpg(_selectedEpgPosition - 1);
			return true;
		}

		private void HandleTouchObjects()
		{
			_channelButton.interactable = AppInputWrapper.IsTouchSupported;
		}
		
		/// <summary>
		/// Looks up the parent panel once and caches it.
		/// </summary>
		private TvGuidePanel GetTvGuidePanel()
		{
			if (_tvGuidePanel == null)
			{
				_tvGuidePanel = GetComponentInParent<TvGuidePanel>();
			}

			return _tvGuidePanel;
		}

		/// <summary>
		/// Selects the item at the given index without checking range, so callers must pass a valid
		/// index.
		/// </summary>
		private void SetSelectedEpg(int position)
		{
			_selectedEpgPosition = position;
			_epgItemList[_selectedEpgPosition].OnSelect();
		}

		/// <summary>
		/// Window end is begin plus 7200 seconds; for example, a begin of 72000 gives an end of
		/// 79200.
		/// </summary>
		private void UpdateEpgItems()
		{
			ClearPreviousEpgItems();

			_beginUnixSeconds = DateUtils.GetUnixTotalSeconds(GetTvGuidePanel().BeginTimeTicks);
			_endUnixSeconds = (long) (_beginUnixSeconds + TimeSpan.FromHours(2).TotalSeconds);

			_textEmpty.gameObject.SetActive(false);
			var visibleEpgModelList = DbHelper.GetInstance().GetEpgsPeriodByChannelId(ChannelModel.ChannelId, _beginUnixSeconds, _endUnixSeconds);
			// No programs in the window leaves only the empty-state text visible.
			if (visibleEpgModelList.Count == 0)
			{
				_textEmpty.gameObject.SetActive(true);
				return;
			}
			CreateEpgObjects(visibleEpgModelList);
		}

		/// <summary>
		/// Program times are clamped to the window: a program from 19:30 to 21:00 shown in a window
		/// starting at 20:00 gets Begin 20:00 and a one-hour width. previousEndUnixTime starts at
		/// the window begin, so a first program starting at 20:15 gets a quarter-hour spacer in
		/// front of it.
		/// </summary>
		private void CreateEpgObjects(List<EpgModel> visibleEpgModelList)
		{
			var previousEndUnixTime = _beginUnixSeconds;
			foreach (var epgModel in visibleEpgModelList)
			{
				var begin = epgModel.Begin < _beginUnixSeconds ? _beginUnixSeconds : epgModel.Begin;
				var end = epgModel.End > _endUnixSeconds ? _endUnixSeconds : epgModel.End;
				CheckForEmptySpace(begin: begin, previousEndUnixTime: previousEndUnixTime);
				var epgItemObject = Instantiate(_epgItemPrefab, _epgContainer.transform);
				var epgItem = epgItemObject.GetComponent<EpgItem>();
				epgItem.SetEpgModel(epgModel);
				epgItem.Begin = begin;
				epgItem.End = end;
				_epgItemList.Add(epgItem);
				ChangePrefabWidth(epgItemObject, begin, end);
				
				previousEndUnixTime = end;
			}
		}

		/// <summary>
		/// Unity's Destroy takes effect at the end of the frame, so the lists are cleared here so
		/// that the old items are not reused for selection.
		/// </summary>
		private void ClearPreviousEpgItems()
		{
			foreach (var epgItem in _epgItemList)
			{
				Destroy(epgItem.gameObject);
			}

			foreach (var epgEmptyObject in _epgEmptyObjectList)
			{
				Destroy(epgEmptyObject);
			}

			_epgItemList.Clear();
			_epgEmptyObjectList.Clear();
		}

		/// <summary>
		/// Only a positive gap between the previous end and this begin creates a spacer;
		/// overlapping or touching programs add nothing.
		/// </summary>
		private void CheckForEmptySpace(long begin, long previousEndUnixTime)
		{
			if (begin - previousEndUnixTime <= 0)
			{
				return;
			}

			var epgEmptyObject = Instantiate(_epgEmptyItemPrefab, _epgContainer.transform);
			_epgEmptyObjectList.Add(epgEmptyObject);
			ChangePrefabWidth(epgEmptyObject, previousEndUnixTime, begin);
		}

		/// <summary>
		/// The prefab's own width counts as one hour and is multiplied by the duration in hours, so
		/// a 30-minute item is half as wide as the prefab.
		/// </summary>
		private void ChangePrefabWidth(GameObject epgObject, long begin, long end)
		{
			var rectTransform = epgObject.GetComponent<RectTransform>();
			var rectTransformSizeDelta = rectTransform.sizeDelta;
			rectTransformSizeDelta.x = rectTransformSizeDelta.x * GetHoursDuration(begin: begin, end: end);
			rectTransform.sizeDelta = rectTransformSizeDelta;
		}

		/// <summary>
		/// Seconds become fractional hours, for example 5400 seconds gives 90 minutes and then 1.5.
		/// </summary>
		private float GetHoursDuration(long begin, long end)
		{
			var timespan = TimeSpan.FromSeconds(end - begin);
			return (float) (timespan.TotalMinutes / 60);
		}
	}
}
