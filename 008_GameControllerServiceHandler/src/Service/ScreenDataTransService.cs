/*
 * Sends picture data to a game pad's screen and handles the pad's replies by choosing between the
 * K1 and K2 transfer services. ApplyScreenPic and CloseStream pick the service from the device's
 * series. The two reply handlers pick it from the numeric device id. Each service keeps its own
 * static ResoucesStream, which CloseStream shuts.
 */
using LibCommon;
using LibCommon.Enums;
using LibCommon.Model;
using LibCommon.Utils;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// 屏幕推送服务
    /// </summary>
    public class ScreenDataTransService
    {
        /// <summary>
        /// 图片数据传输
        /// </summary>
        /// <param name="fdgDeviceInfo"></param>
        /// <param name="screenPicModel"></param>
        public static void ApplyScreenPic(FDGDeviceInfo fdgDeviceInfo, ScreenPicModel screenPicModel)
        {
            // The K1 check runs first, and a device that passes neither check sends nothing.
            if (GamePadVersionUtils.IsK1Serial(fdgDeviceInfo))
            {
                ScreenDataK1TransService.WritePicData(fdgDeviceInfo.ConnectMode, screenPicModel);
            }
            else if (GamePadVersionUtils.IsK2Serial(fdgDeviceInfo))
            {
                // The K2 service receives a flag that is true only when the connect mode is
                // exactly "XInput".
                ScreenDataK2TransService.StartWrite(fdgDeviceInfo.ConnectMode == "XInput", screenPicModel, 1);
            }
        }

        /// <summary>
        /// 关闭图片数据流
        /// </summary>
        /// <param name="fdgDeviceInfo"></param>
        public static void CloseStream(FDGDeviceInfo fdgDeviceInfo)
        {
            if (GamePadVersionUtils.IsK1Serial(fdgDeviceInfo))
            {
                ScreenDataK1TransService.ResoucesStream?.Close();
            }
            else
            {
                // Unlike ApplyScreenPic, any device that is not K1 lands here, whether or not it
                // is K2. The null check makes this a no-op when no stream is open.
                ScreenDataK2TransService.ResoucesStream?.Close();
            }
        }

        /// <summary>
        /// 接收下位机图片处理
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="ret"></param>
        /// <param name="sizeHigh"></param>
        /// <param name="sizeLow"></param>
        public static void HandlerPicData(int deviceId, byte ret, byte sizeHigh, byte sizeLow)
        {
            // Only device id 24 routes to K1, and the reply bytes are dropped for it.
            if (deviceId == 24)
            {
                ScreenDataK1TransService.HandlerPicData();
            }
            else
            {
                // Joins the two bytes into one size, so high 0x01 and low 0x2C give 256 + 44 =
                // 300.
                ScreenDataK2TransService.HandlerPicData(ret, (sizeHigh << 8) | (sizeLow & 0xFF));
            }
        }

        /// <summary>
        /// 接收下位机图片传输结果
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="cmdId"></param>
        /// <param name="ret"></param>
        /// <param name="num"></param>
        public static void HandlerPicTransferResult(int deviceId, byte cmdId, byte ret, byte num)
        {
            if (deviceId == 24)
            {
                // Transfer results from device 24 go to the same K1 handler as picture replies,
                // and cmdId, ret and num are ignored.
                ScreenDataK1TransService.HandlerPicData();
            }
            else
            {
                ScreenDataK2TransService.HandlerPicTransferResult(cmdId, ret, num);
            }
        }
    }
}
