/*
 * Message texts for exceptions and logs. Entries containing {0} are composite format strings for
 * string.Format, so FailedToReadFile with "a.txt" gives "Failed to read file a.txt.".
 */
namespace LorbeRel.Resources.Properties
{
    public static class Exceptions
    {
        public static string FailedToReadFile => "Failed to read file {0}.";

        public static string ErrorLoadingSettings => "Error loading settings.";

        /// <summary>
        /// {0} receives the address family that was rejected.
        /// </summary>
        public static string AddressFamilyNotSupportedInOvpnConfiguration => "Address family {0} is not supported in an OpenVPN configuration.";

        public static string ProtocolNotSupportedInOvpnConfiguration => "Protocol {0} is not supported in an OpenVPN configuration.";

        public static string FailedToApplyXlstTransform => "Failed to apply the XSLT transform to the OpenVPN configuration.";

        public static string AdapterNameNotUsedWithOpenVpn => "The adapter name is not used with OpenVPN.";

        public static string FailedToWriteOpenVpnConfigurationFileToDisk => "Failed to write the OpenVPN configuration file to disk.";

        public static string VpnConnectionNull => "The VPN connection is null.";

        /// <summary>
        /// Ends with a colon and has no placeholder, unlike the {0} entries.
        /// </summary>
        public static string VpnConnectionNotNordlynx => "The VPN connection is not a MelranexLynx connection:";

        public static string FailedToGetMelranexLynxConfiguration => "Failed to get the MelranexLynx configuration.";

        public static string FailedToGetMelranexLynxUserConfiguration => "Failed to get the MelranexLynx user configuration.";

        /// <summary>
        /// {0} receives the server as text.
        /// </summary>
        public static string FailedToGetMelranexLynxServerConfiguration => "Failed to get the MelranexLynx server configuration for server {0}.";
    }
}
