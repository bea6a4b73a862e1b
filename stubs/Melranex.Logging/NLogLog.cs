// Stand-in for the logging library's logger: forwards every call to an NLog logger.
using System;
using Melranex.Logging.Abstractions;
using NLog;

namespace Melranex.Logging
{
    internal class NLogLog : ILog
    {
        private readonly Logger _logger;

        public NLogLog(Logger logger)
        {
            _logger = logger;
        }

        public void Debug(string message) => _logger.Debug(message);

        public void Debug(string messageTemplate, params object[] args) => _logger.Debug(messageTemplate, args);

        public void Info(string message) => _logger.Info(message);

        public void Info(string messageTemplate, params object[] args) => _logger.Info(messageTemplate, args);

        public void Warn(string message) => _logger.Warn(message);

        public void Warn(string message, Exception exception) => _logger.Warn(exception, message);

        public void Error(string message) => _logger.Error(message);

        public void Error(string message, Exception exception) => _logger.Error(exception, message);

        public void Log(Abstractions.LogLevel level, string message) => _logger.Log(LogLevelMap.ToNLog(level), message);
    }

    internal static class LogLevelMap
    {
        public static NLog.LogLevel ToNLog(Abstractions.LogLevel level) => NLog.LogLevel.FromOrdinal((int)level);
    }
}
