/*
 * Declares the gRPC caller type implementing IGrpcCaller, with no members.
 */
namespace LorbeRel.Infrastructure.gRPC
{
    public class GrpcCaller : IGrpcCaller
    {
    }
}
