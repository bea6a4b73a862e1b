/*
 * Reads remote configuration values through the config manager and turns them into typed settings:
 * the exception lists to ignore, the crash-reporting timeout and threshold count, and the
 * analytics endpoint. Each getter has its own fallback when the key is blank or cannot be parsed.
 * The fallback is an empty array, a default list, a constant or the literal 1, depending on the
 * getter. No state is shared between getters apart from the default ignore list captured at
 * construction.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LorbeRel.Core.Common;
using LorbeRel.Core.Errors;
using LorbeRel.Service.RemoteConfig;

namespace LorbeRel.Service.Settings;

public class RemoteConfigSettings : IRemoteConfigSettings
{
    private readonly IConfigManager _configManager;
    /// <summary>
    /// Returned by the Bugsnag getter when its key is blank or its JSON fails to parse. It is read
    /// once in the constructor and reused afterwards.
    /// </summary>
    private readonly KnownExceptions[] _ignoredExceptionsDefault;

    public RemoteConfigSettings(IConfigManager configManager)
    {
        _configManager = configManager;
        _ignoredExceptionsDefault = KnownExceptionsExtensions.DefaultIgnoredExceptions;
    }

    public async Task<KnownExceptions[]> GetLibMooseIgnoredExceptions()
    {
        // Starts empty, so a blank value and a JSON failure both yield an empty array rather than
        // any default list.
        var exceptionList = Array.Empty<KnownExceptions>();
        var exceptionListString = await _configManager.GetValue("ErrorsToIgnoreLibMoose", Consts.LibMooseIgnoredExceptions);

        if (!string.IsNullOrWhiteSpace(exceptionListString))
        {
            try
            {
                // Expects a JSON array of KnownExceptions values. Any deserialization error is
                // swallowed below, and the empty array is returned.
                exceptionList = JsonConvert.DeserializeObject<KnownExceptions[]>(exceptionListString);
            }
            catch
            {
                // ignored
            }
        }

        return exceptionList;
    }

    public async Task<KnownExceptions[]> GetBugsnagIgnoredExceptions()
    {
        // The fallback here is the default ignore list, not an empty array. An exception from
        // GetValue itself is outside the try and reaches the caller.
        var exceptionsString = await _configManager.GetValue("ErrorsToIgnoreBugsnag", string.Empty);
        if (string.IsNullOrWhiteSpace(exceptionsString))
        {
            return _ignoredExceptionsDefault;
        }

        try
        {
            return JsonConvert.DeserializeObject<KnownExceptions[]>(exceptionsString);
        }
        catch
        {
            return _ignoredExceptionsDefault;
        }
    }

    public async Task<TimeSpan> GetBugsnagCrashReportingTimeout()
    {
        var defaultTimespan = Consts.BugsnagCrashReportingDefaultTimeout;
        try
        {
            var timeSpanStr = await _configManager.GetValue("bugsnagCrashReportingTimeout", string.Empty);
            // TimeSpan.TryParse accepts text such as "00:00:30" for 30 seconds. Empty or
            // unparsable text falls through to the default.
            if (TimeSpan.TryParse(timeSpanStr, out var timeSpan))
            {
                return timeSpan;
            }
        }
        catch
        {
            // ignored
        }

        return defaultTimespan;
    }

    public async Task<int> GetBugsnagCrashReportingThresholdCount()
    {
        var defaultCount = 1;
        try
        {
            var countStr = await _configManager.GetValue("bugsnagCrashReportingThresholdCount", string.Empty);
            // Any integer is accepted as is, including zero or negatives. "5" gives 5, while "" or
            // "abc" gives the default of 1.
            if (int.TryParse(countStr, out var count))
            {
                return count;
            }
        }
        catch
        {
            // ignored
        }

        return defaultCount;
    }

    public async Task<string> GetApplyticsUrl()
    {
        var defaultUrl = Consts.ApplyticsUrl;
        try
        {
            // The default is passed to GetValue as the fallback and is also returned if the lookup
            // throws.
            return await _configManager.GetValue("analytics_endpoint", defaultUrl);
        }
        catch
        {
            return defaultUrl;
        }
    }
}
