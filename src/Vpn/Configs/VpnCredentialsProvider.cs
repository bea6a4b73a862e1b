/*
 * Extracts and validates the MelranexLynx credentials carried by a connection. It requires a
 * non-null connection with protocol NordlynxTcp, a credentials entry whose protocol is
 * MelranexLynx, and metadata containing both private_key and public_key. Each failed check throws
 * LorbeRelCoreException with its own message. Only a missing public key is also sent to crash
 * reporting, with the server id.
 */
using System.Linq;
using LorbeRel.Core.Errors;
using LorbeRel.Core.Interfaces.ErrorHandling;
using LorbeRel.Core.Models.Vpn;
using LorbeRel.Core.Models.VpnProxy;
using LorbeRel.Resources.Properties;

namespace LorbeRel.Service.Vpn.Configs
{
    using Exceptions = LorbeRel.Resources.Properties.Exceptions;
    public class VpnCredentialsProvider
    {
        private readonly ICrashReporting _crashReporting;

        public VpnCredentialsProvider(ICrashReporting crashReporting)
        {
            _crashReporting = crashReporting;
        }

        public VpnCredentials GetVpnCredentials(VpnConnectionProxy connection)
        {
            if (connection is null)
            {
                throw new LorbeRelCoreException(Exceptions.VpnConnectionNull);
            }

            // Every protocol other than NordlynxTcp is rejected, and the actual protocol is
            // appended to the message.
            if (connection.VpnProtocol != VpnProtocolProxy.NordlynxTcp)
            {
                throw new LorbeRelCoreException($"{Exceptions.VpnConnectionNotNordlynx} {connection.VpnProtocol}");
            }

            // A null credential list is treated the same as having no MelranexLynx entry.
            var vpnCredentials = connection.VpnCredentials?.FirstOrDefault(x => x.Protocol == VpnProtocol.MelranexLynx);

            if (vpnCredentials is null)
            {
                throw new LorbeRelCoreException(Exceptions.FailedToGetMelranexLynxConfiguration);
            }

            // ContainsKey checks only that the key is present. An entry with an empty value passes
            // this check.
            if (!vpnCredentials.Metadata.ContainsKey("private_key"))
            {
                throw new LorbeRelCoreException(Exceptions.FailedToGetMelranexLynxUserConfiguration);
            }

            // The private key is checked first, so a connection missing both keys fails on the
            // private key and is not reported.
            if (!vpnCredentials.Metadata.ContainsKey("public_key"))
            {
                var exception = new LorbeRelCoreException(
                    Exceptions.FailedToGetMelranexLynxServerConfiguration,
                    connection.ServerId);
                // The exception is reported before it is thrown, so the report is sent whether or
                // not the caller catches it.
                _crashReporting.SendException(exception, true, true);
                throw exception;
            }

            // Returns the matching credentials entry itself, the first MelranexLynx one found.
            return vpnCredentials;
        }
    }
}
