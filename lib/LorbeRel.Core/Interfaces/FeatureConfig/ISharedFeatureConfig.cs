using System.Threading.Tasks;

namespace LorbeRel.Core.Interfaces.FeatureConfig
{
    public interface ISharedFeatureConfig
    {
        Task<bool?> IsNatEnabled();
    }
}
