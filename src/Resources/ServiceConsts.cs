/*
 * Exposes the crash reporting API key from the resource constants as a static value.
 */
using LorbeRel.Resources.Properties;

namespace LorbeRel.Service.Resources;

public static class ServiceConsts
{
    public static readonly string CrashReportingApiKey = ConstResources.CrashReportingApiKey;
}
