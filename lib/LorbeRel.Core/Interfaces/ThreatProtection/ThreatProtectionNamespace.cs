// Only a `using` in src names this namespace; it holds no type.
namespace LorbeRel.Core.Interfaces.ThreatProtection
{
}
