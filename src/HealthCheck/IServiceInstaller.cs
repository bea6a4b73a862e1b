namespace LorbeRel.Service.HealthCheck
{
    /// <summary>
    /// Manages Windows services by name; each call acts on the service control manager for the
    /// named service.
    /// </summary>
    public interface IServiceInstaller
    {
        /// <summary>
        /// Uninstalls service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        void Uninstall(string serviceName);

        /// <summary>
        /// Checks if service is installed
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>True if service is installed</returns>
        bool ServiceIsInstalled(string serviceName);

        /// <summary>
        /// Installs and starts service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <param name="displayName">Display name</param>
        /// <param name="fileName">Executable path</param>
        /// <param name="group">Service group</param>
        /// <param name="autoStart">Auto start</param>
        void InstallAndStart(string serviceName, string displayName, string fileName, string group, bool autoStart);

        /// <summary>
        /// Starts service.
        /// </summary>
        /// <param name="serviceName">Service name</param>
        void StartService(string serviceName);

        /// <summary>
        /// Stops service
        /// </summary>
        /// <param name="serviceName">Service name</param>
        void StopService(string serviceName);

        /// <summary>
        /// Gets service status
        /// </summary>
        /// <param name="serviceName">Service name</param>
        /// <returns>Service status</returns>
        ServiceState GetServiceStatus(string serviceName);
    }
}
