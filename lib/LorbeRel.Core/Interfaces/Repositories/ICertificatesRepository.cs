using System.Security.Cryptography.X509Certificates;

namespace LorbeRel.Core.Interfaces.Repositories
{
    public interface ICertificatesRepository
    {
        void AddCertificate(X509Certificate2 certificate, bool trusted);

        bool IsTrusted(X509Certificate2 certificate);
    }
}
