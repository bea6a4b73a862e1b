namespace LorbeRel.Core.Interfaces.Updates
{
    public interface IUpdateUrlResolver
    {
        string Resolve();
    }
}
