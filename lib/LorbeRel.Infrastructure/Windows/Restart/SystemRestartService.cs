/*
 * Declares the system restart service type, which defines no members.
 */
namespace LorbeRel.Infrastructure.Windows.Restart
{
    public class SystemRestartService
    {
    }
}
