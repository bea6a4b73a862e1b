/*
 * Lists split tunneling states; Enabled is the zero default value.
 */
namespace LorbeRel.Core.SplitTunneling
{
    public enum SplitTunnelingStatus
    {
        Enabled,
        DriverNotInstalled,
        ServiceIsNotRunning
    }
}
