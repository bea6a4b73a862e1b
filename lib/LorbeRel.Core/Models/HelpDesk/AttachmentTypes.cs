namespace LorbeRel.Core.Models.HelpDesk
{
    public enum AttachmentTypes
    {
        File,
        Image
    }
}
