/*
 * Service name and image path; an empty name means no service was found.
 */
namespace LorbeRel.WinDivert.Utils.Model
{
    public class ServiceDescriptor
    {
        public string ServiceName { get; set; }

        public string ImagePath { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(ServiceName);
    }
}
