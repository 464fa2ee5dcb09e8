/*
 * One program cell in a channel row, showing the program title and switching its text and
 * background colours between selected and deselected. Selecting it reports it to the nearest
 * parent TvGuidePanel. Begin and End hold the time span clamped to the visible window and are set
 * by the row that creates the cell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
	public class EpgItem : MonoBehaviour
	{
		[SerializeField, Header("UI")]
		private Text _programNameText;

		[SerializeField]
		private Button _button;

		[SerializeField]
		private RawImage _backgroundImage;

		[SerializeField, Space, Header("Color")]
		private Color _textColorSelected;

		[SerializeField]
		private Color _textColorDeselected;

		[SerializeField]
		private Color _backroundColorSelected;

		[SerializeField]
		private Color _backroundColorDeselected;

		public EpgModel EpgModel { get; set; }

		public long Begin { get; set; }

		public long End { get; set; }

		public void SetEpgModel(EpgModel epgModel)
		{
			EpgModel = epgModel;
			
			_programNameText.text = EpgModel.Title;
		}

		/// <summary>
		/// On touch devices the owning channel row is selected first, so the panel knows which row
		/// the tapped program belongs to.
		/// </summary>
		public void OnEpgClick()
		{
			if (AppInputWrapper.IsTouchSupported)
			{
				GetComponentInParent<ChannelEpgItem>().SelectChannelOnTouch();
			}
			OnSelect();
		}

		public void OnSelect()
		{
			_programNameText.color = _textColorSelected;
			_backgroundImage.color = _backroundColorSelected;

			var tvGuidePanel = GetComponentInParent<TvGuidePanel>();
			if (tvGuidePanel != null) 
			{
				tvGuidePanel.OnEpgSelected(this);
			}
		}

		public void OnDeselect()
		{
			_programNameText.color = _textColorDeselected;
			_backgroundImage.color = _backroundColorDeselected;
		}

		/// <summary>
		/// Keeps the old selected alpha and only takes the new RGB. Whether the cell is currently
		/// selected is inferred by comparing the displayed colour with the selected colour, and if
		/// it matches the new colour is applied at once.
		/// </summary>
		public void SetSelectedBackgroundColor(Color color)
		{
			var isSelected = _backgroundImage.color == _backroundColorSelected;
			color.a = _backroundColorSelected.a;
			_backroundColorSelected = color;
			
			if (isSelected)
			{
				_backgroundImage.color = _backroundColorSelected;
			}
		}
	}
}
