/*
 * Turns on temporary leak protection with extra whitelisted apps, and handles VPN state changes
 * for it.
 */
namespace LorbeRel.Service.Security
{
    public interface ITemporaryLeakProtectionService
    {
        void TemporaryLeakProtectionVpnStateHandler(Liberation.Vpn.VPN.VpnState vpnState);
        void EnableTemporaryLeakProtection(string[] additionalWhitelistedApps);
    }
}
