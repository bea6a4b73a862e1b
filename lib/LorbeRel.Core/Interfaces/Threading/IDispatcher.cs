namespace LorbeRel.Core.Interfaces.Threading
{
    public interface IDispatcher
    {
    }
}
