using LorbeRel.Core.Interfaces.ErrorHandling;

namespace LorbeRel.Service.Logging
{
    // The service has no user interactions to add to crash reports.
    public class ServiceRecentInteractionsProvider : IRecentInteractionsProvider
    {
    }
}
