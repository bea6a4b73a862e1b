/*
 * Callback contract receiving notifications of VPN errors and VPN state changes.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.VpnProxy;

namespace LorbeRel.ServiceProxy.Vpn
{
    public interface IVpnServiceCallbackGrpc
    {
        Task VpnErrorOccurred(VpnErrorOccurredArgsProxy args);
        Task OnVpnStateChanged(VpnStateChangedArgsProxy args);
    }
}
