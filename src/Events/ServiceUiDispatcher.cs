using LorbeRel.Core.Interfaces.Threading;

namespace LorbeRel.Service.Events
{
    // The service has no UI thread, so there is nothing to marshal to.
    public class ServiceUiDispatcher : IDispatcher
    {
    }
}
