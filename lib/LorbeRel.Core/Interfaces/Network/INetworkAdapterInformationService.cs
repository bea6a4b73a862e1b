using LorbeRel.Core.Models.NetworkAdapter;

namespace LorbeRel.Core.Interfaces.Network
{
    public interface INetworkAdapterInformationService
    {
        NetworkAdapterInformation GetMainNetworkAdapterInformation();

        NetworkAdapterInformation GetVpnNetworkAdapterInformation();

        NetworkAdapterInformation GetNordlynxNetworkAdapterInformation();
    }
}
