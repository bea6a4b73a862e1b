/*
 * Asynchronously enables a WFP rule, reporting the result as a bool, and disables it again.
 */
using System.Threading.Tasks;

namespace LorbeRel.Service.ThreatProtection
{
    public interface IThreatProtectionWFPControl
    {
        Task<bool> EnableWFPRule();
        Task DisableWFPRule();
    }
}
