namespace LorbeRel.Service.HealthCheck
{
    // Same names and values as System.ServiceProcess.ServiceControllerStatus, plus NotFound.
    public enum ServiceState
    {
        NotFound = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }
}
