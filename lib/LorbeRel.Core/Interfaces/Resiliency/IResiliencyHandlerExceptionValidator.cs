using System;

namespace LorbeRel.Core.Interfaces.Resiliency
{
    public interface IResiliencyHandlerExceptionValidator
    {
        bool ShouldTryNextUrl(Exception exception);
    }
}
