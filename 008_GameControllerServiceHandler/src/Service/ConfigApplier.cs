/*
 * Runs a timeout check after a config write and reports failure to the PC when no success notice
 * arrives in time. Each ApplyConfigAsync call cancels the previous wait by replacing the shared
 * static _cts. SetIsApplySuccessed(true) cancels the current wait.
 */
using GameController.ServiceHandler;
using GameController.ServiceHandler.Service.Protocol;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// 应用配置  PC->手柄->Dongle
    /// </summary>
    public class ConfigApplier
    {
        /// <summary>
        /// Length of the wait in milliseconds; a success notice must arrive within this time to
        /// stop the timeout report.
        /// </summary>
        private int ApplyConfigDelayCheckTime = 8000;
        public static CancellationTokenSource _cts = new CancellationTokenSource();
        public static bool IsSuccessNotify = false;
        public Task writeConfigTask;
        private bool IsApplySuccessed;
        /// <summary>
        /// 校验数据写入/应用结果：超过 8秒 没有收到回应包认为失败  
        /// </summary>
        /// <returns></returns>
        public async Task ApplyConfigAsync()
        {
            // Cancelling the old source makes an earlier pending Task.Delay throw
            // TaskCanceledException, which that call catches below.
            _cts.Cancel();
            _cts = new CancellationTokenSource();

            try
            {
                await Task.Delay(ApplyConfigDelayCheckTime, _cts.Token);
                FLog.d("ApplyConfigAsync::::" + IsSuccessNotify +"_cts.IsCancellationRequested:"+ _cts.IsCancellationRequested);
                // Failure is reported only when the wait was not cancelled, no success was
                // flagged, and writeConfigTask has been set. Before reporting false,
                // SetIsApplySuccessed(true) also cancels _cts.
                if (!_cts.IsCancellationRequested && !IsSuccessNotify && writeConfigTask!=null)
                {
                    SetIsApplySuccessed(true);
                    FLog.d("ApplyConfigResultCB:::: Timeout");
                    GamepadConfigNotice.ApplyConfigResultCB(false); //发送消息给PC
                } 
            }
            catch (TaskCanceledException e)
            {
                FLog.d("ConfigApplier Task was canceled");
            }
        }

        /// <summary>
        /// 设置是否写入成功
        /// </summary>
        /// <param name="isSuccessNotify"></param>
        public static void SetIsApplySuccessed(bool isSuccessNotify)
        {
            // Passing false only stores the flag; only true cancels the pending wait.
            IsSuccessNotify = isSuccessNotify;
            FLog.d("SetIsApplySuccessed:" + IsSuccessNotify);
            if (IsSuccessNotify)
            {
                //已经通知消息 取消定时
                _cts?.Cancel();
            }
        }
    }
}
