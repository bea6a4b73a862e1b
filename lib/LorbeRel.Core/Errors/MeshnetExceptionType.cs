namespace LorbeRel.Core.Errors
{
    public enum MeshnetExceptionType
    {
        TrafficRouterTelioStartError,
        NDivertMeshnetLayersEnableError
    }
}
