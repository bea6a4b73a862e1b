using LorbeRel.Core.Contracts.Models.Resiliency;

namespace LorbeRel.Core.Interfaces
{
    public interface IServiceInformationProvider
    {
        bool IsServiceInstalled(string serviceName);

        ServiceStatus GetServiceStatus(string serviceName);
    }
}
