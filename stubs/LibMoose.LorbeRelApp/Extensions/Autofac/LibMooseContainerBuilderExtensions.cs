// Stand-in for the analytics library's Autofac registration.
using Autofac;
using LibMoose.LorbeRelApp.Interfaces;

namespace LibMoose.LorbeRelApp.Extensions.Autofac
{
    public static class LibMooseContainerBuilderExtensions
    {
        public static void AddLibMooseForLorbeRelApp(this ContainerBuilder builder)
        {
            builder.RegisterType<LorbeRelAppLoggingInit>().As<ILorbeRelAppLoggingInit>().SingleInstance();
            builder.RegisterType<LorbeRelAppDeviceContextSetter>().As<ILorbeRelAppDeviceContextSetter>().SingleInstance();
        }
    }
}
