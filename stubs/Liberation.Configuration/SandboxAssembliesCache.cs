// Stand-in for the configuration library: location and version of the running service (its one assembly).
using System;
using System.IO;

namespace Liberation.Configuration
{
    public static class SandboxAssembliesCache
    {
        public static string ExecutablePath => Environment.ProcessPath;

        public static string EntryAssemblyDirectory()
        {
            return Path.GetDirectoryName(typeof(SandboxAssembliesCache).Assembly.Location) ?? AppContext.BaseDirectory;
        }

        public static Version EntryAssemblyVersionObject()
        {
            return typeof(SandboxAssembliesCache).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
        }
    }
}
