/*
 * Adds the app version and channel name from the static settings as X-App-Version and
 * X-App-Channel headers on every outgoing request, then passes the request to the inner handler.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces.Settings;

namespace LorbeRel.Infrastructure.HttpHandlers
{
    public class AdditionalHeaderHandler : DelegatingHandler
    {
        private readonly IStaticAppSettings _staticAppSettings;

        public AdditionalHeaderHandler(IStaticAppSettings staticAppSettings)
        {
            _staticAppSettings = staticAppSettings;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // TryAddWithoutValidation skips header format checks, so an unusual value neither
            // throws nor stops the request.
            request.Headers.TryAddWithoutValidation("X-App-Version", _staticAppSettings.AppVersion());
            request.Headers.TryAddWithoutValidation("X-App-Channel", _staticAppSettings.ChannelName());
            return base.SendAsync(request, cancellationToken);
        }
    }
}
