/*
 * Displays one programme as a start time and a title. Assigning ChannelEpg fills both fields at
 * once, and ClearEpg blanks them and forgets the programme. ShowNotAvailable writes a placeholder
 * title and leaves the time text as it was.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.ultimate.pelmerex.tv {

    public class PlayerEpgItem : MonoBehaviour
    {
        #region UI elements

        [Header("UI")]
        [SerializeField]
        private Text _time;
        [SerializeField]
        private Text _name;

        #endregion


        #region Variables and properties

        private EpgModel _channelEpg;
        public EpgModel ChannelEpg {
            get {
                return _channelEpg;
            }
            set {
                _channelEpg = value;
                // Every assignment re-renders, so a null value would reach UpdateChannelEpg; use
                // ClearEpg to empty the item instead.
                UpdateChannelEpg();
            }
        }

        #endregion


        #region Public methods

        public void ClearEpg()
        {
            _time.text = "";
            _name.text = "";

            // Cleared through the field rather than the property, because the setter would call
            // UpdateChannelEpg on null.
            _channelEpg = null;
        }

        public void ShowNotAvailable()
        {
            _name.text = StringConstants.NOT_AVAILABLE_FOR_NOW;
        }

        #endregion


        #region Private methods

        private void UpdateChannelEpg()
        {
            _time.text = DateUtils.GetLocalUnixHourMinute(_channelEpg.Begin);
            _name.text = _channelEpg.Title;
        }

        #endregion

    }
}
