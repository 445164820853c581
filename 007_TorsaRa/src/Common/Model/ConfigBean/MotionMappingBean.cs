/*
 * Holds motion-mapping settings: an open key and an extra key (ids and optional names), zero, open
 * method, map type, mode, sensitivities and simulation type.
 */
namespace TorsaRa.Common.Model.ConfigBean
{
    public class MotionMappingBean
    {
        /// <summary>
        /// The open key id defaults to 12 and sensitivity to 25. Mode, SensX, SensY, SimType and
        /// OpenKeyExtId stay 0, and both key names stay null.
        /// </summary>
        public MotionMappingBean()
        {
              MapType=0;
             OpenKeyId=12;
             OpenMapMethod=0;
             Zero=0;
             Sensity=25;
        }

        public int OpenKeyId { get; set; }

        public string? OpenKey { get; set; }

        public int OpenKeyExtId { get; set; }

        public string? OpenKeyExt { get; set; }

        public int Zero { get; set; }

        public int OpenMapMethod { get; set; }

        public int MapType { get; set; }

        /*
         0启动默认开状态
         1启动默认关状态
         2启动时开房，一个按键关
         3启动时开发，按两下关
         */
        public int Mode { get; set; }

        public float Sensity { get; set; }

        public float SensX { get; set; }

        public float SensY { get; set; }

        /*
         0,scale
         1,direct
         2,up,down,right,left
         4,directR
         */
        public int SimType { get; set; }
    }
}
