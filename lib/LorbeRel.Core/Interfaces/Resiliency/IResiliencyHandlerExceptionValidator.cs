namespace LorbeRel.Core.Interfaces.Resiliency
{
    public interface IResiliencyHandlerExceptionValidator
    {
    }
}
