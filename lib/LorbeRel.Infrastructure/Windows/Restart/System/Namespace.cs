namespace LorbeRel.Infrastructure.Windows.Restart.System
{
}
