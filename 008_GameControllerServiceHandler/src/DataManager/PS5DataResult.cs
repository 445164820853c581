/*
 * Holds one decoded packet for PS5DataManager: a trigger mode and five parameters per side, motor
 * strengths, and flags for which parts are present.
 */
namespace GameController.ServiceHandler.DataManager
{
    public class PS5DataResult
    {
        // 扳机数据是否有效
        public bool HasValidLeftTriggerData { get; set; }
        public bool HasValidRightTriggerData { get; set; }
        public byte LeftMode { get; set; }
        public byte[] LeftParam { get; set; } = new byte[5];
        public byte RightMode { get; set; }
        public byte[] RightParam { get; set; } = new byte[5];

        // 震动数据是否有效
        public bool HasValidMotorData { get; set; }
        public byte LeftMotor { get; set; }
        public byte RightMotor { get; set; }

        /// <summary>
        /// Modes start at 0xFF, the no-effect value.
        /// </summary>
        public PS5DataResult()
        {
            // 初始化为0xFF
            LeftMode = 0xFF;
            RightMode = 0xFF;
        }
    }
}
