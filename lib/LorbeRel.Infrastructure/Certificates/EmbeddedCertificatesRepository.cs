/*
 * Keeps an in-memory list of trusted certificates and decides whether a certificate is trusted.
 * AddCertificate stores only certificates marked as trusted and skips any whose thumbprint is
 * already in the list. IsTrusted copies the list under the lock and accepts a direct thumbprint
 * match. Otherwise it builds a chain that treats the stored certificates as the only roots.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Melranex.Logging;
using Melranex.Logging.Abstractions;
using LorbeRel.Core.Interfaces.Repositories;

namespace LorbeRel.Infrastructure.Certificates
{
    public class EmbeddedCertificatesRepository : ICertificatesRepository
    {
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();
        private readonly object _lock = new object();
        private readonly List<X509Certificate2> _trusted = new List<X509Certificate2>();

        public void AddCertificate(X509Certificate2 certificate, bool trusted)
        {
            if (!trusted)
            {
                // An untrusted certificate is dropped without being stored or logged.
                return;
            }

            lock (_lock)
            {
                if (_trusted.Any(c => c.Thumbprint == certificate.Thumbprint))
                {
                    return;
                }

                _trusted.Add(certificate);
            }

            _log.Info($"Trusted certificate added: {certificate.Subject} ({certificate.Thumbprint})");
        }

        // A trusted certificate itself, or one whose chain ends at a trusted certificate.
        public bool IsTrusted(X509Certificate2 certificate)
        {
            X509Certificate2[] trusted;
            lock (_lock)
            {
                // Working on a copy keeps the lock short, and chain building runs while other
                // threads add certificates.
                trusted = _trusted.ToArray();
            }

            if (trusted.Any(c => c.Thumbprint == certificate.Thumbprint))
            {
                return true;
            }

            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            // No revocation lists are consulted, so a revoked certificate still passes if its
            // chain reaches a stored root.
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.ChainPolicy.CustomTrustStore.AddRange(trusted);
            // With an empty list the result is false, and because of the short-circuit Build is
            // never called.
            return trusted.Length > 0 && chain.Build(certificate);
        }
    }
}
