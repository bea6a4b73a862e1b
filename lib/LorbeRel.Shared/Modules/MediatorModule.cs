using System.Linq;
using System.Reflection;
using Autofac;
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
                builder.RegisterAssemblyTypes(assembly).AsClosedTypesOf(typeof(INotificationHandler<>));
                builder.RegisterAssemblyTypes(assembly).AsClosedTypesOf(typeof(IRequestHandler<,>));
            }
        }
    }
}
