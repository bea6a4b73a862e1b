// Stand-in for the analytics library: creates the database folder and logs the logging setup.
using System.IO;
using LibMoose.LorbeRelApp.Interfaces;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LibMoose.LorbeRelApp
{
    public class LorbeRelAppLoggingInit : ILorbeRelAppLoggingInit
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public void Init(string databasePath, string appVersion, string appName, bool isProd)
        {
            _log.Info($"LibMoose logging init: database {databasePath}, version {appVersion}, app {appName}, prod {isProd}");
            var folder = Path.GetDirectoryName(databasePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
