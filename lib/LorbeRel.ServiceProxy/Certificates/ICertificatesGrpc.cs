/*
 * IPC contract through which a client asks the service to trust one more certificate.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Melranex.Communication.Ipc.Annotations;

namespace LorbeRel.ServiceProxy.Certificates
{
    public interface ICertificatesGrpc : IGrpcServiceBuilder
    {
        Task AddTrustedCertificate(X509Certificate2 cert);
    }
}
