// Stand-in for the configuration library: where the running service's executable and assembly are.
using System;

namespace Liberation.Configuration
{
    public interface ISandboxAssembliesCacheProvider
    {
        string ExecutablePath { get; }

        string EntryAssemblyDirectory();

        string EntryAssemblyVersion();

        Version EntryAssemblyVersionObject();
    }
}
