/*
 * Entry points for fluent Autofac registration: Singletons and Transients each return a new helper
 * whose registrations are shared or created per resolve, and Modules returns a helper for adding
 * modules.
 */
using Autofac;

namespace LorbeRel.Shared.Extensions.Autofac
{
    public static class ContainerBuilderRegistrationExtensions
    {
        public static RegistrationHelper Singletons(this ContainerBuilder builder)
        {
            return new RegistrationHelper(builder, true);
        }

        public static RegistrationHelper Transients(this ContainerBuilder builder)
        {
            return new RegistrationHelper(builder, false);
        }

        public static ModuleRegistrationHelper Modules(this ContainerBuilder builder)
        {
            return new ModuleRegistrationHelper(builder);
        }
    }
}
