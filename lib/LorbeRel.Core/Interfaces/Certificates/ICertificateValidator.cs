namespace LorbeRel.Core.Interfaces.Certificates
{
    public interface ICertificateValidator
    {
    }
}
