namespace LorbeRel.Core.Models.VpnProxy
{
    public enum VpnErrorTypeProxy
    {
        Generic,
        ConfigNotFound,
        InvalidPrivateKey
    }
}
