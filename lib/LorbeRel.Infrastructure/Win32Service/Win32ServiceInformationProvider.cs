using System;
using System.Linq;
using System.ServiceProcess;
using LorbeRel.Core.Contracts.Models.Resiliency;
using LorbeRel.Core.Interfaces;

namespace LorbeRel.Infrastructure.Win32Service
{
    public class Win32ServiceInformationProvider : IServiceInformationProvider
    {
        public bool IsServiceInstalled(string serviceName)
        {
            return Find(serviceName) != null;
        }

        // An absent service has no status: -1, the value callers start from.
        public ServiceStatus GetServiceStatus(string serviceName)
        {
            var service = Find(serviceName);
            if (service == null)
            {
                return (ServiceStatus)(-1);
            }

            var status = service.Status;
            return Enum.TryParse<ServiceStatus>(status.ToString(), out var mapped) ? mapped : (ServiceStatus)(int)status;
        }

        private static ServiceController Find(string serviceName)
        {
            return ServiceController.GetServices()
                .FirstOrDefault(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
