/*
 * Creates a new random key for each instance: 16 bytes from the cryptographic generator, written
 * as 32 lowercase hex characters.
 */
using System;
using System.Security.Cryptography;

namespace LorbeRel.Infrastructure.Api
{
    public class RandomEncryptionSession : IRandomEncryptionSession
    {
        public RandomEncryptionSession()
        {
            GeneratedKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        public string GeneratedKey { get; }
    }
}
