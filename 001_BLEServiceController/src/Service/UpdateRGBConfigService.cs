/*
 * Pushes the stored RGB configuration to the connected device. Config copies the RGB settings from
 * the input unless the input says to keep them. Run returns early for devices or modes whose
 * lighting is set elsewhere; otherwise it cancels any earlier update, starts a new one and blocks
 * on its result. The async path chooses a protocol by firmware version and device type. Newer
 * firmware and BS2 devices get a prepare, ordered-transport and finish sequence, with up to ten
 * attempts per step and cancellation checks. Other devices get a single prepare, transport and
 * finish pass.
 */
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.RGB;
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct.RGB;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace BLEServiceController.Service
{
    public class UpdateRGBConfigService : OpenableService, ConfigurableService, RunnableService
    {
        private readonly RGBFinishService _rgbFinishService;
        private readonly RGBPrepareService _rgbPrepareService;
        private readonly RGBTransportService _rgbTransportService;
        private readonly RGBTransportOrderService _rgbTransportOrderService;
        /// <summary>
        /// Default config used until Config supplies one; ResetConfig replaces it with a fresh
        /// default.
        /// </summary>
        private RGBConfig cfg = new();
        private Middleware.Base.Struct.RGB.RGBMode mode;
        private Middleware.Base.Struct.RGB.BS2RGBMode bs2Mode;
        private Middleware.Base.Struct.FanSpeed.FanSpeedType bs2FanSpeedType;

        // 添加取消令牌和任务管理
        private CancellationTokenSource _cts;
        /// <summary>
        /// _cts and _currentTask are replaced only while holding _lockObj, the same lock
        /// CancelCurrentTask takes.
        /// </summary>
        private Task<bool> _currentTask;
        private readonly object _lockObj = new object();
        /// <summary>
        /// Bytes of the last configuration whose transport succeeded, on either path.
        /// </summary>
        byte[] lastCfg;

        public UpdateRGBConfigService(RGBPrepareService rgbPrepareService, RGBTransportService rgbTransportService, RGBTransportOrderService rgbTransportOrderService, RGBFinishService rgbFinishService)
        {
            _rgbPrepareService = rgbPrepareService;
            _rgbTransportService = rgbTransportService;
            _rgbTransportOrderService = rgbTransportOrderService;
            _rgbFinishService = rgbFinishService;
        }

        public void Close()
        {
            // 关闭前取消任何正在进行的操作
            CancelCurrentTask();
            _rgbFinishService.Close();
            _rgbPrepareService.Close();
            _rgbTransportService.Close();
            _rgbTransportOrderService.Close();
        }

        public bool Config(ref InputCollection config)
        {
            // When the input asks to keep the RGB settings, the previous values stay in place and
            // a later Run sends them again.
            if (config.NotToChangeRGBConfig) return true;
            cfg = config.RGBConfig;
            mode = config.RGBMode;
            bs2Mode = config.BS2SmartRGBMode;
            bs2FanSpeedType = config.FanSpeedType;
            return true;
        }

        public bool Open()
        {
            if (!_rgbFinishService.Open()) return false;
            if (!_rgbPrepareService.Open()) return false;
            if (!_rgbTransportService.Open()) return false;
            if (!_rgbTransportOrderService.Open()) return false;
            return true;
        }

        /// <summary>
        /// Cancels, disposes and clears the current token; a task holding it sees the cancellation
        /// at its next check or delay. Does nothing when no token exists.
        /// </summary>
        private void CancelCurrentTask()
        {
            lock (_lockObj)
            {
                if (_cts != null)
                {
                    _cts.Cancel();
                    _cts.Dispose();
                    _cts = null;
                }
            }
        }

        public bool Run(ref OutputCollection output)
        {
            // Reports success without sending for BS devices in Smart RGB mode, for every
            // BS2_7Color device, and for BS2 devices with the Cylclone fan type in INTELLIGENT
            // smart mode.
            if (
                (
                (output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS &&
                mode == Middleware.Base.Struct.RGB.RGBMode.Smart)) ||
                output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2_7Color ||

                (output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2 &&
                bs2FanSpeedType == Middleware.Base.Struct.FanSpeed.FanSpeedType.Cylclone && bs2Mode == Middleware.Base.Struct.RGB.BS2RGBMode.INTELLIGENT)
                )
            {
                return true;
            }


            // 取消之前的任务
            CancelCurrentTask();

            // 创建新的取消令牌和任务
            lock (_lockObj)
            {
                _cts = new CancellationTokenSource();
                // RunTaskAsync runs on this thread until its first await, so some of the work can
                // happen before the task is stored.
                _currentTask = RunTaskAsync(output, _cts.Token);
            }

            // 等待任务完成
            try
            {
                // Blocking on Result wraps task failures in AggregateException; a cancellation
                // gives false, and any other exception is logged and also gives false.
                return _currentTask.Result;
            }
            catch (AggregateException ae) when (ae.InnerExceptions.Any(e => e is TaskCanceledException))
            {
                Console.WriteLine("RGB更新任务已取消");
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine($"RGB更新任务异常: {e.Message}");
                return false;
            }
        }

        private async Task<bool> RunTaskAsync(OutputCollection output, CancellationToken token)
        {
            // Converts the config to its byte form through RGBConfig's explicit conversion.
            byte[] msg = (byte[])cfg;
            double version = 0;
            // Reads the version array as decimal digits, most significant first: {0,5,2} gives
            // 0*100 + 5*10 + 2 = 52, which passes the threshold of 50 below.
            for (int i = output.FirmwareVersion.Length - 1; i >= 0; i--)
            {
                version += (Math.Pow(10, output.FirmwareVersion.Length - 1 - i)) * output.FirmwareVersion[i];
            }

            if (token.IsCancellationRequested)
                return false;

            // Version 50 and above, or any BS2 device, uses the ordered transport with retries;
            // everything else takes the single-pass branch.
            if (version >= 50 || output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2)
            {
                bool isStarted = false;
                bool isCfgTransported = false;
                // 包装服务调用为可取消的任务
                for (int i = 0; i < 10 && !token.IsCancellationRequested; i++)
                {
                    // Each attempt runs the blocking prepare call on the thread pool and polls it
                    // every 20 ms, so a cancellation ends the wait even if the call itself keeps
                    // running.
                    var prepareTask = Task.Run(() => _rgbPrepareService.Run(), token);
                    try
                    {
                        // 等待任务完成或取消
                        while (!prepareTask.IsCompleted && !token.IsCancellationRequested)
                        {
                            // When the token fires, Task.Delay throws a cancellation exception,
                            // which is caught below and returns false.
                            await Task.Delay(20, token);
                        }

                        if (prepareTask.IsCompleted && !token.IsCancellationRequested)
                        {
                            // A false result leaves isStarted false and the loop retries, for up
                            // to ten prepare attempts.
                            isStarted = prepareTask.Result;
                            if (isStarted) break;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return false;
                    }
                }

                if (token.IsCancellationRequested)
                    return false;

                // Without a successful prepare, the transport loop is skipped and isCfgTransported
                // stays false, so the method returns false.
                if (isStarted)
                {
                    for (int i = 0; i < 10 && !token.IsCancellationRequested; i++)
                    {
                        var transportTask = Task.Run(() => _rgbTransportOrderService.Run(msg), token);
                        try
                        {
                            // 等待任务完成或取消
                            while (!transportTask.IsCompleted && !token.IsCancellationRequested)
                            {
                                await Task.Delay(20, token);
                            }

                            if (transportTask.IsCompleted && !token.IsCancellationRequested)
                            {
                                // A failed transport retries with the same bytes; a success
                                // records them in lastCfg.
                                if (transportTask.Result == false) continue;
                                isCfgTransported = true;
                                lastCfg = msg;
                                break;
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            return false;
                        }
                    }
                }

                if (token.IsCancellationRequested)
                    return false;

                if (!isCfgTransported)
                    return false;

                // 完成操作
                for (int i = 0; i < 10 && !token.IsCancellationRequested; i++)
                {
                    // Finish is tried up to ten times with a 10 ms pause between tries, and only a
                    // true result makes the whole update succeed.
                    var finishTask = Task.Run(() => _rgbFinishService.Run(), token);
                    try
                    {
                        // 等待任务完成或取消
                        while (!finishTask.IsCompleted && !token.IsCancellationRequested)
                        {
                            await Task.Delay(20, token);
                        }

                        if (finishTask.IsCompleted && !token.IsCancellationRequested)
                        {
                            if (finishTask.Result)
                                return true;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return false;
                    }
                    // This delay sits outside the try, so a cancellation here ends the task as
                    // canceled and Run's first catch handles it.
                    await Task.Delay(10, token);
                }

                return false;

            }
            else
            {
                // The older path makes one attempt per step with no cancellation checks; a prepare
                // failure skips the transport.
                if (!_rgbPrepareService.Run() || !_rgbTransportService.Run(msg)) {
                    Console.WriteLine("UpdateRGBConfigService write error");
                    return false;
                }
                // lastCfg is set as soon as transport succeeds, even if the finish call then
                // fails.
                lastCfg = msg;
                return _rgbFinishService.Run();
            }
        }

        public void ResetConfig()
        {
            // Only the config and the RGB mode are reset; the BS2 modes and fan type keep their
            // last values.
            cfg = new RGBConfig();
            mode = Middleware.Base.Struct.RGB.RGBMode.Default;
        }
    }
}
