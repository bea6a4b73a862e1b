/*
 * Exposes split-tunneling control over gRPC. Incoming proxy settings are mapped to the service
 * model and passed on together with the calling client app path. Status queries are answered
 * straight from the split-tunneling service. Both calls do their work synchronously and then
 * return completed tasks.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.SplitTunneling;
using LorbeRel.ServiceProxy.SplitTunneling;
using LorbeRel.Service.VpnService;

namespace LorbeRel.Service.SplitTunneling;

#pragma warning disable S4094
[GrpcService(typeof(ISplitTunnelingGrpc))]
public sealed class SplitTunnelingGrpc : ISplitTunnelingGrpc
#pragma warning restore S4094
{
    private readonly ISplitTunnelingService _splitTunnelingService;
    private readonly ProxyContractsMapper _mapper;

    public SplitTunnelingGrpc(ISplitTunnelingService splitTunnelingService, ProxyContractsMapper mapper)
    {
        _splitTunnelingService = splitTunnelingService;
        _mapper = mapper;
    }

    public async Task SetSplitTunnelingSettings(SplitTunnelingSettingsProxy settings)
    {
        // The client app path is read from the proxy object itself, not from the mapped settings,
        // and goes to the service as a separate argument.
        _splitTunnelingService.SetSplitTunnelingSettings(_mapper.Map(settings),
            settings.CurrentRunningClientApp);
        await Task.CompletedTask;
    }

    public async Task<SplitTunnelingStatus> GetSplitTunnelingStatus()
    {
        return await Task.FromResult(_splitTunnelingService.GetSplitTunnelingStatus());
    }
}
