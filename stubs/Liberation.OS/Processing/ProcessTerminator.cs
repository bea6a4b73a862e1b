// Stand-in for the OS helpers' process terminator: really ends the matching processes (by executable path or
// process name) through System.Diagnostics.Process and logs each one; failures are logged, not thrown.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.OS.Processing
{
    public class ProcessTerminator
    {
        // Linux keeps only the first 15 characters of a process name.
        private const int ShortNameLength = 15;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public void Terminate(AppInfo appInfo)
        {
            var name = string.IsNullOrEmpty(appInfo.Path) ? appInfo.Name : System.IO.Path.GetFileNameWithoutExtension(appInfo.Path);
            _log.Info($"Terminate(name: {appInfo.Name}, path: {appInfo.Path}, args: {appInfo.StartupArgs}, type: {appInfo.AppType})");
            Kill(name, appInfo.Path);
        }

        public Task TerminateAsync(string processName)
        {
            _log.Info($"TerminateAsync({processName})");
            return Task.Run(() => Kill(processName, null));
        }

        private void Kill(string name, string path)
        {
            foreach (var process in Process.GetProcesses())
            {
                using (process)
                {
                    try
                    {
                        if (process.Id == Environment.ProcessId || !Matches(process, name, path))
                        {
                            continue;
                        }

                        process.Kill(true);
                        _log.Info($"Ended process {process.ProcessName} ({process.Id})");
                    }
                    catch (Exception e)
                    {
                        _log.Warn($"Could not end process {process.Id}: {e.Message}");
                    }
                }
            }
        }

        private static bool Matches(Process process, string name, string path)
        {
            var processName = process.ProcessName;
            if (!string.IsNullOrEmpty(name) && (string.Equals(processName, name, StringComparison.OrdinalIgnoreCase) ||
                (processName.Length == ShortNameLength && name.StartsWith(processName, StringComparison.OrdinalIgnoreCase))))
            {
                return true;
            }

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                return string.Equals(process.MainModule?.FileName, path, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Processes of other users or already gone have no readable module.
                return false;
            }
        }
    }
}
