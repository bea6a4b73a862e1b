/*
 * Fluent wrapper that registers Autofac modules by type on a container builder and returns itself,
 * so calls chain.
 */
using Autofac;

namespace LorbeRel.Shared.Extensions.Autofac
{
    public class ModuleRegistrationHelper
    {
        private readonly ContainerBuilder _builder;

        public ModuleRegistrationHelper(ContainerBuilder builder)
        {
            _builder = builder;
        }

        public ModuleRegistrationHelper Add<TModule>() where TModule : Module, new()
        {
            // The module's constructor runs, and its Load is called when the container is built.
            _builder.RegisterModule<TModule>();
            return this;
        }
    }
}
