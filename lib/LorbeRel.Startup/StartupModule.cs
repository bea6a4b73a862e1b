/*
 * Registers StartupRunner with Autofac as one shared instance for the whole container.
 */
using Autofac;

namespace LorbeRel.Startup
{
    public class StartupModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<StartupRunner>().AsSelf().SingleInstance();
        }
    }
}
