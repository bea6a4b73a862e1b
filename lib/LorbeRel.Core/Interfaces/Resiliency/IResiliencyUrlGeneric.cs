namespace LorbeRel.Core.Interfaces.Resiliency
{
    public interface IResiliencyUrlGeneric
    {
    }
}
