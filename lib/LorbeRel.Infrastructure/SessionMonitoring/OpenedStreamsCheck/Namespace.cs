namespace LorbeRel.Infrastructure.SessionMonitoring.OpenedStreamsCheck
{
}
