/*
 * Samples Variable every 100 ms on a background thread and counts each change into 255 from
 * another value; the second such change raises OnSuccess and stops. A 60-second timer raises
 * OnError and stops if that same run is still active. StartMonitoring does nothing while a run is
 * active.
 */
using System.Threading;  
using System.Threading.Tasks;  
  
namespace TorsaRa.Common.Extensions
{  
    public class VariableMonitorExtensions  
    {  
        private int _variable;  
        public int Variable  
        {  
            get => _variable;  
            set => _variable = value;  
        }  
        public event Action OnSuccess;  
        public event Action OnError;  
        private Thread _monitorThread;  
        private bool _isMonitoring = false;  
        public int TotalNum = 0;  
  
        public VariableMonitorExtensions()  
        {  
            _variable = 0; // 初始化变量为0  
        }  

        public void StartMonitoring()  
        {  
            if (!_isMonitoring)  
            {  
                _monitorThread = new Thread(MonitorVariable);  
                _isMonitoring = true;  
                _monitorThread.Start();
                this.TotalNum = 0;
            }  
        }  
  
        public void StopMonitoring()  
        {  
            if (_isMonitoring)  
            {  
                _isMonitoring = false;  
                // Joining from the monitor thread itself, as when the loop calls StopMonitoring
                // after OnSuccess, would wait forever, so that case only clears the flag.
                if (Thread.CurrentThread != _monitorThread)
                    _monitorThread.Join(); // 等待线程结束  
            }  
        }  
  
        private void MonitorVariable()
        {
            // -1 lets a value already at 255 count on the first sample. Example: samples 0, 255,
            // 255, 0, 255 count twice, so OnSuccess fires.
            int lastNum = -1;

            // The timer compares against this thread so a timeout from an earlier run cannot stop
            // a later one.
            Thread session = Thread.CurrentThread;

            // 创建一个定时任务
            Task.Delay(60000).ContinueWith(t =>
            {
                if (_isMonitoring && _monitorThread == session)
                {
                    StopMonitoring();
                    OnError?.Invoke();
                }
            });

            while (_isMonitoring)
            {
                if (_variable == 255 && lastNum != 255)
                {
                    this.TotalNum++;

                    if (this.TotalNum >= 2)
                    {
                        OnSuccess?.Invoke();
                        StopMonitoring();
                    }
                }

                lastNum = _variable;

                Thread.Sleep(100);
            }
        }
    }  
}
