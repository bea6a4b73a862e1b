// Stand-in for the analytics library: logs the device context it would attach to events.
using System;
using System.Runtime.InteropServices;
using LibMoose.Core;
using LibMoose.LorbeRelApp.Interfaces;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LibMoose.LorbeRelApp
{
    public class LorbeRelAppDeviceContextSetter : ILorbeRelAppDeviceContextSetter
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public void Set()
        {
            _log.Info($"LibMoose device context: fingerprint {DevicePropertiesGetter.DeviceFingerPrint()}, os {RuntimeInformation.OSDescription}, arch {RuntimeInformation.OSArchitecture}, locale {Environment.GetEnvironmentVariable("LANG")}");
        }
    }
}
