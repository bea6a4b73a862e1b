/*
 * Registers the updater service's health checker, registration checker, installer and update URL
 * resolver as container singletons. The installer and the URL resolver are exposed through their
 * interfaces.
 */
using Autofac;
using LorbeRel.Core.Interfaces.Updates;
using LorbeRel.Service.HealthCheck;
using LorbeRel.Service.Updater;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class UpdaterModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Singletons()
                   .Add<UpdaterServiceHealthChecker>(null, true, false, false)
                   .Add<UpdaterServiceRegistrationChecker>(null, false, false, false)
                   .Add<UpdaterServiceInstaller, IUpdaterServiceInstaller>(null, false, false, false)
                   .Add<DefaultUpdaterUrlResolver, IUpdateUrlResolver>(null, false, false, false);
        }
    }
}
