/*
 * Starts an executable with the given arguments, blocks until it exits and reports its exit code,
 * logging each outcome through the class logger.
 */
using System;
using System.Diagnostics;
using System.IO;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Shell;

namespace LorbeRel.Infrastructure.Shell
{
    public class MelranexProcessLauncher : IMelranexProcessLauncher
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        // Null when the file is missing or the process could not be run; otherwise its exit code.
        public int? LaunchWithValidationAndWait(string filePath, string arguments)
        {
            if (!File.Exists(filePath))
            {
                _log.Warn($"Not launching {filePath}: file does not exist");
                return null;
            }

            try
            {
                _log.Info($"Launching {filePath} {arguments}");
                // UseShellExecute false runs the file directly as a process rather than through
                // the shell; the using disposes the process handle once the exit code has been
                // read.
                using var process = Process.Start(new ProcessStartInfo(filePath, arguments) { UseShellExecute = false });
                // Process.Start can return null when no new process is started.
                if (process == null)
                {
                    return null;
                }

                // Waits with no timeout, so a process that hangs blocks the caller; ExitCode is
                // readable only after exit.
                process.WaitForExit();
                _log.Info($"{filePath} exited with code {process.ExitCode}");
                return process.ExitCode;
            }
            catch (Exception e)
            {
                // Start throws for files that cannot be run; such failures are logged and returned
                // as null rather than rethrown.
                _log.Error($"Launching {filePath} failed", e);
                return null;
            }
        }
    }
}
