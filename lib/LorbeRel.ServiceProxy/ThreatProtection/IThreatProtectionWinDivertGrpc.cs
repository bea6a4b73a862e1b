/*
 * Offers over IPC the same three WinDivert queries as the locator: driver classification,
 * installed driver descriptor and the product's install directory.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.WinDivert.Utils.Model;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.ThreatProtection
{
    public interface IThreatProtectionWinDivertGrpc : IGrpcServiceBuilder
    {
        Task<WinDivertType> DetectWinDivert();
        Task<ServiceDescriptor> GetInstalledWinDivert();
        Task<string> GetInstallDirectory();
    }
}
