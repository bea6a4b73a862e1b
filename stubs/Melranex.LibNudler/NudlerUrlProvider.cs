// Stand-in for the URL rotation library's NudlerUrlProvider (registered only; nothing calls it).
using LorbeRel.Core.Interfaces.LibNudler;

namespace Melranex.LibNudler
{
    public class NudlerUrlProvider : IUrlGenerator
    {
    }
}
