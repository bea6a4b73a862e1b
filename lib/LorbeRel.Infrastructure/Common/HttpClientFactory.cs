/*
 * Assembles HttpClient pipelines from delegating handlers and makes the help-desk client, whose
 * base address comes from the HelpDeskApiBaseUrl app setting.
 */
using System;
using System.Configuration;
using System.Net.Http;

namespace LorbeRel.Infrastructure.Common
{
    public static class HttpClientFactory
    {
        public const string HelpDeskBaseUrlSetting = "HelpDeskApiBaseUrl";

        public static HttpClient CreateZendeskClient(DelegatingHandler certificatesValidationHandler, DelegatingHandler[] handlers)
        {
            var client = new HttpClient(Chain(certificatesValidationHandler, handlers));
            var baseUrl = ConfigurationManager.AppSettings[HelpDeskBaseUrlSetting];
            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                // Trailing slashes are reduced to exactly one, so relative paths resolve beneath
                // the last segment: a setting ending in '/api//' gives a base ending in '/api/'.
                client.BaseAddress = new Uri(baseUrl.Trim().TrimEnd('/') + "/");
            }

            return client;
        }

        // The first handler is the outermost; the certificates handler (which owns the socket
        // handler) is the innermost.
        public static HttpMessageHandler Chain(DelegatingHandler innermost, DelegatingHandler[] handlers)
        {
            HttpMessageHandler inner = innermost;
            // Walking backwards wraps each handler around the previous result. For handlers [A, B]
            // and innermost C, B gets C, A gets B, and A is returned.
            for (var i = handlers.Length - 1; i >= 0; i--)
            {
                handlers[i].InnerHandler = inner;
                inner = handlers[i];
            }

            return inner;
        }
    }
}
