namespace LorbeRel.Core.Models.VpnProxy
{
    public enum VpnReconnectErrorTypeProxy
    {
        Generic
    }
}
