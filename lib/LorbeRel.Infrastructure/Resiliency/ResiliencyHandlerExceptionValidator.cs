using System;
using System.Net.Http;
using LorbeRel.Core.Interfaces.Resiliency;

namespace LorbeRel.Infrastructure.Resiliency
{
    public class ResiliencyHandlerExceptionValidator : IResiliencyHandlerExceptionValidator
    {
        // Failures of the server or the way to it justify trying the next base URL.
        public bool ShouldTryNextUrl(Exception exception)
        {
            return exception is HttpRequestException or TimeoutException or OperationCanceledException;
        }
    }
}
