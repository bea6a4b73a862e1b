/*
 * Exposes a gRPC operation that stores a client-supplied certificate in the certificates
 * repository.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;
using LorbeRel.Core.Interfaces.Repositories;
using LorbeRel.ServiceProxy.Certificates;

namespace LorbeRel.Service.Certificates
{
    public sealed class CertificatesGrpc : IGrpcService<ICertificatesGrpc>, IGrpcServiceBuilder, ICertificatesGrpc
    {
        private readonly ICertificatesRepository _certificatesRepository;

        public CertificatesGrpc(ICertificatesRepository certificatesRepository)
        {
            _certificatesRepository = certificatesRepository;
        }

        public async Task AddTrustedCertificate(X509Certificate2 cert)
        {
            // Rebuilds the certificate from its raw encoded bytes. Only the certificate data is
            // stored, not a private key or any handle held by the passed object.
            var newCert = new X509Certificate2(cert.RawData);
            _certificatesRepository.AddCertificate(newCert, true);
            // The work above is synchronous; awaiting a completed task only satisfies the async
            // signature.
            await Task.CompletedTask;
        }
    }
}
