/*
 * Wires the crash-reporting pipeline into the container. Shared singleton services cover settings,
 * limiting, counting, the reporting client and the hub, while crash resolution and message
 * sanitizing are registered as transient helpers.
 */
using Autofac;
using Liberation.OS.Hardware;
using LorbeRel.Core.Interfaces;
using LorbeRel.Core.Interfaces.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Infrastructure.CrashReporting;
using LorbeRel.Infrastructure.SelfHealing;
using LorbeRel.Service.Logging;
using LorbeRel.Service.Settings.ErrorHandler;
using LorbeRel.Shared.Extensions.Autofac;

namespace LorbeRel.Service.Application.Modules
{
    internal class CrashReportingModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // As singletons, the limiter, counter, client and hub are each shared by every
            // consumer. Any state they hold therefore lives for the whole process, not for a
            // single report.
            builder.Singletons()
                .Add<MemoryInfoRetriever, IMemoryInfoRetriever>()
                .Add<ServiceCrashReporter, IMandatoryAdditionalInfoProvider>()
                .Add<ServiceRecentInteractionsProvider, IRecentInteractionsProvider>(null, true)
                .Add<ServiceErrorHandlerSettings, IErrorHandlerSettings>()
                .Add<BugsnagCrashReportingLimiter, ICrashReportingLimiter>()
                .Add<BugsnagCrashCounter, ICrashCounter>()
                .Add<BugsnagCrashReporting, ICrashReportingClient>(null, true)
                .Add<CrashReportingHub, ICrashReporting>();
            // Transient registrations give each resolution a new resolver and a new sanitizer
            // instance.
            builder.Transients()
                .Add<CrashResolver, ICrashResolver>()
                .Add<ExceptionMessageSanitizer, IExceptionMessageSanitizer>();
        }
    }
}
