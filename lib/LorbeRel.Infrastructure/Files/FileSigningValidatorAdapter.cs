/*
 * Declares an IFileSigningValidator implementation whose body has no members.
 */
using LorbeRel.Core.Interfaces.Files;

namespace LorbeRel.Infrastructure.Files
{
    public class FileSigningValidatorAdapter : IFileSigningValidator
    {
    }
}
