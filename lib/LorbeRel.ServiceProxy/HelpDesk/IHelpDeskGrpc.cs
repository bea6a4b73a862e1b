/*
 * IPC contract to send feedback and to ask whether feedback of a given form type may be sent.
 */
using System.Threading.Tasks;
using LorbeRel.Core.Models.HelpDesk;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.HelpDesk
{
    public interface IHelpDeskGrpc : IGrpcServiceBuilder
    {
        Task SendFeedback(FeedbackArgs args);
        Task<bool> CanSendFeedback(FeedbackFormTypes type);
    }
}
