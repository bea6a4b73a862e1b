/*
 * Callback contract receiving help-desk results as CallbackArgs.
 */
using System.Threading.Tasks;

namespace LorbeRel.ServiceProxy.HelpDesk
{
    public interface IHelpDeskEventCallbackGrpc
    {
        Task OnCallback(CallbackArgs args);
    }
}
