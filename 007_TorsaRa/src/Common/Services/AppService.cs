/*
 * Manages starting the application at logon and trims temporary and log files. SetSelfStarting
 * creates or removes a logon-triggered scheduled task through AutoStartTaskHelper, then resets its
 * flag so that the Run registry value is removed in both cases. SetSelfStartingNew edits only the
 * current user's Run value, with a different command line and no task. ClearTmpFile empties the
 * tmp folder and drops .txt logs older than seven days from two log folders. The start-up methods
 * log their failures, also send them through ALiErrLogUtils, and return false rather than
 * throwing.
 */
using TorsaRa.Common.Utils;
using LibCommon.Utils;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Prism.Services.Dialogs;
using System;
using System.IO;

namespace TorsaRa.Common.Services
{
    public class AppService
    {
        /// <summary>
        /// exeName is the file name without ".exe", since the extension is appended here and in the
        /// task helper; returns true when both the task and registry steps finish without an
        /// exception.
        /// </summary>
        public static bool SetSelfStarting(string exeName, bool started)
        {
            RegistryKey rk = null;
            try
            {
                if (started)
                {
                    AutoStartTaskHelper.CreateAutoStartTask(exeName);
                }
                else
                {
                    AutoStartTaskHelper.DeleteAutoStartTask();
                }

                // From here on the registry code always takes the removal branch, so after this
                // method only the scheduled task can start the app.
                started = false;
                string Path = AppDomain.CurrentDomain.BaseDirectory + exeName + ".exe";

                // If the current user's Run key cannot be opened, the code falls back to creating
                // the key under LocalMachine, which needs administrator rights; a failure there
                // lands in the outer catch.
                rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                if (rk == null)
                {
                    rk = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }

                if (started)
                {
                    try
                    {
                        object rightPath = rk.GetValue(exeName, -1);
                        if (!rightPath.ToString().Equals("-1"))
                        {
                            rk.DeleteValue(exeName);
                        }
                        rk.SetValue(exeName, "\"" + Path + "\" --cmd=autorun");
                        rk.Close();
                    }
                    catch (Exception ex)
                    {
                        FLog.LogException(ex);
                        ALiErrLogUtils.SendLogToServer(ex);
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // Passing false means a missing value is not an error, so disabling twice
                        // still returns true.
                        rk.DeleteValue(exeName, false);
                        rk.Close();
                    }
                    catch (Exception ex)
                    {
                        FLog.LogException(ex);
                        ALiErrLogUtils.SendLogToServer(ex);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The inner branches close the key themselves; this covers exceptions thrown
                // before they run, such as from the task helper.
                if (rk != null) rk.Close();
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
                return false;
            }
        }

        private static void CreateStartupShortcut(string exeName)
        {
            string exePath = AppDomain.CurrentDomain.BaseDirectory + exeName + ".exe";
            string startupFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);

            // 定义快捷方式的路径和名称
            string shortcutPath = System.IO.Path.Combine(startupFolderPath, "Lannomex.lnk");

            // 使用IWshRuntimeLibrary创建快捷方式
            // The same COM object (WScript.Shell), bound late: the SDK build takes no COM reference.
            dynamic wsh = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic shortcut = wsh.CreateShortcut(shortcutPath);
            shortcut.TargetPath = exePath;
            shortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(exePath);
            shortcut.Save();
        }

        /// <summary>
        /// Validates the name and the executable's existence before touching the registry, and
        /// writes the Run value only when it differs from the one already stored.
        /// </summary>
        public static bool SetSelfStartingNew(string exeName, bool started)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(exeName))
                {

                    FLog.d("SetSelfStarting可执行文件名不能为空");
                    return false;
                }

