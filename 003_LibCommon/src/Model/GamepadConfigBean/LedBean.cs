/*
 * Older LED frame settings: header, mode, brightness, period and two colour lists. BasicBean's
 * deviceId constructor fills each list with three RGB values; the lists start empty and are never
 * null until replaced.
 */
using System.Collections.Generic;
namespace LibCommon.Model.GamepadConfigBean
{
    ///帧数据结构--这个废弃了，用NewLedConfigBean
    public class LedBean
    {
        #region header
        private int header;

        public int Header
        {
            get { return header; }
            set { header = value; }
        }
        #endregion

        #region mode
        private int mode;

        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        #endregion

        #region light
        private int light;

        public int Light
        {
            get { return light; }
            set { light = value; }
        }
        #endregion

        #region peroid
        private int peroid;

        public int Peroid
        {
            get { return peroid; }
            set { peroid = value; }
        }
        #endregion

        #region rgbColor0
        /// <summary>
        /// Nothing limits the list length or the range of the entries, which are plain ints rather
        /// than bytes.
        /// </summary>
        private List<int> rgbColor0 = new List<int>();

        public List<int> RgbColor0
        {
            get { return rgbColor0; }
            set { rgbColor0 = value; }
        }
        #endregion

        #region rgbColor1
        private List<int> rgbColor1 = new List<int>();

        public List<int> RgbColor1
        {
            get { return rgbColor1; }
            set { rgbColor1 = value; }
        }
        #endregion
    }
}
