/*
 * Receives help-desk requests through the class marked with GrpcService and hands them to
 * HelpDeskManager. SendFeedback awaits the send, then reports the outcome and summary fields of
 * the request to the first callback client found through pipe discovery. A failed send reaches the
 * callback as Success false, not as an exception. CanSendFeedback wraps the manager's synchronous
 * check in a completed task.
 */
using System.Linq;
using Melranex.Communication.Ipc.Discovery;
using Melranex.Communication.Ipc;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.ServiceProxy.HelpDesk;
using System.Threading.Tasks;
using LorbeRel.Core.Models.HelpDesk;

namespace LorbeRel.Service.HelpDesk
{
    [GrpcService]
    public sealed class WinServiceHelpDeskGrpc : IHelpDeskGrpc
    {
        private readonly HelpDeskManager _helpDeskManager;
        private readonly PipeCaller<IHelpDeskEventCallbackGrpc> _client;
        public WinServiceHelpDeskGrpc(HelpDeskManager helpDeskManager, IPipeDiscovery pipeDiscovery)
        {
            _helpDeskManager = helpDeskManager;
            _client = pipeDiscovery.GetCaller<IHelpDeskEventCallbackGrpc>();
        }

        public async Task SendFeedback(FeedbackArgs args)
        {
            var result = await _helpDeskManager.SendFeedback(args);
            var callbackArgs = new CallbackArgs
            {
                Success = result,
                BugReportIssueType = args.BugReportIssueType,
                SendDiagnosticsLogs = args.SendDiagnosticsLogs,
                IncludeInstalledApps = args.DiagnosticsSettings?.IncludeInstalledApps ?? false,
                ImagesCount = args.Attachments.Count(x => x.Type == AttachmentTypes.Image),
                FilledFields = string.Join(",", args.FilledFields)
            };
            await _client.InvokeFirst(client => client.OnCallback(callbackArgs));
        }

        public async Task<bool> CanSendFeedback(FeedbackFormTypes type) => await Task.FromResult(_helpDeskManager.CanSendFeedback(type));
    }
}
