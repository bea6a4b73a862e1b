// Stand-in for the logging library's file rule: logger name pattern, minimum level and file path template (NLog layout, e.g. ${shortdate}).
using Melranex.Logging.Abstractions;

namespace Melranex.Logging
{
    public class LogRule
    {
        public LogRule(string loggerNamePattern, LogLevel minLevel, string filePath, bool isQa, bool final = false)
        {
            LoggerNamePattern = loggerNamePattern;
            MinLevel = minLevel;
            FilePath = filePath;
            IsQa = isQa;
            Final = final;
        }

        public string LoggerNamePattern { get; }

        public LogLevel MinLevel { get; }

        public string FilePath { get; }

        public bool IsQa { get; }

        public bool Final { get; }
    }
}
