/*
 * Lists the split tunneling modes: Off (the zero default), Exclude and BypassVpn.
 */
namespace LorbeRel.Core.SplitTunneling
{
    public enum ServiceSplitTunnelingMode
    {
        Off,
        Exclude,
        BypassVpn
    }
}
