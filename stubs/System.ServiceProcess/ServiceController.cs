// Stand-in for the Windows service controller: reads and changes the services kept by ServiceManagerState.
using System.Linq;
using System.Threading;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace System.ServiceProcess
{
    public class ServiceController : IDisposable
    {
        private static readonly ILog Logger = LogProvider.GetLogger("ServiceManagerStandIn");

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status => GetRecord().Status;

        public static ServiceController[] GetServices() =>
            ServiceManagerState.GetAll().Select(s => new ServiceController { ServiceName = s.Name }).ToArray();

        public void Start()
        {
            Logger.Info($"Start(\"{ServiceName}\")");
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            Logger.Info($"Stop(\"{ServiceName}\")");
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= deadline)
                {
                    throw new TimeoutException($"Service {ServiceName} did not reach {desiredStatus} within {timeout}");
                }

                Thread.Sleep(250);
            }
        }

        // The stand-in holds no service manager handle, so there is nothing to release.
        public void Dispose()
        {
        }

        // As the real controller: a service that is not installed makes every query and command throw.
        private ServiceRecord GetRecord() => ServiceManagerState.Get(ServiceName) ?? throw NotFound();

        private void SetStatus(ServiceControllerStatus status)
        {
            if (!ServiceManagerState.SetStatus(ServiceName, status))
            {
                throw NotFound();
            }
        }

        private InvalidOperationException NotFound() => new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
    }
}
