using System;
using System.Threading.Tasks;

namespace LorbeRel.Core.Interfaces.ErrorHandling
{
    public interface ICrashReporting
    {
        Task SendException(Exception exception, bool isEnableCrashSystem = false, bool isEnableBreadcrumbs = false,
            bool includeSystemDiagnostics = false, bool includeLogFileContents = false);
    }
}
