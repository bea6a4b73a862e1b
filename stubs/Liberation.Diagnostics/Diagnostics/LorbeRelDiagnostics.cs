// Stand-in for the diagnostics library: zips the given log and app folders into one archive in the temp folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Liberation.Diagnostics.Core;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.Diagnostics.Diagnostics
{
    public class LorbeRelDiagnostics
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly (string Name, string Path, bool OnlyLogs)[] _folders;

        public LorbeRelDiagnostics(string appLogsDir, string serviceLogsDir, string diagnosticsDir, string userTempDir,
            string systemTempDir, string appDir, string updaterLogsDir)
        {
            // The temp and app folders give only their own *.log files (they hold much else); the others are taken whole.
            _folders = new[]
            {
                ("AppLogs", appLogsDir, false), ("ServiceLogs", serviceLogsDir, false), ("Diagnostics", diagnosticsDir, false),
                ("UserTemp", userTempDir, true), ("SystemTemp", systemTempDir, true), ("App", appDir, true), ("UpdaterLogs", updaterLogsDir, false)
            };
        }

        public Task<string> CreateArchive(DiagnosticsSettings settings)
        {
            return Task.Run(() =>
            {
                var archivePath = Path.Combine(Path.GetTempPath(), $"LorbeRelDiagnostics-{DateTime.Now:yyyyMMdd-HHmmss-fff}.zip");
                using (var archive = ZipFile.Open(archivePath, ZipArchiveMode.Create))
                {
                    var info = archive.CreateEntry("system-info.txt");
                    using (var writer = new StreamWriter(info.Open()))
                    {
                        writer.WriteLine($"OS: {RuntimeInformation.OSDescription}");
                        writer.WriteLine($"Machine: {Environment.MachineName}");
                        writer.WriteLine($"Installed apps requested: {settings?.IncludeInstalledApps}");
                    }

                    foreach (var (name, folder, onlyLogs) in _folders)
                    {
                        AddFolder(archive, name, folder, onlyLogs);
                    }
                }

                _log.Info($"Diagnostics archive created: {archivePath}");
                return archivePath;
            });
        }

        private void AddFolder(ZipArchive archive, string name, string folder, bool onlyLogs)
        {
            // The callers join Windows paths with backslashes.
            folder = folder?.Replace('\\', Path.DirectorySeparatorChar);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                _log.Debug($"Diagnostics: {name} folder {folder} not found");
                return;
            }

            var options = new EnumerationOptions { RecurseSubdirectories = !onlyLogs, IgnoreInaccessible = true };
            foreach (var file in Directory.EnumerateFiles(folder, onlyLogs ? "*.log" : "*", options))
            {
                try
                {
                    var entry = archive.CreateEntry(Path.Combine(name, Path.GetRelativePath(folder, file)));
                    using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                    using var target = entry.Open();
                    source.CopyTo(target);
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                    _log.Warn($"Diagnostics: skipped {file}: {e.Message}");
                }
            }
        }
    }
}
