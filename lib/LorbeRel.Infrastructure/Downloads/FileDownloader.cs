/*
 * Downloads text files relative to the rotating API base URL. The constructor builds a private
 * HttpClient whose pipeline puts the factory-made handlers outside the certificates handler.
 * GetFileContentAsync resolves the location through the URL rotator, requires a success status and
 * returns the body as a string.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorbeRel.Core.Interfaces.Resiliency;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Infrastructure.Common;

namespace LorbeRel.Infrastructure.Downloads
{
    public class FileDownloader
    {
        private readonly IResiliencyUrlRotator _urlRotator;
        private readonly HttpClient _httpClient;

        public FileDownloader(IResiliencyUrlRotator urlRotator, IStaticAppSettings staticAppSettings,
            DelegatingHandler certificatesValidationHandler, params Func<DelegatingHandler>[] handlerFactories)
        {
            _urlRotator = urlRotator;
            // Each factory is called once: a handler can sit in one pipeline only.
            var handlers = handlerFactories.Select(create => create()).ToArray();
            // The resiliency handler times every attempt itself.
            _httpClient = new HttpClient(HttpClientFactory.Chain(certificatesValidationHandler, handlers))
            {
                Timeout = Timeout.InfiniteTimeSpan
            };
        }

        public async Task<string> GetFileContentAsync(string location)
        {
            // The response is disposed after its body is read. A non-success status throws
            // HttpRequestException in GetAsync before anything is read.
            using var response = await GetAsync(location).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> GetAsync(string location)
        {
            // An absolute http(s) location is used as given; anything else is appended to the
            // rotator's current base URL, which throws when no base is configured.
            var response = await _httpClient.GetAsync(_urlRotator.Combine(location)).ConfigureAwait(false);
            try
            {
                response.EnsureSuccessStatusCode();
                return response;
            }
            catch
            {
                // The caller never receives a failed response, so it is disposed here before
                // rethrowing.
                response.Dispose();
                throw;
            }
        }
    }
}
