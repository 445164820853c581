/*
 * Holds the settings for mapping motion input onto a stick or mouse: the map type, the key that
 * turns mapping on and how it is turned on, two dead zones, sensitivity values and a nested
 * MotionCurve. The constructor fills in defaults. Properties with backing fields call the
 * inherited OnPropertyChanged after storing, while auto-properties such as MapType, Mode and
 * SimType do not. Setting Sensity also overwrites SensityX and SensityY, so the order of
 * assignments decides which values survive.
 */
using LibCommon.Common.Constant;
namespace LibCommon.Model.GamepadConfigBean
{
    public class MotionMappingBean : BaseDto
    {
        /// <summary>
        /// Sets the defaults: map type 0, open key 12, open method 0 and mouse dead zone 0.
        /// </summary>
        public MotionMappingBean()
        {
            this.MapType = 0;
            this.OpenKeyId = 12;
            this.OpenMapMethod = 0;
            this.Zero = 0; //死区
            this.Sensity = 25;
            // These two lines must come after Sensity = 25, because Sensity's setter copies 25
            // into SensityX and SensityY. In this order a new instance holds 0.06 on both axes; in
            // the reverse order both axes would end up at 25.
            this.SensityX = 0.06f; //灵敏度
            this.SensityY = 0.06f; //灵敏度
            // MotionCurve is a public field, not a property, so a later assignment raises no
            // change call. The constructor makes it non-null from the start.
            MotionCurve = new MotionCurve();

        }
        /// <summary>
        /// 映射类型 摇杆1 鼠标2
        /// </summary>
        public int MapType { get; set; }

        /// <summary>
        /// xbox开启键
        /// </summary>
        public int OpenKeyId { get; set; }
        /// <summary>
        /// 开启方式 按键0 切换1 长按2
        /// </summary>
        public int OpenMapMethod { get; set; }
        private string _OpenKey;

        /// <summary>
        /// 开启键显示
        /// </summary>
        public string OpenKey
        {
            get { return _OpenKey; }
            set
            {
                _OpenKey = value;
                OnPropertyChanged("OpenKey");
            }
        }
        private int deadZero;

        /// <summary>
        /// 摇杆死区
        /// </summary>
        public int DeadZero
        {
            get { return deadZero; }
            set
            {
                deadZero = value;
                OnPropertyChanged("DeadZero");
            }
        }

        /// <summary>
        /// Zero, the mouse dead zone, is separate from DeadZero, the stick dead zone. The
        /// constructor sets only Zero, so deadZero keeps the default 0.
        /// </summary>
        private int zero;

        /// <summary>
        /// 鼠标死区
        /// </summary>
        public int Zero
        {
            get { return zero; }
            set
            {
                zero = value;
                OnPropertyChanged("Zero");
            }
        }
        /// <summary>
        /// xbox开启键
        /// </summary>
        public int OpenKeyExtId { get; set; }
        /// <summary>
        /// 开启键2
        /// </summary>
        public string OpenKeyExt { get; set; }
        private string openKeyRes;
        /// <summary>
        /// 开启键图片资源
        /// </summary>
        public string OpenKeyRes
        {
            get { return openKeyRes; }
            set
            {
                openKeyRes = value;
                OnPropertyChanged("OpenKeyRes");
            }
        }
        private string openKeyExtRes;
        /// <summary>
        ///开启键2图片资源
        /// </summary>
        public string OpenKeyExtRes
        {
            get { return openKeyExtRes; }
            set
            {
                openKeyExtRes = value;
                OnPropertyChanged("OpenKeyExtRes");
            }
        }

        /// <summary>
        /// 赋值0 绝对1 最大3 翻转4
        /// </summary>
        public int Mode { get; set; }

        private float sensity;

        /// <summary>
        /// 灵敏度
        /// </summary>
        public float Sensity
        {
            get { return sensity; }
            set
            {
                sensity = value;
                // Sensity writes through the SensityX and SensityY setters, so change calls fire
                // in the order SensityX, SensityY, then Sensity.
                SensityX = sensity;
                SensityY = sensity;
                OnPropertyChanged("Sensity");
            }
        }
        /// <summary>
        /// The initializer 10 runs before the constructor body, which first sets this field to 25
        /// through Sensity and then to 0.06.
        /// </summary>
        private float sensityX = 10;
        /// <summary>
        /// 灵敏度
        /// </summary>
        public float SensityX
        {
            get { return sensityX; }
            set
            {
                sensityX = value;
                OnPropertyChanged("SensityX");
            }
        }

        private float sensityY = 10;
        /// <summary>
        /// 灵敏度
        /// </summary>
        public float SensityY
        {
            get { return sensityY; }
            set
            {
                sensityY = value;
                OnPropertyChanged("SensityY");
            }
        }
        /// <summary>
        /// SensX and SensY are independent of SensityX and SensityY: neither the constructor nor
        /// Sensity touches them, so they stay at 10 until set.
        /// </summary>
        private float sensX = 10;
        /// <summary>
        /// 灵敏度
        /// </summary>
        public float SensX
        {
            get { return sensX; }
            set
            {
                sensX = value;
                OnPropertyChanged("SensX");
            }
        }
        private float sensY = 10;
        /// <summary>
        /// 灵敏度
        /// </summary>
        public float SensY
        {
            get { return sensY; }
            set
            {
                sensY = value;
                OnPropertyChanged("SensY");
            }
        }
        public int SimType { get; set; }



        public MotionCurve MotionCurve;

    }
}
