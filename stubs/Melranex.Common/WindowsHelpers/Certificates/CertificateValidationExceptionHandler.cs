// Stand-in for the Windows helpers' certificate validation exception handler (registered only; nothing calls it).
namespace Melranex.Common.WindowsHelpers.Certificates
{
    public class CertificateValidationExceptionHandler
    {
    }
}
