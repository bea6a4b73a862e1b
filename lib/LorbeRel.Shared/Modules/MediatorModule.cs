using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using MediatR;
using Module = Autofac.Module;

namespace LorbeRel.Shared.Modules
{
    public class MediatorModule : Module
    {
        private readonly Assembly[] _assemblies;

        public MediatorModule(Assembly[] assemblies)
        {
            _assemblies = assemblies;
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Mediator>().As<IMediator>().SingleInstance();

            // Several entries may name the same assembly; scanning it twice would register every
            // handler twice and so run it twice per notification.
            foreach (var assembly in _assemblies.Distinct())
            {
                foreach (var handlerType in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition
                    && t.IsClosedTypeOf(typeof(INotificationHandler<>))))
                {
                    // A handler that is also a service of its own (e.g. a singleton keeping state) is registered with
                    // its interfaces by its module; a second instance from here would handle each notification again.
                    var interfaces = handlerType.GetInterfaces();
                    builder.RegisterType(handlerType)
                        .As(interfaces.Where(i => i.IsClosedTypeOf(typeof(INotificationHandler<>))).ToArray())
                        .OnlyIf(registry => !interfaces.Any(i => !i.IsClosedTypeOf(typeof(INotificationHandler<>))
                            && registry.IsRegistered(new TypedService(i))));
                }
            }
        }
    }
}
