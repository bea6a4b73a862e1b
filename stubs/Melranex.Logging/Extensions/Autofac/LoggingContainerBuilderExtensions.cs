// Stand-in for the logging library's Autofac integration: makes ILog resolvable.
using Autofac;
using Melranex.Logging.Abstractions;

namespace Melranex.Logging.Extensions.Autofac
{
    public static class LoggingContainerBuilderExtensions
    {
        public static void AddLogging(this ContainerBuilder builder)
        {
            builder.Register(_ => LogProvider.GetLogger("LorbeRel.Service")).As<ILog>().SingleInstance();
        }
    }
}
