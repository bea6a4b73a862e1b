// Stand-in for the logging library's configuration builder: builds an NLog configuration (file targets, memory target, unhandled exceptions).
using System;
using System.Collections.Generic;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Melranex.Logging
{
    public class LogConfigBuilder
    {
        private const string Layout = "${longdate}|${level:uppercase=true}|${logger}|${message:withexception=true}";
        private const string QaLayout = "${longdate}|${level:uppercase=true}|${threadid}|${logger}|${message:withexception=true}";

        private static bool _unhandledExceptionHooked;

        private readonly LoggingConfiguration _config = new LoggingConfiguration();
        private readonly Dictionary<string, FileTarget> _fileTargets = new Dictionary<string, FileTarget>();
        private MemoryTarget _memoryTarget;
        private bool _logUnhandledExceptions;

        public LogConfigBuilder EnableMemoryLogging()
        {
            _memoryTarget = new MemoryTarget("memory") { Layout = Layout, MaxLogsCount = 5000 };
            _config.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, _memoryTarget, "*");
            return this;
        }

        public LogConfigBuilder AddRule(LogRule rule)
        {
            if (!_fileTargets.TryGetValue(rule.FilePath, out var target))
            {
                target = new FileTarget("file" + _fileTargets.Count)
                {
                    FileName = rule.FilePath,
                    Layout = rule.IsQa ? QaLayout : Layout
                };
                _fileTargets[rule.FilePath] = target;
            }

            _config.AddRule(LogLevelMap.ToNLog(rule.MinLevel), NLog.LogLevel.Fatal, target, rule.LoggerNamePattern, rule.Final);
            return this;
        }

        public LogConfigBuilder AddUnhandledExceptionLogging()
        {
            _logUnhandledExceptions = true;
            return this;
        }

        public void Build()
        {
            LogManager.Configuration = _config;
            LogProvider.MemoryTarget = _memoryTarget;

            if (_logUnhandledExceptions && !_unhandledExceptionHooked)
            {
                _unhandledExceptionHooked = true;
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var logger = LogManager.GetLogger("UnhandledException");
            logger.Fatal(e.ExceptionObject as Exception, $"Unhandled exception (terminating: {e.IsTerminating})");
            LogManager.Flush();
        }
    }
}
