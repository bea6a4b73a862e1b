/*
 * Gives ContainerBuilder a fluent way to register gRPC service types: GrpcServices() wraps the
 * builder in a small struct, and its Add<T> registers T and returns the struct so calls can chain.
 */
using Autofac;
using Melranex.Communication.Ipc.Annotations;
using Melranex.Communication.Ipc.Helpers;

namespace LorbeRel.Service.Application
{
    internal readonly struct GrpcServiceBuilder
    {
        private readonly ContainerBuilder _builder;

        public GrpcServiceBuilder(ContainerBuilder builder)
        {
            _builder = builder;
        }

        public GrpcServiceBuilder Add<T>() where T : class, IGrpcServiceBuilder
        {
            // Registration goes straight into the wrapped ContainerBuilder, so each struct copy
            // returned by Add still points at the same builder.
            _builder.RegisterGrpcServiceType<T>();

            return this;
        }
    }

    public static class GrpcServiceExtensions
    {
        internal static GrpcServiceBuilder GrpcServices(this ContainerBuilder builder) => new GrpcServiceBuilder(builder);
    }
}
