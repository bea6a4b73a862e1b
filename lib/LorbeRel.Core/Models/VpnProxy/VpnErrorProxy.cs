namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnErrorProxy
    {
        public VpnErrorProxy(VpnErrorTypeProxy errorType, string message)
        {
            ErrorType = errorType;
            Message = message;
        }

        public VpnErrorTypeProxy ErrorType { get; set; }

        public string Message { get; set; }
    }
}
