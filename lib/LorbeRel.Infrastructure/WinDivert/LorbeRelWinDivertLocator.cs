using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Infrastructure.WinDivert
{
    public class LorbeRelWinDivertLocator : ILorbeRelWinDivertLocator
    {
        private const string WinDivertServiceName = "WinDivert";
        private const string ServicesKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";

        // The driver counts as ours when its image lies in the service's install directory.
        public WinDivertType Detect()
        {
            var installed = GetInstalledWinDivert();
            if (installed.IsEmpty)
            {
                return WinDivertType.None;
            }

            var imagePath = NormalizePath(installed.ImagePath);
            var installDirectory = NormalizePath(GetInstallDirectory());
            return !string.IsNullOrEmpty(imagePath) && imagePath.StartsWith(installDirectory, StringComparison.OrdinalIgnoreCase)
                ? WinDivertType.Melranex
                : WinDivertType.Other;
        }

        public ServiceDescriptor GetInstalledWinDivert()
        {
            var service = ServiceController.GetServices()
                .FirstOrDefault(s => string.Equals(s.ServiceName, WinDivertServiceName, StringComparison.OrdinalIgnoreCase));
            if (service == null)
            {
                return new ServiceDescriptor();
            }

            return new ServiceDescriptor
            {
                ServiceName = service.ServiceName,
                ImagePath = Registry.GetValue(ServicesKey + service.ServiceName, "ImagePath", null) as string
            };
        }

        public string GetInstallDirectory()
        {
            return AppContext.BaseDirectory;
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            path = path.Trim().Trim('"');
            // Driver image paths may carry the NT prefix.
            if (path.StartsWith(@"\??\", StringComparison.Ordinal))
            {
                path = path.Substring(4);
            }

            return Path.TrimEndingDirectorySeparator(path);
        }
    }
}
