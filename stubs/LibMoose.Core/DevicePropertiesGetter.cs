// Stand-in for the analytics library's device properties: a stable fingerprint hashed from machine id and host name.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LibMoose.Core
{
    public static class DevicePropertiesGetter
    {
        public static string DeviceFingerPrint()
        {
            const string machineIdPath = "/etc/machine-id";
            var machineId = File.Exists(machineIdPath) ? File.ReadAllText(machineIdPath).Trim() : string.Empty;
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(machineId + "|" + Environment.MachineName));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
