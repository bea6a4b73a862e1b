namespace LorbeRel.Infrastructure.SessionMonitoring
{
}
