/*
 * Declares the ApiRequestLogger class, which has no members of its own.
 */
namespace LorbeRel.Infrastructure.Api
{
    public class ApiRequestLogger
    {
    }
}
