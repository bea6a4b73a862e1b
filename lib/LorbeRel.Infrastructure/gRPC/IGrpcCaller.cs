/*
 * Declares an interface for the gRPC caller with no members.
 */
namespace LorbeRel.Infrastructure.gRPC
{
    public interface IGrpcCaller
    {
    }
}
