using System;
using System.Linq;
using BLE_SPP.util;

using Util.LevelLogger;

using BLEServiceController.util;
using System.Collections.Generic;

namespace BLEServiceController.Protocol
{
    /// <summary>
    /// 鍗忚鍩虹被
    /// </summary>
    public abstract class ProtocolBase
    {
        /// <summary>
        /// The type the reply payload is decoded into. Each concrete command sets it in its
        /// constructor; otherwise it stays null.
        /// </summary>
        public Type PayloadType { get; protected set; }

        /// <summary>
        /// 璁＄畻杩斿洖鍖呯殑闀垮害
        /// </summary>
        /// <returns></returns>
        public int CallBackPackageLength()
        {
            // Reply frame = prefix + callbackLength + 1 trailing CRC byte. For a BS1 request, that
            // is 2 + 3 + 1 = 6.
            return Prefix.Length + callbackLength + 1;
        }

        /// <summary>
        /// 鍖呭ご
        /// </summary>
        public byte[] Prefix { get { return prefix; } }

        /// <summary>
        /// 鑾峰彇璇锋眰鍖呭唴瀹? /// <para> 鍖呮紨绀? </para> 
        /// <para> [cmdId, length, ..payload ] </para>
        /// </summary>
        /// <param name="payload"> 鍙€夐」 璇锋眰闄勫甫鏁版嵁 </param>
        /// <returns>鍖呭唴瀹? </returns>
        public byte[] Content(byte[] payload)
        {
            // The length byte counts cmdId, itself and the payload. For example, a 3-byte payload
            // gives [cmdId, 5, p0, p1, p2]. The payload must be at most 253 bytes for the length
            // to fit in a byte.
            byte length = 2;

            if (payload == null)
            {
                return new byte[] { cmdId, length };
            }
            else
            {
                length += (byte)payload.Length;
                byte[] data = new byte[length];
                data[0] = cmdId;
                data[1] = length;
                System.Buffer.BlockCopy(payload, 0, data, 2, payload.Length);
                return data;
            }
        }

        /// <summary>
        /// 鑾峰彇璇锋眰鍖? /// <para> 鍖呮紨绀? </para> 
        /// <para> [0x5A, 0xA5, crc, cmdId, length, ..payload] </para>
        /// </summary>
        /// <param name="payload"> 鍙€夐」 璇锋眰闄勫甫鏁版嵁 </param>
        /// <returns>璇锋眰鍖? </returns>
        public byte[] Package(byte[] payload = null)
        {
            // CRC8 covers only cmdId, length and payload, not the prefix. The CRC goes in the last
            // byte. With no payload the frame is 5A A5 cmdId 02 crc, which is 5 bytes.
            var bag = Content(payload);
            var crc = CrcUtil.Crc8(bag);
            int index = 0;
            uint size = (uint)(this.prefix.Length + bag.Length + 1);
            byte[] buffer = new byte[size];
            Buffer.BlockCopy(this.prefix, 0, buffer, index, this.prefix.Length);
            index += this.prefix.Length;
            Buffer.BlockCopy(bag, 0, buffer, index, bag.Length);
            buffer[size - 1] = crc;
            return buffer;
        }

        /// <summary>
        /// 妫€娴嬪寘澶存槸鍚﹀悎娉? /// </summary>
        /// <param name="callback">璋冩潗</param>
        /// <returns>false/鍖呭ご涓嶅悎娉? true锛嬪悎娉?</returns>
        private bool IsCallBackLegal(byte[] callback)
        {
            // Only the prefix bytes are compared, so the callback must be at least as long as the
            // prefix.
            for (int index = 0; index < Prefix.Length; index++)
                if (callback[index] != Prefix[index]) return false;
            return true;
        }

        /// <summary>
        /// 鍦ㄨ杩斿洖鍖呬腑鏍￠獙CmdId
        /// </summary>
        /// <param name="callback">杩斿洖鍖? /// <para> 鍖呮紨绀? </para> 
        /// <para> [0x5A, 0xA5, crc, cmdId, length, ..payload] </para>
        /// </param>
        /// <returns>涓€鑷存€ф鏌ラ€氳繃涓簍rue, 涓嶉€氳繃涓篺alse</returns>
        public bool IsCmdMatchProto(byte[] callback)
        {
            //callback缁旂増濂栧导鎾充笩CmdId闂堛儴鏂侀崝?
            if (callback == null) return false;
            // cmdId sits in the byte immediately after the prefix.
            return callback[Prefix.Length] == this.cmdId;
        }

