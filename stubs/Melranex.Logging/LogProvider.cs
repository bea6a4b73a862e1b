// Stand-in for the logging library's logger factory, over NLog; the in-memory log comes from LogConfigBuilder's memory target.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Melranex.Logging.Abstractions;
using NLog;
using NLog.Targets;

namespace Melranex.Logging
{
    public static class LogProvider
    {
        internal static MemoryTarget MemoryTarget { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILog GetCurrentClassLogger()
        {
            var type = new StackFrame(1, false).GetMethod()?.DeclaringType;

            // Lambdas and async methods run in compiler-generated nested types: name the class that wrote them.
            while (type?.DeclaringType != null && type.Name.Contains('<'))
            {
                type = type.DeclaringType;
            }

            return GetLogger(type?.FullName ?? "Unknown");
        }

        public static ILog GetLogger(string name) => new NLogLog(LogManager.GetLogger(name));

        public static IEnumerable<string> GetAppLoggingCache()
        {
            var target = MemoryTarget;
            if (target == null)
            {
                return Enumerable.Empty<string>();
            }

            return target.Logs.ToList();
        }
    }
}
