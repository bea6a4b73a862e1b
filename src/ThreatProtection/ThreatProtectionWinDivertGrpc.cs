/*
 * Exposes the read-only driver queries of IThreatProtectionWinDivertControl over gRPC; removal is
 * not offered here. Each method runs the control call synchronously and wraps its value in a
 * completed task.
 */
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Models.WinDivert;
using LorbeRel.ServiceProxy.Exceptions;
using LorbeRel.ServiceProxy.ThreatProtection;
using LorbeRel.WinDivert.Utils.Model;

namespace LorbeRel.Service.ThreatProtection
{
    [MapTo(Key.Grpc)]
    public sealed class ThreatProtectionWinDivertGrpc : IThreatProtectionWinDivertGrpc, IGrpcService<IThreatProtectionWinDivertGrpc>
    {
        private readonly IThreatProtectionWinDivertControl _winDivertControl;

        public ThreatProtectionWinDivertGrpc(IThreatProtectionWinDivertControl winDivertControl)
        {
            _winDivertControl = winDivertControl;
        }

        /// <summary>
        /// These methods are not async, so an exception from the control call is thrown directly
        /// from the method rather than returned in a faulted task.
        /// </summary>
        public Task<WinDivertType> DetectWinDivert()
        {
            return Task.FromResult(_winDivertControl.DetectWinDivert());
        }

        public Task<ServiceDescriptor> GetInstalledWinDivert()
        {
            return Task.FromResult(_winDivertControl.GetInstalledWinDivert());
        }

        public Task<string> GetInstallDirectory()
        {
            return Task.FromResult(_winDivertControl.GetInstallDirectory());
        }
    }
}
