namespace LorbeRel.Core.Models.NetworkAdapter
{
    public enum NetworkAdapterType
    {
        Unknown,
        Ethernet,
        Wireless,
        Cellular,
        Virtual
    }
}
