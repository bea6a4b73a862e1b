/*
 * Builds an HTTP handler whose server certificate checks are all handed to the injected validator.
 */
using System.Net.Http;
using LorbeRel.Core.Interfaces.Certificates;

namespace LorbeRel.Infrastructure.Windows.HttpHandlers
{
    public class CertificatesValidationHandler : DelegatingHandler
    {
        public CertificatesValidationHandler(ICertificateValidator certificateValidator)
        {
            // The inner HttpClientHandler sends the requests; its callback result decides whether
            // each TLS connection is accepted.
            InnerHandler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, certificate, chain, errors) => certificateValidator.IsValid(certificate, chain, errors)
            };
        }
    }
}
