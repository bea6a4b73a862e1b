/*
 * Declares an IMainAdapterInformationProvider implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Network;

namespace LorbeRel.Infrastructure.Network
{
    public class MainAdapterInformationProvider : IMainAdapterInformationProvider
    {
    }
}
