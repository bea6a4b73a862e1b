namespace LorbeRel.Infrastructure.Windows.Processes
{
}
