/*
 * SendException writes one error entry that records the four flags and the exception's type name,
 * attaches the exception itself, and returns a task that has already completed.
 */
using System;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.ErrorHandling;

namespace LorbeRel.Infrastructure.CrashReporting
{
    // Crash reports are logged only; nothing is uploaded.
    public class CrashReportingHub : ICrashReporting
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public Task SendException(Exception exception, bool isEnableCrashSystem = false, bool isEnableBreadcrumbs = false,
            bool includeSystemDiagnostics = false, bool includeLogFileContents = false)
        {
            // A null exception does not throw here: the ?. yields null, which the interpolation
            // prints as an empty type name.
            _log.Error($"Crash report (crash system: {isEnableCrashSystem}, breadcrumbs: {isEnableBreadcrumbs}, " +
                $"system diagnostics: {includeSystemDiagnostics}, log contents: {includeLogFileContents}): {exception?.GetType().Name}", exception);
            return Task.CompletedTask;
        }
    }
}
