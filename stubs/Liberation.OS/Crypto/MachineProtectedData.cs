// Stand-in for machine-bound data protection (DPAPI on Windows): AES-GCM with a key derived from /etc/machine-id,
// or from a random machine key file when there is none; output is base64(nonce | tag | ciphertext).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Liberation.OS.Crypto
{
    public static class MachineProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private static readonly Lazy<byte[]> Key = new Lazy<byte[]>(LoadKey);

        public static string Encrypt(string value)
        {
            var plain = Encoding.UTF8.GetBytes(value);
            var output = new byte[NonceSize + TagSize + plain.Length];
            var nonce = output.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(Key.Value, TagSize))
            {
                aes.Encrypt(nonce, plain, output.AsSpan(NonceSize + TagSize), output.AsSpan(NonceSize, TagSize));
            }

            return Convert.ToBase64String(output);
        }

        public static string Decrypt(string encryptedValue)
        {
            var input = Convert.FromBase64String(encryptedValue);
            if (input.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("Bad Length");
            }

            var plain = new byte[input.Length - NonceSize - TagSize];
            using (var aes = new AesGcm(Key.Value, TagSize))
            {
                aes.Decrypt(input.AsSpan(0, NonceSize), input.AsSpan(NonceSize + TagSize), input.AsSpan(NonceSize, TagSize), plain);
            }

            return Encoding.UTF8.GetString(plain);
        }

        private static byte[] LoadKey()
        {
            const string machineIdPath = "/etc/machine-id";
            var machineId = File.Exists(machineIdPath) ? File.ReadAllText(machineIdPath).Trim() : "";
            byte[] secret;
            if (machineId.Length > 0)
            {
                secret = Encoding.UTF8.GetBytes(machineId);
            }
            else
            {
                var keyFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorbeRel", "machine.key");
                if (!File.Exists(keyFile))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
                    File.WriteAllBytes(keyFile, RandomNumberGenerator.GetBytes(32));
                }

                secret = File.ReadAllBytes(keyFile);
            }

            return HKDF.DeriveKey(HashAlgorithmName.SHA256, secret, 32, Encoding.UTF8.GetBytes("LorbeRel"), Encoding.UTF8.GetBytes("MachineProtectedData"));
        }
    }
}
