/*
 * Resolves the update metadata location to one fixed address, the same on every call.
 */
using LorbeRel.Core.Interfaces.Updates;

namespace LorbeRel.Service.Updater
{
    public class DefaultUpdaterUrlResolver : IUpdateUrlResolver
    {
        public string Resolve()
        {
            return "https://updates.example/apps/windows/meta/latest/versionv2.xml";
        }
    }
}
