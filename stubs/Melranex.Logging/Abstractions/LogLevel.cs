// Stand-in for the logging library's level enum; the order matches NLog's level ordinals.
namespace Melranex.Logging.Abstractions
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
