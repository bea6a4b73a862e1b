/*
 * Instance adapter that exposes the static ServiceInstaller calls through IServiceInstaller.
 * Classes such as the updater health checker can then receive it as a constructor dependency, or
 * receive another implementation in its place. Each method passes its arguments straight through
 * and returns the static call's result unchanged. It adds no checks and no error handling.
 */
using LorbeRel.Core.Contracts.Models.Resiliency;

namespace LorbeRel.Service.HealthCheck
{
    public class ServiceInstallerWrapper : IServiceInstaller
    {
        public ServiceState GetServiceStatus(string serviceName)
        {
            return ServiceInstaller.GetServiceStatus(serviceName);
        }

        public void InstallAndStart(string serviceName, string displayName, string fileName, string group, bool autoStart)
        {
            ServiceInstaller.InstallAndStart(serviceName, displayName, fileName, group, autoStart);
        }

        public bool ServiceIsInstalled(string serviceName)
        {
            return ServiceInstaller.ServiceIsInstalled(serviceName);
        }

        public void StartService(string serviceName)
        {
            ServiceInstaller.StartService(serviceName);
        }

        public void StopService(string serviceName)
        {
            ServiceInstaller.StopService(serviceName);
        }

        public void Uninstall(string serviceName)
        {
            ServiceInstaller.Uninstall(serviceName);
        }
    }
}
