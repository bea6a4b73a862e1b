using System.Threading.Tasks;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Core.Vpn;

namespace LorbeRel.Core.Interfaces.Vpn
{
    public interface IVpnConfig
    {
        string AdapterDescription { get; }

        string AdapterName { get; }

        VpnTechnology VpnTechnology { get; }

        Task<string> Build(VpnConnectionProxy connection, MeshnetState meshnetState = MeshnetState.Disconnected);
    }
}
