// Stand-in for the logging library's logger interface (implemented over NLog in LogProvider).
using System;

namespace Melranex.Logging.Abstractions
{
    public interface ILog
    {
        void Debug(string message);

        void Debug(string messageTemplate, params object[] args);

        void Info(string message);

        void Info(string messageTemplate, params object[] args);

        void Warn(string message);

        void Warn(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);

        void Log(LogLevel level, string message);
    }
}
