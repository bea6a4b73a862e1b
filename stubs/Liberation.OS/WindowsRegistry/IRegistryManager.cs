// Stand-in for the OS helpers' registry writer.
namespace Liberation.OS.WindowsRegistry
{
    public interface IRegistryManager
    {
        void SetLocalMachineRegistryValue(string keyPath, string valueName, object value);
    }
}
