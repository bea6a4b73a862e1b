/*
 * Wraps an Autofac ContainerBuilder so components can be registered in a chain with one lifetime
 * chosen at construction. Each Add overload creates a registration, sets its self or service
 * exposure and passes it to Apply, which adds interface exposure, an optional name,
 * auto-activation and the lifetime. AddInstance skips Apply.
 */
using System;
using Autofac;
using Autofac.Builder;

namespace LorbeRel.Shared.Extensions.Autofac
{
    // Flags: asImplementedInterfaces = also serve every interface the class implements;
    // asSelf = also serve the concrete class; autoActivate = create the component when the
    // container is built. A class registered without a service type and without interfaces
    // serves itself.
    public class RegistrationHelper
    {
        private readonly ContainerBuilder _builder;
        /// <summary>
        /// True makes every registration that goes through Apply SingleInstance; false makes it
        /// InstancePerDependency. AddInstance registrations do not use it.
        /// </summary>
        private readonly bool _singleInstance;

        public RegistrationHelper(ContainerBuilder builder, bool singleInstance)
        {
            _builder = builder;
            _singleInstance = singleInstance;
        }

        public RegistrationHelper Add<TImplementation>(bool asImplementedInterfaces = false, bool asSelf = false)
            where TImplementation : class
        {
            // Forwards with a null name, so the registration is not keyed and not auto-activated.
            return Add<TImplementation>(null, asImplementedInterfaces, asSelf);
        }

        // The name comes first and has no default so that Add<T>() and Add<T>(true) bind to the short form.
        public RegistrationHelper Add<TImplementation>(string name, bool asImplementedInterfaces = false, bool asSelf = false, bool autoActivate = false)
            where TImplementation : class
        {
            var registration = _builder.RegisterType<TImplementation>();
            // Exposes the concrete type unless only interfaces are asked for: Add<T>() serves T,
            // Add<T>(true) serves only T's interfaces, Add<T>(true, true) serves both.
            if (asSelf || !asImplementedInterfaces)
            {
                registration.AsSelf();
            }

            return Apply(registration, asImplementedInterfaces, autoActivate, name);
        }

        public RegistrationHelper Add<TImplementation, TService>(bool asImplementedInterfaces = false, bool asSelf = false)
            where TImplementation : class, TService
            where TService : class
        {
            return Add<TImplementation, TService>(null, asImplementedInterfaces, asSelf);
        }

        public RegistrationHelper Add<TImplementation, TService>(string name, bool asImplementedInterfaces = false, bool asSelf = false, bool autoActivate = false)
            where TImplementation : class, TService
            where TService : class
        {
            // Always served as TService; the concrete type is added only with asSelf, even when
            // asImplementedInterfaces is false.
            var registration = _builder.RegisterType<TImplementation>().As<TService>();
            if (asSelf)
            {
                registration.AsSelf();
            }

            return Apply(registration, asImplementedInterfaces, autoActivate, name);
        }

        public RegistrationHelper AddContext<TService>(Func<IComponentContext, TService> factory, bool asImplementedInterfaces = false, bool asSelf = false, bool autoActivate = false, string name = null)
            where TService : class
        {
            // For a factory the only known type is TService, so "self" and the service are the same.
            var registration = _builder.Register(factory).As<TService>();
            return Apply(registration, asImplementedInterfaces, autoActivate, name);
        }

        public RegistrationHelper AddInstance<TService>(TService instance) where TService : class
        {
            // Served only as TService; no name, auto-activation or lifetime flag applies to it.
            _builder.RegisterInstance(instance).As<TService>();
            return this;
        }

        /// <summary>
        /// Shared final step for every registration from a type or a factory; it returns the helper
        /// so calls chain.
        /// </summary>
        private RegistrationHelper Apply<TLimit, TActivatorData>(
            IRegistrationBuilder<TLimit, TActivatorData, SingleRegistrationStyle> registration,
            bool asImplementedInterfaces,
            bool autoActivate,
            string name)
            where TActivatorData : IConcreteActivatorData
        {
            if (asImplementedInterfaces)
            {
                registration.AsImplementedInterfaces();
            }

            if (name != null)
            {
                // The keyed service type is TLimit, which for Add<TImplementation, TService> is
                // the implementation type, not TService, so resolving by name must ask for that
                // type.
                registration.Named<TLimit>(name);
            }

            if (autoActivate)
            {
                // One instance is built when the container is built; for transients, later
                // resolves still create new ones.
                registration.AutoActivate();
            }

            if (_singleInstance)
            {
                registration.SingleInstance();
            }
            else
            {
                registration.InstancePerDependency();
            }

            return this;
        }
    }
}
