namespace LorbeRel.Core.Models.VpnProxy
{
    public class VpnReconnectOnErrorOccurredEventArgsProxy
    {
        public VpnReconnectOnErrorOccurredEventArgsProxy(string errorText, VpnReconnectErrorTypeProxy errorType)
        {
            ErrorText = errorText;
            ErrorType = errorType;
        }

        public string ErrorText { get; set; }

        public VpnReconnectErrorTypeProxy ErrorType { get; set; }
    }
}
