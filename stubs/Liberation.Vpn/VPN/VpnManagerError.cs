// Stand-in for the VPN tunnel engine's error description, with its error kinds.
namespace Liberation.Vpn.VPN
{
    public enum VpnManagerErrorType
    {
        Generic,
        ConfigNotFound,
        InvalidPrivateKey
    }

    public class VpnManagerError
    {
        public VpnManagerError(VpnManagerErrorType errorType, string errorMessage, string log = "", string innerError = "")
        {
            ErrorType = errorType;
            ErrorMessage = errorMessage;
            Log = log;
            InnerError = innerError;
        }

        public VpnManagerErrorType ErrorType { get; }

        public string ErrorMessage { get; }

        public string Log { get; }

        public string InnerError { get; }
    }
}
