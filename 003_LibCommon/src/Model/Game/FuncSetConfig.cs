/*
 * Holds a gamepad's function settings as public fields: the sleep time as a string and the rest as
 * flags or single bytes from 0 to 255. GamepadSetReport carries one of these in its funcSetConfig
 * field.
 */
using System.Security;

namespace LibCommon.Model.Game
{
    public class FuncSetConfig
    {
        public string sleepTime;
        public bool isSwitchMode;
        public bool isJoyAutoCorrect;
        public bool isTriggerEliminateJitter;
        public bool GamepadMapConfigStatus;
        public byte RoundType;
        public bool shiftConfigSwitch;
        public byte returnRate;//回报率设置
        public byte JSResolution;
        public byte JSLineCenterSensitive;
        public bool isJSRebounceAlgorithm;
    }
}
