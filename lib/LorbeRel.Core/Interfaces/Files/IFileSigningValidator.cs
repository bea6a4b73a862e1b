namespace LorbeRel.Core.Interfaces.Files
{
    public interface IFileSigningValidator
    {
    }
}
