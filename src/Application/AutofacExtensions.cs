/*
 * Adds two extensions for reflection-based Autofac registrations that supply constructor arguments
 * at activation time through a ResolvedParameter. One matches a parameter by name and fills it
 * with a named service resolved from the container. The other matches by type and fills it with a
 * fixed instance captured when the registration is built.
 */
using System;
using Autofac;
using Autofac.Builder;
using Autofac.Core;

namespace LorbeRel.Service.Application
{
    public static class AutofacExtensions
    {
        public static IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> WithResolvedParameter<TLimit, TReflectionActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> registration,
            string parameterName,
            Type namedServiceType,
            string namedService)
            where TReflectionActivatorData : ReflectionActivatorData
        {
            // Matches only the constructor parameter whose name equals parameterName exactly,
            // using case-sensitive string equality. On each activation the value is resolved as
            // namedServiceType under the name namedService, so activation fails if no service is
            // registered under that name.
            return registration.WithParameter(new ResolvedParameter(
                (pi, ctx) => pi.Name == parameterName,
                (pi, ctx) => ctx.ResolveNamed(namedService, namedServiceType)));
        }

        public static IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> WithResolvedParameterInstance<TLimit, TReflectionActivatorData, TStyle, TParameterType>(
            this IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> registration,
            TParameterType instance)
            where TReflectionActivatorData : ReflectionActivatorData
        {
            // Matches any parameter whose declared type can accept TParameterType. For example, a
            // parameter typed as an interface matches when TParameterType implements it. Every
            // matching parameter receives the same captured instance on every activation.
            return registration.WithParameter(new ResolvedParameter(
                (pi, ctx) => pi.ParameterType.IsAssignableFrom(typeof(TParameterType)),
                (pi, ctx) => instance));
        }
    }
}
