/*
 * Closes stale TCP connections when the VPN state changes. After Protected, it kills connections
 * on the main adapter's IPv4 address, but only when the internet kill switch or split tunneling is
 * on. After Disconnected, it kills leftover connections on the exit-node adapter. Other states do
 * nothing. Each kill call's returned task is passed to SafeIgnore rather than awaited.
 */
using LorbeRel.Core.Interfaces.Network;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.Infrastructure.Connectivity;
using LorbeRel.Service.NetworkAdapter;
using LorbeRel.Service.Settings;
using LorbeRel.Shared;
using Liberation.Vpn.VPN;

namespace LorbeRel.Service.TcpConnectionsKiller;

public class TcpConnectionKillerFacadeManager : ITcpConnectionKillerFacadeManager
{
    private readonly ITcpConnectionKillerFacade _tcpConnectionKillerFacade;
    private readonly INetworkAdapterInformationService _networkAdapterInformationService;
    private readonly IMainNetworkAdapterInformationRepository _mainNetworkAdapterInformationRepository;
    private readonly ISettingsManager _settings;

    public TcpConnectionKillerFacadeManager(ITcpConnectionKillerFacade tcpConnectionKillerFacade,
        INetworkAdapterInformationService networkAdapterInformationService,
        IMainNetworkAdapterInformationRepository mainNetworkAdapterInformationRepository, ISettingsManager settings)
    {
        _tcpConnectionKillerFacade = tcpConnectionKillerFacade;
        _networkAdapterInformationService = networkAdapterInformationService;
        _mainNetworkAdapterInformationRepository = mainNetworkAdapterInformationRepository;
        _settings = settings;
    }

    public void HandleTcpKiller(VpnState state)
    {
        switch (state)
        {
            case VpnState.Disconnected:
                KillExitNodeTcpConnections();
                break;
            case VpnState.Protected:
                KillMainAdapterTcpConnections();
                break;
        }
    }

    private void KillMainAdapterTcpConnections()
    {
        // Null when no main adapter is known. Nothing is killed in that case.
        var networkAdapterInformation = _mainNetworkAdapterInformationRepository.GetAndUpdateMainNetworkAdapterInformation();
        if (networkAdapterInformation is null)
        {
            return;
        }

        var isInternetKsEnabled = _settings.GetInternetKillSwitchSettings().IsEnabled;
        var isSplitTunnelingEnabled = _settings.GetSplitTunnelingSettings().ServiceSplitTunnelingMode != ServiceSplitTunnelingMode.Off;
        // Either setting alone triggers the kill. With both off, existing main-adapter connections
        // are left as they are.
        if (isInternetKsEnabled || isSplitTunnelingEnabled)
        {
            _tcpConnectionKillerFacade.KillMainAdapterTcpConnections(networkAdapterInformation.Ipv4Address)
                .SafeIgnore();
        }
    }

    private void KillExitNodeTcpConnections()
    {
        // The adapter is looked up fresh on each disconnect. A null result skips the kill.
        var networkAdapterInformation =
            _networkAdapterInformationService.GetNordlynxNetworkAdapterInformation();

        if (networkAdapterInformation is null)
        {
            return;
        }
        _tcpConnectionKillerFacade.KillLeftoverExitNodeTcpConnections(networkAdapterInformation.Ipv4Address)
            .SafeIgnore();
    }
}
