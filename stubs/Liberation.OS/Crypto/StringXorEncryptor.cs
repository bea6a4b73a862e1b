// Stand-in for the XOR encoding of the app-to-service protocol: UTF-8 bytes XOR the cycled key bytes;
// Decrypt takes those bytes as base64.
using System;
using System.Text;

namespace Liberation.OS.Crypto
{
    public static class StringXorEncryptor
    {
        public static byte[] Encrypt(string value, string key)
        {
            return Xor(Encoding.UTF8.GetBytes(value), key);
        }

        public static string Decrypt(string data, string key)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(data), key));
        }

        private static byte[] Xor(byte[] data, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var result = new byte[data.Length];
            for (var i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ keyBytes[i % keyBytes.Length]);
            }

            return result;
        }
    }
}