        /// <summary>
        /// 瑙ｅ寘
        /// </summary>
        /// <param name="callback">鍥炶皟鍖咃紝璋冪敤鑰呰姹備細鏀跺埌鐨勫寘</param>
        /// <param name="(鏋勯€犵殑鏃跺€欎細鑷姩瑙ｅ寘)payload">璋冪敤鑰呰姹傛柟闇€瑕佺殑鍖咃紝鑻ヨВ鍖呭け璐ュ!=null</param>
        /// <returns>濡傛灉瑙ｅ寘鎴愬姛杩斿洖true锛屽惁鍒檉alse</returns>
        public bool Unpackage(byte[] callback, out byte[] payload)
        {
            // payload stays null when the prefix does not match.
            payload = null;
            if (!IsCallBackLegal(callback))//鍖呭ご涓嶅悎娉?
            {
                StaticLog.Log.Info(this, 0, $"frame illegal: cmdId = {cmdId}, length = {callbackLength}, callback = {BitConverter.ToString(callback)}");
                return false;
            }
            // Skips the prefix, cmdId and length bytes. For callbackLength 3, the payload is the
            // single byte at index 4. A short reply yields a shorter payload, because Skip and
            // Take stop at the end of the array.
            payload = callback.Skip(Prefix.Length + 2).Take(this.callbackLength - 2).ToArray();

            byte crc = callback.ElementAtOrDefault(CallBackPackageLength() - 1);

            byte[] content = callback.Skip(Prefix.Length).Take(this.callbackLength).ToArray();
            return true;
        }

        /// <summary>
        /// 鍖呭ご
        /// </summary>
        protected byte[] prefix = new byte[0];
        protected byte cmdId;
        /// <summary>
        /// Counts cmdId, the length byte and the payload, excluding the prefix and CRC. Both this
        /// and cmdId default to 0 unless a subclass sets them.
        /// </summary>
        protected byte callbackLength;

        /// <summary>
        /// Byte positions in a pulse frame (5A A5 EF len, then the flags of bytes 4-6 and the rpm
        /// of bytes 7-10): the app-trace flag byte and the byte carrying the device mode.
        /// </summary>
        public enum DefaultResponseCommand
        {
            AppTraceData = 11,
            AppTracePayload = 12,
        }
    }

    /// <summary>
    /// Keyed by concrete protocol type. AddProto replaces an existing entry instead of throwing.
    /// </summary>
    public class ProtoCollection : Dictionary<Type, ProtocolBase>
    {
        public ProtoCollection()
        {
            AddProto(new GetFirmwareVersionProto());
            AddProto(new IsDeviceOpenProto());
            AddProto(new StartFactoryModeProto());
            AddProto(new GetMacAddressProto());
            AddProto(new GetUUIDProto());
            AddProto(new OpenDeviceProto());
            AddProto(new ResetDeviceProto());
            AddProto(new GetFastChargeModeProto());
            AddProto(new SetFanSpeedMenualModeProto());
            AddProto(new GetIpIdProto());
            AddProto(new SetIpIdProto());
            AddProto(new SetAutoStartProto());
            AddProto(new SetSmartStartStopProto());
            AddProto(new SetGearPositionLEDProto());
            AddProto(new SetRGBLedProto());
            AddProto(new FanSpeedConsultProto());
            AddProto(new FanSpeedSettingProto());
            AddProto(new FanSpeedModeSettingProto());
            AddProto(new FanSpeedStartSmartProto());
            AddProto(new FanSpeedEndSmartProto());
            AddProto(new FanSpeedConsultDeviceModeProto());
            AddProto(new RGBPrepareProto());
            AddProto(new RGBFinishProto());
            AddProto(new RGBTransportProto());
            AddProto(new RGBSetIntelligentModeProto());
            AddProto(new RGBConsultIsOnProto());
            AddProto(new RGBSetOnProto());
            AddProto(new RGBTransportOrderProto());
            AddProto(new StopPulseProto());
        }

        public void AddProto(ProtocolBase p)
        {
            this[p.GetType()] = p;
        }
    }
}
