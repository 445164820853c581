/*
 * Holds one complete settings profile for a game: a version string and a name, plus the basic,
 * key, joystick, trigger, motion and macro sections. Each section lives in its own bean type, and
 * this class only groups them.
 */
using System.Collections.Generic;

namespace TorsaRa.Common.Model.ConfigBean
{
    /// <summary>
    /// 记录特定游戏某个档位的配置
    /// </summary>
    public class AllConfigBean
    {
        public string Version { get => version; set => version = value; }
        private string version;
        public string Name { get => name; set => name = value; }
        private string name;
        /// <summary>
        /// Starts as an empty list so key entries can be added right away, while the other sections
        /// stay null until set; the setter can replace the list, including with null.
        /// </summary>
        List<KeyMappingBean> keyMapping = new List<KeyMappingBean>();

        public BasicBean Basic { get => basic; set => basic = value; }

        public List<KeyMappingBean> KeyMapping { get => keyMapping; set => keyMapping = value; }
        public JoyMappingBean JoyMapping { get => joyMapping; set => joyMapping = value; }
        public TriggerMappingBean TriggerMapping { get => triggerMapping; set => triggerMapping = value; }
        public MotionMappingBean MotionMapping { get => motionMapping; set => motionMapping = value; }
        public MacroBean Macro { get => macro; set => macro = value; }

        private BasicBean basic;
        private JoyMappingBean joyMapping;
        private TriggerMappingBean triggerMapping;
        private MotionMappingBean motionMapping;
        private MacroBean macro;
    }
}
