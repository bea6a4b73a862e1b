/*
 * Gathers Windows diagnostics for meshnet and serves them over gRPC as one MeshnetDebugStats: the
 * RemoteAccess service state, the WinDivert driver image path and whether IpEnableRouter equals 1.
 * Each probe is an independent static helper with no shared state, and ServiceValues just
 * delegates to GetServiceValues.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using Microsoft.Win32;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Interfaces.Meshnet;
using LorbeRel.Core.Models.Meshnet;
using LorbeRel.Service.HealthCheck;

namespace LorbeRel.Service.Meshnet;

public class MeshnetGetDebugStatsGrpc : IGrpcService<IMeshnetGetDebugStatsGrpc>, IGrpcServiceBuilder, IMeshnetGetDebugStatsGrpc
{
    private const string WindowsRoutingService = "RemoteAccess";
    private const string RoutingRegistryKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters";
    private const string RoutingRegistryValue = "IpEnableRouter";
    private const string WinDivertDriverPathKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\WinDivert";
    private const string WinDivertDriverPathValue = "ImagePath";

    public Task<MeshnetDebugStats> ServiceValues()
    {
        return GetServiceValues();
    }

    private async Task<MeshnetDebugStats> GetServiceValues()
    {
        return new MeshnetDebugStats
        {
            ServiceState = GetServiceState(WindowsRoutingService),
            WinDivertInstallPath = GetWinDivertDriverRegistryPath(),
            IsIpEnabled = IsIpRoutingRegistrySet(),
            IsMeshnetFcEnabled = true
        };
    }

    private static bool IsIpRoutingRegistrySet()
    {
        try
        {
            // GetValue yields the default 0 when the value is absent but null when the key itself
            // is absent; the int cast then throws, as it does for a non-integer value, and the
            // catch turns both cases into false.
            return (int)Registry.GetValue(RoutingRegistryKey, RoutingRegistryValue, 0) == 1;
        }
        catch
        {
            return false;
        } 
    }

    private static string GetWinDivertDriverRegistryPath()
    {
        // Unlike the routing check this has no catch: a missing value gives an empty string, while
        // a missing key gives null, which the string cast passes through.
        return (string)Registry.GetValue(WinDivertDriverPathKey, WinDivertDriverPathValue, string.Empty);
    }

    private static string GetServiceState(string serviceName)
    {
        // Status throws if the service is not installed; that is reported as NotFound.
        using var service = new ServiceController { ServiceName = serviceName };
        try
        {
            return service.Status.ToString();
        }
        catch (InvalidOperationException)
        {
            return ServiceState.NotFound.ToString();
        }
    }
}
