/*
 * Resolves environment variables for code running as a service. The value comes from the registry
 * facade, which is given the SIDs of all Windows users from the user repository. Each lookup logs
 * the users, the variable name and the value found, at debug level.
 */
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.WindowsRegistry;
using LorbeRel.Infrastructure.Instrumentation;
using LorbeRel.Infrastructure.WindowsRegistry;

namespace LorbeRel.Service.Instrumentation
{
    public class ServiceEnvironmentFacade : EnvironmentFacade
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        private readonly IWindowsUserRepository _windowsUserRepository;
        private readonly IRegistryFacade _registryFacade;

        public ServiceEnvironmentFacade(IWindowsUserRepository windowsUserRepository, IRegistryFacade registryFacade)
        {
            _windowsUserRepository = windowsUserRepository;
            _registryFacade = registryFacade;
        }

        public override string GetVariable(string variableName)
        {
            // SIDs are fetched again on every lookup, with no caching.
            var windowsUserSIDs = _windowsUserRepository.GetAllWindowsUsersSIDs();

            var variableValue = _registryFacade.GetEnvironmentVariableForUsers(variableName, windowsUserSIDs);

            _log.Debug("Querying environment variable for users [{users}]: {key} = {value}",
                windowsUserSIDs, variableName, variableValue);
            return variableValue;
        }
    }
}
