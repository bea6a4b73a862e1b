// Stand-in for the configuration library: instance access to SandboxAssembliesCache.
using System;

namespace Liberation.Configuration
{
    public class SandboxAssembliesCacheProvider : ISandboxAssembliesCacheProvider
    {
        public string ExecutablePath => SandboxAssembliesCache.ExecutablePath;

        public string EntryAssemblyDirectory() => SandboxAssembliesCache.EntryAssemblyDirectory();

        public string EntryAssemblyVersion() => SandboxAssembliesCache.EntryAssemblyVersionObject().ToString();

        public Version EntryAssemblyVersionObject() => SandboxAssembliesCache.EntryAssemblyVersionObject();
    }
}
