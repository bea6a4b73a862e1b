/*
 * Loads and saves the complete ServiceSettings object as a single unit.
 */
using LorbeRel.Service.Settings.Models;

namespace LorbeRel.Service.Settings.Storage
{
    public interface ISettingsStorage
    {
        ServiceSettings Load();
        void Save(ServiceSettings settings);
    }
}
