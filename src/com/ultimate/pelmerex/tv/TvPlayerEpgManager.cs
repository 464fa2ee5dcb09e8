using System;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    /// <summary>
    /// Fills the footer's programme items in order: the programme on now, then the next ones.
    /// </summary>
    public class TvPlayerEpgManager : MonoBehaviour
    {
        [SerializeField]
        private PlayerEpgItem[] _epgItems;

        public void UpdateChannelEpg(ChannelModel channelModel)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var epgs = DbHelper.GetInstance().GetEpgsPeriodByChannelId(channelModel.ChannelId, now, now + (long) TimeSpan.FromDays(1).TotalSeconds);
            // With nothing on now, the first item shows "not available" and the next ones follow.
            var skip = epgs.Count > 0 && epgs[0].Begin > now ? 1 : 0;

            for (var i = 0; i < _epgItems.Length; i++)
            {
                _epgItems[i].ClearEpg();
                if (i >= skip && i - skip < epgs.Count)
                {
                    _epgItems[i].ChannelEpg = epgs[i - skip];
                }
                else
                {
                    _epgItems[i].ShowNotAvailable();
                }
            }
        }

        public void ClearEpg()
        {
            foreach (var epgItem in _epgItems)
            {
                epgItem.ClearEpg();
            }
        }
    }
}
