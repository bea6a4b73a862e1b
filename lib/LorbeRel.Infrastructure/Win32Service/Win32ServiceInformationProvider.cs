using LorbeRel.Core.Contracts.Models.Resiliency;
using LorbeRel.Core.Interfaces;
using LorbeRel.Service;
using LorbeRel.Service.HealthCheck;

namespace LorbeRel.Infrastructure.Win32Service
{
    public class Win32ServiceInformationProvider : IServiceInformationProvider
    {
        public bool IsServiceInstalled(string serviceName) => ServiceInstaller.ServiceIsInstalled(serviceName);

        // An absent service has no status: -1, the value callers start from. The other values are the same.
        public ServiceStatus GetServiceStatus(string serviceName)
        {
            var state = ServiceInstaller.GetServiceStatus(serviceName);
            return state == ServiceState.NotFound ? (ServiceStatus)(-1) : (ServiceStatus)state;
        }
    }
}
