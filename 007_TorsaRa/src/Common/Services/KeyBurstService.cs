/*
 * Reads a key's burst setting from the gamepad as an awaitable call. GetKeyBurstTask sends the
 * read request through ReadKeyBurst, which raises IsReading, and then polls every 50 ms.
 * ReadKeyBurstCB stores the reply in KeyBurstInfo and lowers IsReading, which ends the wait. A
 * 2-second timer also lowers the flag, and in that case the caller gets whatever KeyBurstInfo held
 * before.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using LibCommon.Utils;
using Newtonsoft.Json;

namespace TorsaRa.Common.Services
{
    /**
     * 连发gpif服务
     */

    public static class KeyBurstService
    {
        public static bool IsReading = false;

        /// <summary>
        /// Counts read requests, so a timer only clears IsReading if no newer request has been made
        /// since it was started.
        /// </summary>
        private static int readGeneration = 0;

        /// <summary>
        /// The last reply received. It is shared by all callers and stays null until the first
        /// reply arrives.
        /// </summary>
        public static KeyBurstModel KeyBurstInfo;

        public static async Task<KeyBurstModel> GetKeyBurstTask(int KeyId = 0)
        {
            ReadKeyBurst(KeyId);
            int readId = Interlocked.Increment(ref readGeneration);

            // This timeout is not awaited and only clears IsReading if no later request has started.
            Task.Delay(2000).ContinueWith(t =>
            {
                if (readId == Volatile.Read(ref readGeneration))
                {
                    IsReading = false;
                }
            });

            while (IsReading)
            {
                await Task.Delay(50);
            }

            return KeyBurstInfo;
        }
        public static void ReadKeyBurst(int KeyId = 0)
        {
            IsReading = true;
            KeyBurstModel keyBurstInfo = new KeyBurstModel();
            // The id is truncated to a byte, so 256 is sent as 0.
            keyBurstInfo.KeyId = (byte)KeyId;
            GamePadConfigService.ReadKeyBurst(keyBurstInfo);
        }

        public static void SetKeyBurst(KeyBurstModel keyBurstInfo)
        {
            GamePadConfigService.SetKeyBurst(keyBurstInfo);
        }

        /// <summary>
        /// Ends any pending wait and replaces KeyBurstInfo with the deserialized reply.
        /// </summary>
        public static void ReadKeyBurstCB(string objStr)
        {
            IsReading = false;
            KeyBurstInfo = JsonConvert.DeserializeObject<KeyBurstModel>(objStr);
        }
    }
}
