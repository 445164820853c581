using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// Keyboard/mouse emulation: keys mapped to Keyboard or Mouse in the temp config are pressed
    /// and released on the virtual keyboard/mouse as the pad's key bits change. The operate data's
    /// button bytes are 4, 5 and 9 (0-3 are the stick axes); bit j of the i-th of them is key id
    /// i * 8 + j, as KeyCountService reads them.
    /// </summary>
    public class KeyMouDataParse
    {
        private static Dictionary<int, KeyMappingBean> KeyMouMaps = new Dictionary<int, KeyMappingBean>();
        private static byte[] LastKeyData = new byte[4];

        public static void InitDefaultData()
        {
            var maps = new Dictionary<int, KeyMappingBean>();
            try
            {
                string configStr = ServiceConfigManager.ReadTmpConfig();
                AllConfigBean config = string.IsNullOrEmpty(configStr) ? null : JsonConvert.DeserializeObject<AllConfigBean>(configStr);
                if (config?.KeyMapping != null)
                {
                    foreach (var keyMapping in config.KeyMapping)
                    {
                        if (keyMapping.MapType == KeyMapType.Keyboard || keyMapping.MapType == KeyMapType.Mouse)
                            maps[keyMapping.KeyId] = keyMapping;
                    }
                }
            }
            catch (Exception e)
            {
                FLog.d("KeyMouDataParse InitDefaultData Exception:" + e.Message);
            }
            KeyMouMaps = maps;
            LastKeyData = new byte[4];
        }

        public static void ParseXInputData(byte[] readBuffer, FDGDeviceInfo fdgDeviceInfo)
        {
            ParseKeyData(DataUtils.XInputFormatOperateEventData(readBuffer));
        }

        public static void ParseDInputData(byte[] readBuffer)
        {
            ParseKeyData(DataUtils.DInputFormatOperateEventData(readBuffer));
        }

        private static void ParseKeyData(byte[] data)
        {
            if (data == null || KeyMouMaps.Count == 0) return;
            data = new byte[] { data[4], data[5], data[9] };
            for (int i = 0; i < LastKeyData.Length && i < data.Length; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    bool isDown = DataUtils.GetBit(data[i], j);
                    if (isDown == DataUtils.GetBit(LastKeyData[i], j)) continue;
                    if (KeyMouMaps.TryGetValue(i * 8 + j, out var keyMapping))
                        VelvoroVkeyMouHelper.SendKey(keyMapping.MapType == KeyMapType.Mouse, keyMapping.MapData, isDown);
                }
                LastKeyData[i] = data[i];
            }
        }
    }
}
