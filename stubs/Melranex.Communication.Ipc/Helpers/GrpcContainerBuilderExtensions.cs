// Stand-in for the IPC library's Autofac helpers: registers IPC service classes and the pipe server.
using System;
using System.Linq;
using Autofac;
using Melranex.Communication.Ipc.Annotations;

namespace Melranex.Communication.Ipc.Helpers
{
    public static class GrpcContainerBuilderExtensions
    {
        // Served as its contract interfaces (I...Grpc, or those naming the IPC markers) and as itself; the server finds
        // the contracts from these registrations. Other interfaces (e.g. MediatR handlers) are left to their own modules.
        public static void RegisterGrpcServiceType<T>(this ContainerBuilder builder) where T : class, IGrpcServiceBuilder
        {
            var services = typeof(T).GetInterfaces()
                .Where(i => typeof(IGrpcServiceBuilder).IsAssignableFrom(i) || i.Name.EndsWith("Grpc", StringComparison.Ordinal))
                .ToArray();
            builder.RegisterType<T>().AsSelf().As(services).SingleInstance();
        }

        public static void BuildIpcServer(this ContainerBuilder builder, string pipePath, string pipeSecurity, string serviceName)
        {
            builder.Register(c => new IpcServer(c.Resolve<ILifetimeScope>(), pipePath)).AsSelf().SingleInstance();
        }
    }
}
