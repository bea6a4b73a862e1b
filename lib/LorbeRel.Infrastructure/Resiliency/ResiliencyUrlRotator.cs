using System;
using System.Configuration;
using System.Linq;
using System.Net;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Resiliency;

namespace LorbeRel.Infrastructure.Resiliency
{
    public class ResiliencyUrlRotator : IResiliencyUrlRotator, IResiliencyUrlGeneric
    {
        public const string BaseUrlsSetting = "ApiBaseUrls";

        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly object _lock = new object();
        private readonly Uri[] _baseUrls;
        private int _current;

        public ResiliencyUrlRotator(string subdomain = null)
            : this(ConfigurationManager.AppSettings[BaseUrlsSetting], subdomain)
        {
        }

        internal ResiliencyUrlRotator(string baseUrls, string subdomain)
        {
            _baseUrls = (baseUrls ?? string.Empty)
                .Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(url => WithSubdomain(new Uri(url.TrimEnd('/') + "/"), subdomain))
                .ToArray();
            if (_baseUrls.Length == 0)
            {
                _log.Error($"No base URLs configured (appSettings key '{BaseUrlsSetting}')");
            }
        }

        public int Count => _baseUrls.Length;

        public Uri Current
        {
            get
            {
                lock (_lock)
                {
                    if (_baseUrls.Length == 0)
                    {
                        throw new InvalidOperationException($"No base URLs configured (appSettings key '{BaseUrlsSetting}')");
                    }

                    return _baseUrls[_current];
                }
            }
        }

        // Moves on only if the failed URL is still the current one, so concurrent failures of the
        // same URL rotate once.
        public Uri Rotate(Uri failedBaseUrl)
        {
            lock (_lock)
            {
                if (_baseUrls.Length > 0 && _baseUrls[_current] == failedBaseUrl)
                {
                    _current = (_current + 1) % _baseUrls.Length;
                    _log.Warn($"Base URL {failedBaseUrl} failed, rotated to {_baseUrls[_current]}");
                }

                return Current;
            }
        }

        public Uri Combine(string location)
        {
            return Combine(Current, location);
        }

        public static Uri Combine(Uri baseUrl, string location)
        {
            return Uri.TryCreate(location, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http")
                ? absolute
                : new Uri(baseUrl, location.TrimStart('/'));
        }

        // The base URL a request was built on and the rest of its path, or null for a URL that
        // belongs to none of the base URLs.
        public (Uri BaseUrl, string Location)? Split(Uri requestUri)
        {
            var url = requestUri.AbsoluteUri;
            var baseUrl = _baseUrls.FirstOrDefault(b => url.StartsWith(b.AbsoluteUri, StringComparison.OrdinalIgnoreCase));
            return baseUrl == null ? null : (baseUrl, url.Substring(baseUrl.AbsoluteUri.Length));
        }

        // A host name gets the subdomain in front (api.example -> downloads.api.example); an IP
        // address or a single-label host such as localhost has no subdomains and stays as it is.
        private static Uri WithSubdomain(Uri url, string subdomain)
        {
            if (string.IsNullOrEmpty(subdomain) || url.HostNameType != UriHostNameType.Dns || !url.Host.Contains('.')
                || IPAddress.TryParse(url.Host, out _))
            {
                return url;
            }

            return new UriBuilder(url) { Host = $"{subdomain}.{url.Host}" }.Uri;
        }
    }
}
