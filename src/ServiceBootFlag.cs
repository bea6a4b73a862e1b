/*
 * Service start types with values 0 to 4, matching the Windows service start-type codes.
 */
namespace LorbeRel.Service
{
    public enum ServiceBootFlag
    {
        Start = 0,
        SystemStart = 1,
        AutoStart = 2,
        DemandStart = 3,
        Disabled = 4
    }
}
