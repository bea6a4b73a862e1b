namespace LorbeRel.Core.Interfaces.Settings.Analytics
{
    public interface IAnalyticsServiceSettingsProvider
    {
        bool IsProd { get; }

        string AnalyticsServiceDatabasePath { get; }

        string Fingerprint { get; }

        bool CanSendAnonymousData { get; }
    }
}
