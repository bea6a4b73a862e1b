using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Certificates;
using LorbeRel.Core.Interfaces.Repositories;

namespace LorbeRel.Infrastructure.Windows.Certificates
{
    public class CertificateValidator : ICertificateValidator
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly ICertificatesRepository _certificatesRepository;

        public CertificateValidator(ICertificatesRepository certificatesRepository)
        {
            _certificatesRepository = certificatesRepository;
        }

        // A chain the system accepts is valid; otherwise the server certificate must be one the
        // app added as trusted (AddTrustedCertificate), or be signed by one.
        public bool IsValid(X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            if (certificate != null && _certificatesRepository.IsTrusted(certificate))
            {
                return true;
            }

            _log.Warn($"Server certificate rejected: {certificate?.Subject}, errors: {errors}");
            return false;
        }
    }
}
