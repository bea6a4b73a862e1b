/*
 * Brings the service up and down in a fixed order. Startup hooks run before the IPC server opens;
 * on stop, the server closes before the shutdown hooks run and the container is disposed.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Melranex.Communication.Ipc;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Service.HealthCheck;
using LorbeRel.Startup;

namespace LorbeRel.Service
{
    public class Service
    {
        private static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        private readonly StartupRunner _startupRunner;
        private readonly IpcServer _ipcServer;
        private readonly Lazy<UpdaterServiceRegistrationChecker> _registrationChecker;
        private readonly ILifetimeScope _container;

        public Service(
            StartupRunner startupRunner,
            IpcServer ipcServer,
            Lazy<UpdaterServiceRegistrationChecker> registrationChecker,
            ILifetimeScope container)
        {
            _startupRunner = startupRunner;
            _ipcServer = ipcServer;
            _registrationChecker = registrationChecker;
            _container = container;
        }

        public async Task Start()
        {
            _logger.Info("Service starting");
            // The runner logs hook failures itself, so a failing hook does not stop startup.
            await _startupRunner.RunAfterInit();
            await _startupRunner.RunAfterStartup();

            // Nothing injects the checker; it starts its periodic check when it is created.
            _ = _registrationChecker.Value;

            // Started last, so IPC clients can connect only after both hook stages have finished.
            _ipcServer.Start();
            _logger.Info("Service started");
        }

        public async Task Stop()
        {
            _logger.Info("Service stopping");
            _ipcServer.Stop();
            await _startupRunner.RunBeforeShutdown();
            // Disposing the container disposes the components it created, so this comes after the
            // shutdown hooks that use them.
            _container.Dispose();
            _logger.Info("Service stopped");
        }
    }
}
