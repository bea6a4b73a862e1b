/*
 * An HTTP pipeline handler that retries a request across the configured base URLs. A request whose
 * URL starts with one of the rotator's base URLs gets one attempt per base URL, each under its own
 * timeout; any other request gets a single attempt. After a failed attempt, the base URL that
 * attempt used is rotated away unless VpnChangingConnection is set. The next attempt rebuilds the
 * URL on whatever base is then current.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Contracts.Interfaces.Parallel;
using LorbeRel.Core.Interfaces.Resiliency;

namespace LorbeRel.Infrastructure.Resiliency
{
    public class ResiliencyHandlerWithRotator : DelegatingHandler, IResiliencyHandler
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly IResiliencyUrlRotator _urlRotator;
        private readonly TimeSpan _timeout;
        private readonly IResiliencyHandlerExceptionValidator _exceptionValidator;
        private readonly string _logPrefix;

        public ResiliencyHandlerWithRotator(IResiliencyUrlRotator urlRotator, ITaskFactory taskFactory, TimeSpan timeout,
            IResiliencyHandlerExceptionValidator exceptionValidator, string logPrefix = null)
        {
            _urlRotator = urlRotator;
            _timeout = timeout;
            _exceptionValidator = exceptionValidator;
            _logPrefix = string.IsNullOrEmpty(logPrefix) ? string.Empty : logPrefix + " ";
        }

        /// <summary>
        /// This is read after each failed attempt, so setting it affects the next retry of a
        /// request already in flight.
        /// </summary>
        public bool VpnChangingConnection { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var split = _urlRotator.Split(request.RequestUri);
            // With three configured base URLs a matching request gets up to three attempts; a
            // non-matching one gets exactly one.
            var attempts = split == null ? 1 : _urlRotator.Count;

            for (var attempt = 1; ; attempt++)
            {
                var baseUrl = split?.BaseUrl;
                if (split != null && attempt > 1)
                {
                    baseUrl = _urlRotator.Current;
                    // The path after the original base is kept and joined to the current base:
                    // location v1/servers moves from the failed base to the next one.
                    request.RequestUri = _urlRotator.Combine(split.Value.Location);
                }

                // A new linked source for each attempt gives every attempt the full timeout, while
                // the caller's token can still cancel it.
                using var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                timeoutSource.CancelAfter(_timeout);
                Exception failure;
                try
                {
                    var response = await base.SendAsync(request, timeoutSource.Token).ConfigureAwait(false);
                    // Answers below 500 are returned as they are. A 5xx answer is returned only on
                    // the last attempt; otherwise it is disposed and counted as a failure.
                    if ((int)response.StatusCode < 500 || attempt >= attempts)
                    {
                        return response;
                    }

                    failure = new HttpRequestException($"Server answered {(int)response.StatusCode}", null, response.StatusCode);
                    response.Dispose();
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    // A cancellation while the caller's token is not cancelled is treated as the
                    // per-attempt timeout. It becomes a TimeoutException, which is thrown on the
                    // last attempt.
                    failure = new TimeoutException($"{_logPrefix}Request to {request.RequestUri} timed out after {_timeout}");
                    if (attempt >= attempts)
                    {
                        throw failure;
                    }
                }
                catch (Exception e) when (!cancellationToken.IsCancellationRequested && attempt < attempts && _exceptionValidator.ShouldTryNextUrl(e))
                {
                    // Other exceptions are retried only before the last attempt and only if the
                    // validator accepts them. Anything else, caller cancellation included,
                    // propagates at once.
                    failure = e;
                }

                _log.Warn($"{_logPrefix}Request to {request.RequestUri} failed (attempt {attempt} of {attempts}): {failure.Message}");
                // While the tunnel goes up or down failures come from the changing network, not
                // from the server, so the same base URL is tried again.
                if (baseUrl != null && !VpnChangingConnection)
                {
                    // The base this attempt used is passed, not Current, so concurrent requests
                    // that failed on the same base rotate it only once.
                    _urlRotator.Rotate(baseUrl);
                }
            }
        }
    }
}
