/*
 * Keeps the updater product registered in the Windows registry. An hourly periodic task checks the
 * registration and, if it is missing, adds the product "LorbeRel" with the URL from the update URL
 * resolver. The task is created and started inside the constructor, so constructing the object
 * starts the checks at once.
 */
using LorbeRel.Core.Interfaces.WindowsRegistry;
using LorbeRel.Core.Interfaces.Updates;
using LorbeRel.Core.PeriodicTasks;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.HealthCheck
{
    public class UpdaterServiceRegistrationChecker
    {
        private static readonly TimeSpan _checkInterval = GetInterval();

        private readonly IRegistryFacade _registryFacade;
        private readonly IUpdateUrlResolver _updateUrlResolver;
        private readonly IPeriodicTask _periodicTask;

        public UpdaterServiceRegistrationChecker(
            IPeriodicTaskFactory periodicTaskFactory,
            IRegistryFacade registryFacade,
            IUpdateUrlResolver updateUrlResolver)
        {
            _registryFacade = registryFacade;
            _updateUrlResolver = updateUrlResolver;
            _periodicTask = periodicTaskFactory.Create(_checkInterval);

            _periodicTask.Start(RunCheck, scheduleStartImmediately: true);
        }

        private async Task RunCheck()
        {
            if (!_registryFacade.IsUpdaterProductRegistered())
            {
                _registryFacade.AddUpdaterProduct("LorbeRel", _updateUrlResolver.Resolve());
            }

            // Awaits an already completed task only so the async method contains an await. The
            // registry work above runs synchronously.
            await Task.CompletedTask;
        }

        private static TimeSpan GetInterval()
        {
            return TimeSpan.FromHours(1);
        }
    }
}
