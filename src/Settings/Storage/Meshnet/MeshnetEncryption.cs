using System;
using System.Security.Cryptography;
using Liberation.OS.Crypto;

namespace LorbeRel.Service.Settings.Storage.Meshnet
{
    /// <summary>
    /// Wraps machine-bound encryption so that missing, malformed or undecryptable secrets become an
    /// empty string instead of an exception.
    /// </summary>
    public static class MeshnetEncryption
    {
        public static string Encrypt(string? value)
        {
            // Null is stored as an empty string, so null and empty cannot be told apart after a
            // round trip.
            if (value == null)
            {
                return string.Empty;
            }
            
            try
            {
                return MachineProtectedData.Encrypt(value);
            }
            catch (FormatException)
            {
                // old data
                return string.Empty;
            }
            catch (CryptographicException)
            {
                // encryption can fail (e.g. 'Bad Length'), in such case we just erase the secret
                return string.Empty;
            }
        }
        
        public static string Decrypt(string? encryptedValue)
        {
            // Null and empty input are returned unchanged, so a null stays null here while Encrypt
            // turns it into empty.
            if (string.IsNullOrEmpty(encryptedValue))
            {
                return encryptedValue;
            }

            try
            {
                return MachineProtectedData.Decrypt(encryptedValue);
            }
            catch (FormatException)
            {
                // old data
                return string.Empty;
            }
            catch (CryptographicException)
            {
                // encryption can fail (e.g. 'Bad Length'), in such case we just erase the secret
                return string.Empty;
            }
        }
    }
}
