/*
 * Registered as a before-shutdown app event, it asks ProcessTerminator to end processes with the
 * fixed name below and hands the resulting task to the shutdown sequence.
 */
using System.Threading.Tasks;
using Liberation.OS.Processing;
using LorbeRel.Core.Contracts.Interfaces.Startup;

namespace LorbeRel.Service.Process
{
    public class OpenVpnProcessTerminator : IBeforeShutdown, IAppEvent
    {
        private readonly ProcessTerminator _processTerminator;

        public OpenVpnProcessTerminator(ProcessTerminator processTerminator)
        {
            _processTerminator = processTerminator;
        }

        public Task OnBeforeShutdown()
        {
            const string processName = "openvpn-lorberel";
            return _processTerminator.TerminateAsync(processName);
        }
    }
}
