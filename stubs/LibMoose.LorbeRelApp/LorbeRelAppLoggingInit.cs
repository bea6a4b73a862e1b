// Stand-in for the analytics library: keeps the logging setup in memory, creates the database folder and logs.
using System.IO;
using LibMoose.LorbeRelApp.Interfaces;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LibMoose.LorbeRelApp
{
    public class LorbeRelAppLoggingInit : ILorbeRelAppLoggingInit
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public string DatabasePath { get; private set; }

        public void Init(string databasePath, string appVersion, string appName, bool isProd)
        {
            _log.Info($"LibMoose logging init: database {databasePath}, version {appVersion}, app {appName}, prod {isProd}");
            DatabasePath = databasePath;
            var folder = Path.GetDirectoryName(databasePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