                // GetFullPath normalizes the combined path, so the stored command always holds an
                // absolute path.
                string exePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName + ".exe"));
                if (!File.Exists(exePath))
                {
                    FLog.d($"SetSelfStarting可执行文件不存在: {exePath}");
                    return false;
                }

                // Unlike SetSelfStarting there is no LocalMachine fallback: if the current user's
                // Run key is missing, the method logs and returns false.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    if (rk == null)
                    {

                        FLog.d("SetSelfStarting无法访问注册表项");
                        return false;
                    }

                    if (started)
                    {
                        string value = "\"" + exePath + "\" /autorun /delay=30";

                        object existingValue = rk.GetValue(exeName);
                        // The comparison ignores case: a stored value that differs only in letter
                        // case from the new command counts as already set, and nothing is written.
                        if (existingValue == null || !existingValue.ToString().Equals(value, StringComparison.OrdinalIgnoreCase))
                        {
                            // Only permission errors are caught here and logged locally; any other
                            // exception reaches the outer catch, which also sends it to the
                            // server.
                            try
                            {
                                if (existingValue != null)
                                {
                                    rk.DeleteValue(exeName);
                                }
                                rk.SetValue(exeName, value);

                                FLog.d($"SetSelfStarting成功设置自启动: {exeName}, 路径: {exePath}");
                            }
                            catch (UnauthorizedAccessException uaEx)
                            {

                                FLog.d($"SetSelfStarting设置自启动失败，权限不足: {uaEx.Message}");
                                return false;
                            }
                        }
                        else
                        {

                            FLog.d($"SetSelfStarting自启动已设置，无需更改: {exeName}");
                        }
                    }
                    else
                    {
                        try
                        {
                            if (rk.GetValue(exeName) != null)
                            {
                                rk.DeleteValue(exeName);

                                FLog.d($"SetSelfStarting成功取消自启动: {exeName}");
                            }
                            else
                            {

                                // A missing entry counts as success: the method logs and still
                                // returns true.
                                FLog.d($"SetSelfStarting未找到自启动项: {exeName}");
                            }
                        }
                        catch (UnauthorizedAccessException uaEx)
                        {

                            FLog.d($"SetSelfStarting取消自启动失败，权限不足: {uaEx.Message}");
                            return false;
                        }
                    }
                }

                // Reached on change, on no change needed, and on nothing to remove.
                return true;
            }
            catch (Exception ex)
            {

                FLog.d($"SetSelfStarting设置自启动时发生错误: {ex.Message}");
                ALiErrLogUtils.SendLogToServer(ex);
                return false;
            }
        }
        public static void ClearTmpFile()
        {
            // Concatenating "/tmp" onto a base directory that ends in a backslash gives mixed
            // separators, which Windows path APIs accept.
            string FullPath = AppDomain.CurrentDomain.BaseDirectory + "/tmp";
            string TxtFullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");

            // The tmp folder is deleted and recreated empty, while the log folders keep any .txt
            // file written in the last seven days.
            ClearDirectory(FullPath);
            DeleteFilesOlderThan7Days(TxtFullPath, "*.txt");
            TxtFullPath = AppDomain.CurrentDomain.BaseDirectory + "/Service/logs";
            DeleteFilesOlderThan7Days(TxtFullPath, "*.txt");
        }
        /// <summary>
        /// Deletes only the files directly inside the folder and leaves subfolders alone; a file
        /// that cannot be deleted is skipped silently.
        /// </summary>
        public static void ClearFilesInDirectory(String directoryPath)
        {
            // 检查目录是否存在
            if (Directory.Exists(directoryPath))
            {
                // 获取目录下的所有文件
                string[] files = Directory.GetFiles(directoryPath);

                // 遍历文件数组并删除每个文件
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        // 忽略删除失败的文件
                    }
                }
            }
        }

        /// <summary>
        /// The folder is recreated only if it existed; any exception is swallowed, so a locked file
        /// can leave the folder partly deleted and not recreated.
        /// </summary>
        public static void ClearDirectory(string directoryPath)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    // 删除目录及其所有内容
                    Directory.Delete(directoryPath, true);

                    // 重新创建空的目录
                    Directory.CreateDirectory(directoryPath);
                }
            }
            catch (Exception)
            {
                // 忽略清除目录时的任何异常
            }
        }

        /// <summary>
        /// Checks only the top level of the folder against searchPattern, comparing last-write
        /// times in local time: run now, a file written 8 days ago is deleted and one written 6
        /// days ago is kept.
        /// </summary>
        public static void DeleteFilesOlderThan7Days(string fullPath, string searchPattern)
        {
            

            // 确保目录存在
            if (Directory.Exists(fullPath))
            {
                // 获取目录下的所有指定类型的文件
                string[] files = Directory.GetFiles(fullPath, searchPattern);

                foreach (string file in files)
                {
                    try
                    {
                        // 获取文件的最后修改时间
                        DateTime lastWriteTime = File.GetLastWriteTime(file);

                        // 检查文件是否超过7天
                        if (lastWriteTime < DateTime.Now.AddDays(-7))
                        {
                            // 删除文件
                            File.Delete(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A per-file failure is logged, and the loop goes on with the next file.
                        FLog.d($"无法删除文件 {file}: {ex.Message}");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses one fixed task name, so at most one auto-start task exists in the root folder, and each
    /// create replaces the previous task.
    /// </summary>
    public static class AutoStartTaskHelper
    {
        private const string TaskName = "TorsaRaAutoStart";

        public static void CreateAutoStartTask(string exeName)
        {
            using (TaskService ts = new TaskService())
            {

                // Deleting first uses its own TaskService and swallows errors, so a missing
                // earlier task does not stop the new one from being registered.
                DeleteAutoStartTask();

                string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exeName + ".exe");
                string workingDirectory = Path.GetDirectoryName(exePath);
                TaskDefinition td = ts.NewTask();
                td.RegistrationInfo.Description = "Lannomex auto-start task for " + exeName;
                // A null user with an interactive token runs the task in the session of whoever
                // logs on, and the Highest run level starts it elevated when that user is an
                // administrator.
                td.Principal.UserId = null;
                td.Principal.LogonType = TaskLogonType.InteractiveToken;
                td.Principal.RunLevel = TaskRunLevel.Highest;
                // A logon trigger without a user ID fires at any user's logon.
                td.Triggers.Add(new LogonTrigger());
                // No arguments are passed, unlike the Run-key entries, which add autorun switches.
                td.Actions.Add(new ExecAction(exePath, "", workingDirectory));

                // Registration errors, such as missing rights, are not caught here and reach
                // SetSelfStarting's outer catch.
                ts.RootFolder.RegisterTaskDefinition(TaskName, td);
            }
        }

        public static void DeleteAutoStartTask()
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    // false means a missing task raises no exception; other failures are written
                    // only to the console.
                    ts.RootFolder.DeleteTask(TaskName, false);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"删除任务失败: {ex.Message}");
            }
        }
    }
}
