/*
 * Watches picture data transfer for a stall. StartPicTimeOutCheckTask arms a ten-second watch and
 * starts a loop that polls ServiceStatus.IsApplyPicTimeOut once a second. When the watch expires
 * it sets that flag, and the loop then hides the loading state and shows the timeout error.
 * OnMessageReceived re-arms the watch after every hundredth message, and StopPicTimeOutCheckTask
 * cancels the polling loop.
 */
using System.Windows;
using TorsaRa.Common.DataManager;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.ViewModels;

namespace TorsaRa.Common.Services;

public static class TaskServices
{
    
    #region 图片存储任务超时检测
    private static Task PicTimeOutCheck;
    /// <summary>
    /// This source cancels only the polling loop. _cancellationTokenSource belongs to the
    /// ten-second watch and is replaced each time the watch is re-armed.
    /// </summary>
    private static CancellationTokenSource cancellationTokenSource;
    private const int TimeoutInterval = 10_000; // 超时时间设定为10秒
    private static CancellationTokenSource _cancellationTokenSource;
    public static int revPicDataNum = 0;
    
    public static void StartPicTimeOutCheckTask()
    {
        StartTimeOutListening();
        cancellationTokenSource = new CancellationTokenSource();
        PicTimeOutCheck = Task.Run(async () =>
        {
            while (!ServiceStatus.IsApplyPicTimeOut)
            {
                // ThrowIfCancellationRequested ends the task as cancelled, so a stopped check
                // never reaches the error display below.
                if (cancellationTokenSource.Token.IsCancellationRequested)
                {
                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }

                await Task.Delay(1000);
            }
            
            MainWindowViewModel.GetInstance().UpdateLoading(false);
            MainWindowViewModel.GetInstance().ShowError(StrResources.GifApplyTimeout);
        }, cancellationTokenSource.Token);
    }
    
    public static void StartTimeOutListening()
    {
        ResetCancellationToken();
        MonitorTimeout();
        revPicDataNum = 0;
    }

    // 当收到消息时调用此方法以重置超时计时器
    public static void OnMessageReceived()
    {
        revPicDataNum++;
        // The watch is re-armed only on every hundredth message. With 250 messages received,
        // resets happen at 100 and 200, and the flag is set ten seconds after message 200 unless
        // message 300 arrives first. The first MonitorTimeout call sees an already cancelled token
        // and ends at once; the call after ResetCancellationToken is the live watch.
        if (revPicDataNum % 100 == 0)
        {
            // 重置计时器
            _cancellationTokenSource?.Cancel();
            MonitorTimeout();
            ResetCancellationToken();
            MonitorTimeout();
        }
    }

    // 重置取消令牌
    public static void ResetCancellationToken()
    {
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
    }

    // 监控超时
    private async static Task MonitorTimeout()
    {
        try
        {
            await Task.Delay(TimeoutInterval, _cancellationTokenSource.Token);
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                ServiceStatus.IsApplyPicTimeOut = true;
            }
        }
        catch (TaskCanceledException)
        {
            
        }
    }

    public static void StopPicTimeOutCheckTask()
    {
        if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
        {
            cancellationTokenSource.Cancel();
        }
    }
    
    #endregion
}
