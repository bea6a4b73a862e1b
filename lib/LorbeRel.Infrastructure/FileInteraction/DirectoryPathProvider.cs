/*
 * Gives the product folder under the common application data folder, and a per-version service
 * folder below it. Every getter creates the directory before returning it, so callers always
 * receive an existing path; for a folder that already exists, CreateDirectory does nothing.
 */
using System;
using System.IO;
using LorbeRel.Core.Interfaces.FileInteraction;

namespace LorbeRel.Infrastructure.FileInteraction
{
    public class DirectoryPathProvider : IDirectoryPathProvider
    {
        private const string ProductFolder = "LorbeRel";
        private const string ServiceFolder = "Service";

        public string GetProgramDataPath()
        {
            return Ensure(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductFolder));
        }

        public string GetServiceVersionPath()
        {
            var version = typeof(DirectoryPathProvider).Assembly.GetName().Version?.ToString() ?? "0.0.0.0";
            return Ensure(Path.Combine(GetProgramDataPath(), ServiceFolder, version));
        }

        private static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
