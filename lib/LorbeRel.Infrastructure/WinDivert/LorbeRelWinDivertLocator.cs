/*
 * Decides whether the installed WinDivert driver belongs to this product by comparing its image
 * path with the product's install directory. Detect takes the driver descriptor from the injected
 * locator and the directory from the injected detector, normalizes both paths and makes a
 * case-insensitive prefix check.
 */
using System;
using System.IO;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.WinDivert.Utils.Interfaces;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Infrastructure.WinDivert
{
    public class LorbeRelWinDivertLocator : ILorbeRelWinDivertLocator
    {
        private readonly IWinDivertLocator _winDivertLocator;
        private readonly ILorbeRelDirectoryDetector _directoryDetector;

        public LorbeRelWinDivertLocator(IWinDivertLocator winDivertLocator, ILorbeRelDirectoryDetector directoryDetector)
        {
            _winDivertLocator = winDivertLocator;
            _directoryDetector = directoryDetector;
        }

        // The driver counts as ours when its image lies in the product's install directory.
        public WinDivertType Detect()
        {
            var installed = GetInstalledWinDivert();
            // An empty descriptor means no driver is installed, so no path comparison is made.
            if (installed.IsEmpty)
            {
                return WinDivertType.None;
            }

            var imagePath = NormalizePath(installed.ImagePath);
            // The appended separator keeps a sibling folder from matching: C:\App2\x.sys does not
            // start with C:\App\.
            var installDirectory = NormalizePath(GetInstallDirectory()) + Path.DirectorySeparatorChar;
            // Windows paths are case-insensitive, so C:\APP\x.sys still counts as inside C:\App\.
            return imagePath.StartsWith(installDirectory, StringComparison.OrdinalIgnoreCase)
                ? WinDivertType.Melranex
                : WinDivertType.Other;
        }

        public ServiceDescriptor GetInstalledWinDivert()
        {
            return _winDivertLocator.GetInstalledWinDivert();
        }

        public string GetInstallDirectory()
        {
            return _directoryDetector.GetInstallDirectory();
        }

        private static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return string.Empty;
            }

            // Strips surrounding blanks and quotes, so "\"C:\App\x.sys\" " becomes C:\App\x.sys.
            path = path.Trim().Trim('"');
            // Driver image paths may carry the NT prefix.
            if (path.StartsWith(@"\??\", StringComparison.Ordinal))
            {
                // Four characters is the length of the \??\ prefix.
                path = path.Substring(4);
            }

            // Removing a trailing separator keeps the one appended in Detect from doubling:
            // C:\App\ becomes C:\App, then C:\App\.
            return Path.TrimEndingDirectorySeparator(path);
        }
    }
}
