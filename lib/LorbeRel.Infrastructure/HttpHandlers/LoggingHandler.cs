/*
 * Logs each request that passes through it. On success it logs the method, URL, status code and
 * elapsed milliseconds. When the inner handler throws, it logs the failure message and elapsed
 * time as a warning and rethrows the exception unchanged.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Infrastructure.HttpHandlers
{
    public class LoggingHandler : DelegatingHandler
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // A 4xx or 5xx answer still counts as success here; only exceptions take the
                // warning path.
                _log.Info($"{request.Method} {request.RequestUri} -> {(int)response.StatusCode} in {stopwatch.ElapsedMilliseconds} ms");
                return response;
            }
            catch (Exception e)
            {
                _log.Warn($"{request.Method} {request.RequestUri} failed after {stopwatch.ElapsedMilliseconds} ms: {e.Message}");
                throw;
            }
        }
    }
}
