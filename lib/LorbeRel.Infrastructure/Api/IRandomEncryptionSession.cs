/*
 * Contract for an object that exposes one read-only string, GeneratedKey.
 */
namespace LorbeRel.Infrastructure.Api
{
    public interface IRandomEncryptionSession
    {
        string GeneratedKey { get; }
    }
}
