// Stand-in for the OS helpers' registry writer: writes into the registry stand-in (Microsoft.Win32.Registry) and logs.
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.OS.WindowsRegistry
{
    public class WindowsRegistryManager : IRegistryManager
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public void SetLocalMachineRegistryValue(string keyPath, string valueName, object value)
        {
            _log.Info($"SetLocalMachineRegistryValue({keyPath}, {valueName}, {value})");
            Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + keyPath, valueName, value);
        }
    }
}
