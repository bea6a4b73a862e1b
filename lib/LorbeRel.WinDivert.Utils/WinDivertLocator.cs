/*
 * Finds the WinDivert service by matching names in the service list without regard to case, then
 * reads its ImagePath from the service's registry key. When nothing matches it returns an empty
 * descriptor, which callers test through IsEmpty.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.WinDivert.Utils.Interfaces;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.WinDivert.Utils
{
    public class WinDivertLocator : IWinDivertLocator
    {
        public const string ServiceName = "WinDivert";
        private const string ServiceRegistryKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\" + ServiceName;

        private static readonly ILog _logger = LogProvider.GetCurrentClassLogger();

        public ServiceDescriptor GetInstalledWinDivert()
        {
            var service = ServiceController.GetServices()
                .FirstOrDefault(s => s.ServiceName.Equals(ServiceName, StringComparison.OrdinalIgnoreCase));
            if (service == null)
            {
                _logger.Info("No WinDivert service installed");
                return new ServiceDescriptor();
            }

            // Registry.GetValue gives null when the key is absent and the default when the value
            // is absent. The as cast also turns any non-string value into an empty string.
            var imagePath = Registry.GetValue(ServiceRegistryKey, "ImagePath", string.Empty) as string ?? string.Empty;
            _logger.Info($"WinDivert service {service.ServiceName} installed, image path '{imagePath}'");
            return new ServiceDescriptor { ServiceName = service.ServiceName, ImagePath = imagePath };
        }
    }
}
