/*
 * Declares an IInternetOptionsWrapper implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.InternetOptions
{
    public class InternetOptionsWrapper : IInternetOptionsWrapper
    {
    }
}
