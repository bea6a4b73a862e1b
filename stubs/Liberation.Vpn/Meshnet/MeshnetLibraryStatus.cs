// Stand-in for the libtelio meshnet call results and meshnet state.
namespace Liberation.Vpn.Meshnet
{
    public enum MeshnetLibraryStatus
    {
        Enabled,
        Failed
    }

    public enum MeshnetLibraryState
    {
        Disabled,
        Disconnected,
        Connected
    }
}
