/*
 * Declares an IDnsResolver implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.Dns
{
    public class DnsResolver : IDnsResolver
    {
    }
}
