using System.Threading.Tasks;

namespace LorbeRel.Core.Interfaces.FeatureConfig
{
    public interface ILorbeRelServiceFeatureConfig
    {
        Task<bool> IsTPAvWhiteListingEnabled();
    }
}
