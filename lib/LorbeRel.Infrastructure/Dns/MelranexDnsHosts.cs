/*
 * Declares a class implementing IMelranexDnsHosts, with no members in its body.
 */
namespace LorbeRel.Infrastructure.Dns
{
    public class MelranexDnsHosts : IMelranexDnsHosts
    {
    }
}
