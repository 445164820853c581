using LibCommon.Utils;
using System;
#if NETFRAMEWORK
using System.Configuration.Install;
#endif
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using LibCommon.Common.Delegate;
using System.Collections;
using TorsaRa.Common.Config.Local;
using TorsaRa.Common.DataManager;
using System.Threading.Tasks;

namespace TorsaRa.Common.Utils
{
    class WindowsServiceHelper
    {
        public static string ServiceName = "FDGMonitorService";
        public static int CheckServiceInterval = 1000 * 5;
        /// <summary>
        /// Fallback service executable shipped under the application's Service folder.
        /// </summary>
        public static string BakServicePath = AppDomain.CurrentDomain.BaseDirectory + @"Service\GameControllerService.exe";
        /// <summary>
        /// Tried first; if no such file exists, installation falls back to BakServicePath.
        /// </summary>
        public static string ServicePath = @"D:\code\vscode\LannomexSpace\GameControllerService\bin\x64\Debug\GameControllerService.exe2222222222";

        /// <summary>
        /// Creates the service with sc if it is missing, tries to start it, then begins background
        /// monitoring. It always returns true.
        /// </summary>
        public static bool InstallServiceSC(string serviceName)
        {
            if (!IsServiceIsExisted(serviceName))
            {
                try
                {
                    FLog.d("FDGMonitorService Path:" + ServicePath);
                    if (File.Exists(ServicePath))
                    {
                        // sc requires the space after "binPath=", and the quotes keep paths with
                        // spaces intact. Process.Start does not wait, so the service may not exist
                        // yet when the start attempts begin.
                        Process.Start("sc", "create " + ServiceName + " binPath= \"" + ServicePath + "\" ");
                        FLog.d(serviceName + "安装成功");
                    }
                    else
                    {
                        FLog.d("FDGMonitorService BakServicePath:" + BakServicePath);
                        if (File.Exists(BakServicePath))
                        {
                            Process.Start("sc", "create " + ServiceName + " binPath= \"" + BakServicePath + "\" ");
                            FLog.d(serviceName + "安装成功");
                        } 
                    }


                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                    FLog.d(serviceName + "安装失败" + e.Message + " Message:" + e.StackTrace);
                }

                FLog.d(serviceName + " InstallServiceSC Over！");
            }
            // Up to 60 start attempts, one second apart, to cover the gap while sc is still
            // creating the service.
            for (int i = 0; i < 60; i++)
            {
                bool started = StartService(serviceName);
                FLog.d(serviceName + " started: " + started.ToString());
                if (started)
                {
                    break;
                }
                else if (IsServiceIsExisted(serviceName))
                {
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
            // Started on every call, so each call adds one more endless monitoring loop.
            CheckServiceTask();
            return true;
        }

        /// <summary>
        /// Checks every 5 seconds and restarts the service if it is not running; the loop never
        /// ends.
        /// </summary>
        public static void CheckServiceTask()
        {
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(CheckServiceInterval).ConfigureAwait(false);
                    if (!IsServiceRun(ServiceName))
                    {
                        WindowsServiceHelper.StartService(ServiceName);
                    }
                }
            });
        }
        /// <summary>
        /// Stops the service and waits, then deletes it with sc.exe. It returns true only when sc
        /// exits with 0.
        /// </summary>
        public static bool UnInstallServiceNew(string serviceName)
        {
            FLog.d("UnInstallServiceNew");

            if (!IsServiceIsExisted(serviceName))
            {
                return false;
            }
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        FLog.d($"Stopping {serviceName}...");
                        serviceController.Stop();
                        // The service must be stopped before deletion, otherwise it stays marked
                        // for deletion until it stops. This wait has no timeout.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                        FLog.d($"{serviceName} stopped.");
                    }
                }
                Process process = new Process()
                {
                    StartInfo =
                              new ProcessStartInfo
                              {
                                  FileName = "sc.exe",
                                  ArgumentList = { "delete", serviceName },
                                  RedirectStandardOutput = true,
                                  RedirectStandardError = true,
                                  UseShellExecute = false,
                                  CreateNoWindow = true
                              }
                };
                FLog.d($"Uninstalling {serviceName}...");
                process.Start();
                // The output is read before WaitForExit so a full pipe cannot block the child
                // process.
                string standardOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode == 0)
                {
                    FLog.d($"Successfully uninstalled {serviceName}.");
                    return true;
                }
                else
                {
                    FLog.d($"Failed to uninstall {serviceName}. Error: " + standardOutput);
                    return false;
                }

            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                FLog.d(" UnInstallServiceNew Error: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Stops the service, then asks sc to delete it. The call does not wait, and the method
        /// always returns true.
        /// </summary>
        public static bool UnInstallServiceSC(string serviceName)
        {
            if (IsServiceIsExisted(serviceName))
            {
                StopService(serviceName);


                if (File.Exists(ServicePath))
                {
                    Process.Start("sc", "delete " + ServiceName + " binPath= \"" + ServicePath + "\" ");
                    FLog.d(serviceName + "卸载成功");
                }
                else
                {
                    if (File.Exists(BakServicePath))
                    {
                        Process.Start("sc", "delete " + ServiceName + " binPath= \"" + BakServicePath + "\" ");
                        FLog.d(serviceName + "卸载成功");
                    }                             
                }

            }
            return true;
        }
#if NETFRAMEWORK
        // AssemblyInstaller is .NET Framework only; nothing calls these.
        /// <summary>
        /// 安装服务
        /// </summary>
        /// <returns></returns>
        public static bool InstallService(string serviceName)
        {
            bool BRet = true;
            if (!IsServiceIsExisted(serviceName))
            {
                try
                {
                    string filePath = BakServicePath;
                    // Takes the folder up to the last backslash and adds the executable name.
                    string servicePath = filePath.Substring(0, filePath.LastIndexOf('\\') + 1) + @"GameControllerService.exe";

                    InstallMyService(null, servicePath);
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                    BRet = false;
                }
            }
            return BRet;
        }

        /// <summary>
        /// 卸载服务,卸载之前需要停止服务
        /// </summary>
        /// <returns></returns>
        public static bool UninstallService(string serviceName)
        {
            bool BRet = true;
            if (IsServiceIsExisted(serviceName))
            {
                try
                {
                    string filePath = Assembly.GetExecutingAssembly().Location;
                    string servicePath = BakServicePath;
                    UnInstallMyService(servicePath);
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    ALiErrLogUtils.SendLogToServer(e);
                    BRet = false;
                }
            }
            return BRet;
        }


        /// <summary>
        /// Install and Commit must both run for the installation to take effect. If either throws,
        /// Dispose is skipped.
        /// </summary>
        private static void InstallMyService(IDictionary stateSaver, string filePath)
        {
            AssemblyInstaller myServiceInstaller = new AssemblyInstaller();
            myServiceInstaller.UseNewContext = true;
            myServiceInstaller.Path = filePath;
            myServiceInstaller.Install(stateSaver);
            myServiceInstaller.Commit(stateSaver);
            myServiceInstaller.Dispose();
        }

        private static void UnInstallMyService(string filePath)
        {
            AssemblyInstaller myServiceInstaller = new AssemblyInstaller();
            myServiceInstaller.UseNewContext = true;
            myServiceInstaller.Path = filePath;
            myServiceInstaller.Uninstall(null);
            myServiceInstaller.Dispose();
        }
#endif

        /// <summary>
        /// 修改服务自启动类型
        /// </summary>
        /// <returns></returns>
        public static bool ChangeServiceStartType(int startType, string serviceName)
        {
            try
            {
                RegistryKey rKey = Registry.LocalMachine;
                RegistryKey SYSTEM = rKey.OpenSubKey("SYSTEM");
                RegistryKey CurrentControlSet = SYSTEM.OpenSubKey("CurrentControlSet");
                RegistryKey serviceKey = CurrentControlSet.OpenSubKey("Services");
                RegistryKey thisservicekey = serviceKey.OpenSubKey(serviceName, true);
                thisservicekey.SetValue("Start", startType);
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                ALiErrLogUtils.SendLogToServer(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the service is already running or starting, or reaches Running within
        /// about 60 seconds.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            bool BRet = false;
            if (IsServiceIsExisted(serviceName))
            {
                ServiceController serviceController = new ServiceController(serviceName);
                FLog.d(serviceController.ServiceName + " Status:" + serviceController.Status.ToString());
                // StartPending counts as success so that a service that is already starting is not
                // started a second time.
                if (serviceController.Status != ServiceControllerStatus.Running && serviceController.Status != ServiceControllerStatus.StartPending)
                {
                    try
                    {
                        serviceController.Start();
                    }
                    catch (Exception e)
                    {
                        FLog.LogException(e);
                        ALiErrLogUtils.SendLogToServer(e);
                        FLog.d(serviceController.ServiceName + " exception:" + e.Message);
                        return false;
                    }
                    //等待60秒 确保服务启动
                    for (int i = 0; i < 60; i++)
                    {
                        try
                        {
                            // Refresh is required because ServiceController caches its status.
                            serviceController.Refresh();
                            Thread.Sleep(1000);
                            FLog.d($"{serviceController.ServiceName} Status[{i}]:{serviceController.Status}");
                            if (serviceController.Status == ServiceControllerStatus.Running)
                            {
                                BRet = true;
                                break;
                            }

                        }
                        catch (Exception e)
                        {
                            FLog.LogException(e);
                            ALiErrLogUtils.SendLogToServer(e);
                            FLog.d(serviceController.ServiceName + " exception:" + e.Message);
                            break;
                        }
                    }
                }
                else
                {
                    BRet = true;
                }
            }
            else
            {
                FLog.d(serviceName + " is not existed");
            }
            return BRet;
        }

        /// <summary>
        /// 服务设置成自启动
        /// </summary>
        /// <returns></returns>
        public static bool SetAutoStart(string serviceName, string startType = "auto")
        {
            // It always configures ServiceName, whatever serviceName is passed. The choice is also
            // saved to the ini file.
            Process.Start("sc", new[] { "config", ServiceName, "start=", startType ?? string.Empty });
            CommonLocalSetting.getInstance().WriteIni("Common", "AutoStartServiceType", startType);
            return true;
        }
        public static bool UpdateServiceAutoStart(string serviceName, string startType = "auto")
        {
            SetAutoStart(serviceName, startType);
            return true;
        }
        public static bool IsServiceIsExisted(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                // Null or empty names fall back to the default service name.
                serviceName = ServiceName;
            }
            ServiceController[] services = ServiceController.GetServices();
            // Service names are compared case-insensitively, as Windows does.
            return services.Any(s => s.ServiceName.ToLower() == serviceName.ToLower());
        }
        public static ServiceControllerStatus GetServiceStatus(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                return ServiceControllerStatus.Stopped;
            }
            try
            {
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    return serviceController.Status;
                }
            }
            catch (InvalidOperationException)
            {
                // A missing service reports Stopped instead of throwing.
                return ServiceControllerStatus.Stopped;
            }
        }

        public static bool IsServiceRun(string serviceName)
        {
            //进行状态检测，是否正常运行
            if (IsServiceIsExisted(serviceName) && GetServiceStatus(serviceName) == ServiceControllerStatus.Running)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a stop request and checks about one second later. The method returns true even if
        /// the service has not stopped by then.
        /// </summary>
        public static bool StopService(string serviceName)
        {
            bool BRet = true;
            if (IsServiceIsExisted(serviceName))
            {
                ServiceController serviceController = new ServiceController(serviceName);
                if (serviceController.Status == ServiceControllerStatus.Running)
                {
                    serviceController.Stop();
                    for (int i = 0; i < 1; i++)
                    {
                        serviceController.Refresh();
                        Thread.Sleep(1000);
                        try
                        {
                            if (serviceController.Status == ServiceControllerStatus.Stopped)
                            {
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            FLog.LogException(e);
                            ALiErrLogUtils.SendLogToServer(e);
                            break;
                        }
                        if (i == 59)
                        {
                            BRet = false;
                        }
                    }
                }
            }
            return BRet;
        }
    }
}
