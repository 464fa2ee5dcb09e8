/*
 * Labels a row of time headers at 30-minute steps from a start tick value, showing the date
 * instead of a time for any step whose hour and minute parts are both zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv
{
	public class EpgTimePeriodList : MonoBehaviour
	{
		[SerializeField]
		private Text[] _epgTimeText;

		public void UpdateTime(long beginTimeTicks)
		{
			var currentTimeTicks = beginTimeTicks;

			foreach (var timeText in _epgTimeText)
			{
				var timeSpan = TimeSpan.FromTicks(currentTimeTicks);
				if (timeSpan.Hours == 0 && timeSpan.Minutes == 0)
				{
					timeText.text = DateUtils.GetDayMonthYear(currentTimeTicks);
				}
				else
				{
					timeText.text = DateUtils.GetHourMinute(currentTimeTicks);
				}

				currentTimeTicks += TimeSpan.FromMinutes(30).Ticks;
			}
		}
	}
}
