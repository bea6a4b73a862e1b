/*
 * Declares the IMelranexDnsHosts interface, which has no members.
 */
namespace LorbeRel.Infrastructure.Dns
{
    public interface IMelranexDnsHosts
    {
    }
}
