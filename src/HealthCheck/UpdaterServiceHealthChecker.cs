/*
 * After startup, checks the "MelranexUpdaterService" Windows service every 60 minutes, with the
 * first run asked for right away. Each run first handles a missing service by publishing a
 * not-installed event and calling the updater installer. It then reads the service status and
 * publishes a state-changed event only when the status differs from the last one seen. Finally, it
 * tries to start the service if it is installed and stopped. The last status is a field kept
 * across runs. Start failures are logged and not rethrown.
 */
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Startup;
using LorbeRel.Core.Contracts.Models.Resiliency;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Resiliency;
using LorbeRel.Core.Models.Updates;
using LorbeRel.Core.PeriodicTasks;
using LorbeRel.Service.Updater;
using System;
using System.Threading.Tasks;

namespace LorbeRel.Service.HealthCheck
{
    public class UpdaterServiceHealthChecker : IAfterStartup
    {
        private static readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IEventFacade _eventFacade;
        private readonly IPeriodicTask _periodicTask;
        private readonly IServiceInformationProvider _serviceInformationProvider;
        private ServiceStatus _lastServiceStatus;
        private readonly IServiceInstaller _serviceInstaller;
        private readonly IUpdaterServiceInstaller _updaterServiceInstaller;

        public UpdaterServiceHealthChecker(
            IServiceInformationProvider serviceInformationProvider,
            IEventFacade eventFacade,
            IPeriodicTaskFactory periodicTaskFactory,
            IServiceInstaller serviceInstaller,
            IUpdaterServiceInstaller updaterServiceInstaller)
        {
            // Seeds the last status with -1 cast to the enum, so the first status read is
            // published as long as no ServiceStatus member equals -1.
            _lastServiceStatus = (ServiceStatus)(-1);
            _eventFacade = eventFacade;
            _serviceInformationProvider = serviceInformationProvider;
            _periodicTask = periodicTaskFactory.Create(TimeSpan.FromMinutes(60));
            _serviceInstaller = serviceInstaller;
            _updaterServiceInstaller = updaterServiceInstaller;
        }

        private bool IsUpdaterServiceInstalled()
            => _serviceInformationProvider.IsServiceInstalled("MelranexUpdaterService");

        private ServiceStatus GetUpdaterServiceStatus()
            => _serviceInformationProvider.GetServiceStatus("MelranexUpdaterService");

        private async Task CheckServiceStatus()
        {
            if (!IsUpdaterServiceInstalled())
            {
                await _eventFacade.Publish(new UpdaterServiceNotInstalled());
                await _updaterServiceInstaller.Install();
            }

            // The status is read after a possible install, so a freshly installed service is both
            // reported and started if it is stopped.
            var newStatus = GetUpdaterServiceStatus();

            await UpdateUpdaterServiceStatus(newStatus);
            StartServiceIfStopped(newStatus);
        }

        private async Task UpdateUpdaterServiceStatus(ServiceStatus newStatus)
        {
            if (newStatus != _lastServiceStatus)
            {
                _lastServiceStatus = newStatus;

                await _eventFacade.Publish(new UpdaterServiceStateChanged(_lastServiceStatus.ToString()));
            }
        }

        private void StartServiceIfStopped(ServiceStatus status)
        {
            // Queries installation again instead of reusing the earlier check, because that check
            // ran before the install attempt. A service that is still missing is not started.
            if (IsUpdaterServiceInstalled() && status == ServiceStatus.Stopped)
            {
                try
                {
                    _serviceInstaller.StartService("MelranexUpdaterService");
                }
                catch (Exception ex)
                {
                    _log.Error("Error starting updater service", ex);
                }
            }
        }

        public Task OnAfterStartup()
        {
            // The periodic task invokes CheckServiceStatus on each tick. This method returns
            // without waiting for the first check to finish.
            _periodicTask.Start(CheckServiceStatus, scheduleStartImmediately: true);

            return Task.CompletedTask;
        }
    }
}
