// Stand-in for the restarter client: no restarter helper exists here, so it restarts the service's entry
// in the service-manager stand-in itself and answers whether that entry could be restarted.
using System;
using System.ServiceProcess;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Restarter.Client
{
    public class RestarterClient : IServiceRestarter
    {
        public const string ServiceName = "LorbeRelService";

        private static readonly ILog Logger = LogProvider.GetCurrentClassLogger();

        public bool Restart()
        {
            var service = new ServiceController { ServiceName = ServiceName };
            try
            {
                service.Stop();
                service.Start();
                Logger.Info($"Service {ServiceName} restarted");
                return true;
            }
            catch (InvalidOperationException e)
            {
                Logger.Warn($"Service {ServiceName} not restarted: {e.Message}");
                return false;
            }
        }
    }
}
