// Stand-in for the OS helpers: machine information read from the registry stand-in.
namespace Liberation.OS
{
    public static class OSInfo
    {
        public static string GetMachineGUID()
        {
            return Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
        }
    }
}
