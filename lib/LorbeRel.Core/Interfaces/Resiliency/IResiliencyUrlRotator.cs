using System;

namespace LorbeRel.Core.Interfaces.Resiliency
{
    public interface IResiliencyUrlRotator
    {
        int Count { get; }

        Uri Current { get; }

        Uri Rotate(Uri failedBaseUrl);

        Uri Combine(string location);

        (Uri BaseUrl, string Location)? Split(Uri requestUri);
    }
}
