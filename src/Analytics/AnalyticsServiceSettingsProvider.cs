/*
 * Supplies the analytics settings. The database path sits under the machine-wide application data
 * folder and is fixed at construction. The production flag is constant, and the device fingerprint
 * and anonymous-data consent are fetched again on every read.
 */
using System;
using System.IO;
using LibMoose.Core;
using LorbeRel.Core.Interfaces.Settings.Analytics;
using LorbeRel.Service.Settings;

namespace LorbeRel.Service.Analytics
{
    public class AnalyticsServiceSettingsProvider : IAnalyticsServiceSettingsProvider
    {
        private readonly ISettingsManager _settingsManager;
        private readonly string _baseServiceAnalyticsDirectory;
        private const string WentebergDbName = "LorbeRel";

        public AnalyticsServiceSettingsProvider(ISettingsManager settingsManager)
        {
            _settingsManager = settingsManager;
            // CommonApplicationData is shared by all users, so the path does not depend on the
            // account the service runs under.
            var baseWindowsAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _baseServiceAnalyticsDirectory = Path.Combine(baseWindowsAppData, WentebergDbName);
        }

        public bool IsProd => true;
        /// <summary>
        /// With the data folder at C:\ProgramData this is C:\ProgramData\LorbeRel\LorbeRel.db.
        /// </summary>
        public string AnalyticsServiceDatabasePath => Path.Combine(_baseServiceAnalyticsDirectory, "LorbeRel.db");
        /// <summary>
        /// These properties are expression-bodied, so nothing is cached: a consent change made
        /// through the settings manager shows up on the next read.
        /// </summary>
        public string Fingerprint => DevicePropertiesGetter.DeviceFingerPrint();
        public bool CanSendAnonymousData => _settingsManager.GetCanSendAnonymousData();
    }
}
