/*
 * Service error-control levels 0 to 3, matching the Windows service error-control codes.
 */
namespace LorbeRel.Service
{
    public enum ServiceError
    {
        Ignore = 0,
        Normal = 1,
        Severe = 2,
        Critical = 3
    }
}
