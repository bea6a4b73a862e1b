// Stand-in for the restarter client: no restarter helper exists here, so a restart request is logged and counted.
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Restarter.Client
{
    public class RestarterClient : IServiceRestarter
    {
        private static readonly ILog Logger = LogProvider.GetCurrentClassLogger();

        public int RestartRequests { get; private set; }

        public bool Restart()
        {
            RestartRequests++;
            Logger.Info($"Restart() requested (request {RestartRequests})");
            return true;
        }
    }
}
