namespace LorbeRel.Core.Interfaces.Network
{
    public interface IInternetOptionsWrapper
    {
    }
}
