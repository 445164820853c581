/*
 * Root of one gamepad configuration: it groups version, package length and name with the basic,
 * key, joystick, trigger, motion and macro sections and a ConfigRandomBean. Only KeyMapping and
 * ConfigRandomBean are created on construction; the other sections stay null until assigned.
 * DeepCopy produces an independent copy by a Json.NET round trip.
 */
using System.Collections.Generic;

namespace LibCommon.Model.GamepadConfigBean
{
    public class AllConfigBean
    {
        #region version,packageLength
        private string version;

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private int packageLength;
        public int PackageLength
        {
            get { return packageLength; }
            set { packageLength = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        #endregion
        #region basic
        private BasicBean basic;

        public BasicBean Basic
        {
            get { return basic; }
            set { basic = value; }
        }
        #endregion
        #region keyMapping
        /// <summary>
        /// Starts as an empty list, not null, so callers can add mappings without creating the list
        /// first.
        /// </summary>
        private List<KeyMappingBean> keyMapping = new List<KeyMappingBean>();

        public List<KeyMappingBean> KeyMapping
        {
            get { return keyMapping; }
            set { keyMapping = value; }
        }
        #endregion
        #region joyMapping
        private JoyMappingBean joyMapping;

        public JoyMappingBean JoyMapping
        {
            get { return joyMapping; }
            set { joyMapping = value; }
        }
        #endregion
        #region trigMapping
        private TriggerMappingBean triggerMapping;

        public TriggerMappingBean TriggerMapping
        {
            get { return triggerMapping; }
            set { triggerMapping = value; }
        }
        #endregion
        #region motionMapping
        private MotionMappingBean motionMapping;

        public MotionMappingBean MotionMapping
        {
            get { return motionMapping; }
            set { motionMapping = value; }
        }
        #endregion
        #region macro
        private MacroGPBean macro;

        public MacroGPBean Macro
        {
            get { return macro; }
            set { macro = value; }
        }

        private ConfigRandomBean configRandomBean;
        public ConfigRandomBean ConfigRandomBean
        {
            get
            {
                return configRandomBean;
            }
            set
            {
                configRandomBean = value;
            }
        }
        #endregion
        public AllConfigBean()
        {
            // Random starts at -1 here; Json.NET also runs this constructor when DeepCopy rebuilds
            // the object, then overwrites the property from the JSON.
            this.ConfigRandomBean = new ConfigRandomBean();
        }

        public AllConfigBean DeepCopy()
        {
            return DeepCopy(this);
        }

        /// <summary>
        /// Serializes obj to JSON text and parses it back as T, so the result shares no objects
        /// with obj; members Json.NET does not write or cannot set come back with their constructor
        /// values. It works on any object passed, not only this one.
        /// </summary>
        public T DeepCopy<T>(T obj)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
        }
    }


}
