using System.Net.Http;
using LorbeRel.Core.Interfaces.Certificates;
using LorbeRel.Infrastructure.Windows.Certificates;

namespace LorbeRel.Infrastructure.Windows.HttpHandlers
{
    public class CertificatesValidationHandler : DelegatingHandler
    {
        public CertificatesValidationHandler(ICertificateValidator certificateValidator)
        {
            var handler = new HttpClientHandler();
            if (certificateValidator is CertificateValidator validator)
            {
                handler.ServerCertificateCustomValidationCallback = (_, certificate, chain, errors) => validator.IsValid(certificate, chain, errors);
            }

            InnerHandler = handler;
        }
    }
}
