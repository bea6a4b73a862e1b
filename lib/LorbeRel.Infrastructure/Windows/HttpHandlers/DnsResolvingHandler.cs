/*
 * Looks up the request's host in DNS before passing the request, unchanged, to the inner handler.
 * Only a SocketException from the lookup becomes an HttpRequestException; cancellation and other
 * errors pass through as they are.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace LorbeRel.Infrastructure.Windows.HttpHandlers
{
    // Resolves the host before the request goes out, so a name that does not resolve fails as an
    // HttpRequestException the resiliency handler can rotate on.
    public class DnsResolvingHandler : DelegatingHandler
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var host = request.RequestUri.Host;
            if (request.RequestUri.HostNameType == UriHostNameType.Dns)
            {
                try
                {
                    // The addresses are only logged. A cancelled token throws
                    // OperationCanceledException here, which the validator also treats as a reason
                    // to rotate.
                    var addresses = await System.Net.Dns.GetHostAddressesAsync(host, cancellationToken).ConfigureAwait(false);
                    _log.Debug($"Resolved {host} to {string.Join<IPAddress>(", ", addresses)}");
                }
                catch (SocketException e)
                {
                    throw new HttpRequestException($"Unable to resolve host {host}", e);
                }
            }

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
