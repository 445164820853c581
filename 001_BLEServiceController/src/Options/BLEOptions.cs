/*
 * Loads the BLE settings once and caches them in a static field. Inst reads the JSON file from the
 * application base directory and deserializes it with System.Text.Json. If the file is missing or
 * cannot be parsed, it falls back to a default-constructed object and writes those defaults back
 * to the same file. The properties carry defaults for device names, the 16-bit service, write and
 * notify UUIDs, search limits and retry timings; these apply whenever the file omits a key.
 */
using System;
using System.Text.Json;
using System.IO;

namespace BLEServiceController.Options
{
    /// <summary>
    /// Created once on first use, loaded from BLEConfigV2.obtaro in the application base
    /// directory.
    /// </summary>
    internal class BLEOptions
    {
        /// <summary>
        /// 鑾峰彇閰嶇疆閫夐」鍘熷瀵硅薄
        /// <para>return BLEOptions</para>
        /// </summary>
        private static BLEOptions instance;
        public static BLEOptions Inst()
        {
            // After the first call, instance is never null again, because the fallback below
            // always assigns it, so the file is read at most once per process.
            if (instance == null)
            {
                // The path is built by plain string concatenation, so it depends on BaseDirectory
                // already ending with a directory separator.
                var fileName = AppDomain.CurrentDomain.BaseDirectory + "BLEConfigV2.obtaro";
                if (File.Exists(fileName))
                {
                    try
                    {
                        using (var fi = new StreamReader(fileName))
                        {
                            var json = fi.ReadToEnd();
                            // Default serializer options are used, so keys in the file must match
                            // the property names exactly, including case; unknown keys are ignored
                            // and missing ones keep their initializer values.
                            instance = System.Text.Json.JsonSerializer.Deserialize<BLEOptions>(json);
                            Console.WriteLine(json);
                            Console.WriteLine(instance.DeviceName);
                        }

                    }
                    catch (Exception e)
                    {
                        // A read or parse failure is only written to the console; instance stays
                        // null, so the default branch below runs.
                        Console.WriteLine(e.ToString());
                    }
                }
                else
                {
                    // A missing file is created empty and closed at once, so the StreamWriter
                    // below can open it.
                    File.Create(fileName).Dispose();
                }
                //鍒濆鍖栬缃垨瑙ｆ瀽{BLEOptions.obtaro}澶辫触, 浣跨敤榛樿鍊?
                if (instance == null)
                {
                    // Reached for a missing, empty or unparsable file; the serialized defaults
                    // overwrite the whole file, so a malformed file is replaced.
                    instance = new BLEOptions();
                    try
                    {
                        // Write failures are swallowed; the in-memory defaults are still returned.
                        using (var fi = new StreamWriter(fileName))
                        {
                            string jsonString = JsonSerializer.Serialize(instance);
                            fi.Write(jsonString);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return instance;
        }

        public string DeviceName { get; set; } = "Lannomex BS1";
        public string[] DeviceNames { get; set; } = { "LannoMex BS2PRO", "LannoMex BS2", "Lannomex BS1" };
        /// <summary>
        /// 鎵嬫焺fdiD
        /// 闃叉澶氫釜鎵嬫焺杩炴帴鐨勬儏鍐? /// </summary>
        public string DevId { get; set; } = "";
        /// <summary>
        /// BLE.serviceUUID
        /// </summary>
        public UInt16 ServiceUUID { get; set; } = 0xFFF0;
        /// <summary>
        /// BLE.WriteUUID
        /// </summary>
        public UInt16 WriteUUID { get; set; } = 0xFFF2;
        /// <summary>
        /// BLE.NotifyUUID
        /// </summary>
        public UInt16 NotifyUUID { get; set; } = 0xFFF1;

        /// <summary>
        /// 鏈€澶ф悳绱㈣澶囨暟閲? /// 0锛岄棤闄? /// </summary>
        public UInt32 MaxSearchDeviceCnt { get; set; } = 20;

        /// <summary>
        /// 鎵撳紑钃濈墮閲嶈瘯闂撮殧鏃堕棿
        /// </summary>
        public int OpenBleRetryInterval { get; set; } = 200;
        /// <summary>
        /// 鍙戦€佸崗璁祴璇曢棿闅旀椂闂? /// </summary>
        public int SendMsgRetryInterval { get; set; } = 250;
        /// <summary>
        /// 鍙戦€佸崗璁祴璇曟湁鏁?        /// false/鏃犳晥; true/鏈夋晥
        /// </summary>
        public bool AllowedSendMsgRetry { get; set; } = true;
        /// <summary>
        /// 璋冪敤鑰呭弬鏁伴敊璇椂, 鏄惁浣跨敤null杩涜閲嶈瘯
        /// <para>isSendPayloadRetry = false 鍙戦€佺瓑鍊间簬true鎴杅alse鐨勬暟鎹寘</para>
        /// <para>isSendPayloadRetry = true 鍙戦€佺瓑鍊间簬true鐨勬暟鎹寘</para>
        /// <para>浠呭collector浜ф彁渚涙澶栨帴鍙? /// </summary>
        public bool AllowedCheckCallBackBoolean { get; set; } = true;
        /// <summary>
        /// 鎵撳紑钃濈墮姣斾笅鏂梇ble澶辫触鏄惁杩涜閲嶈瘯
        /// </summary>
        public int OpenBleMaxRetryCount { get; set; } = 5;

        /// <summary>
        /// 閿欒鎬诲寮€绠楁硶鎵ц娆℃暟
        /// </summary>
        public int MaxErrorReopenCount { get; set; } = 50;
    }
}
