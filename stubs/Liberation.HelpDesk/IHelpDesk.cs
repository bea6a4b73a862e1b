// Stand-in for the help desk client: the help desk HTTP API (uploads, then the ticket naming them).
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Liberation.HelpDesk.Contracts;

namespace Liberation.HelpDesk
{
    public interface IHelpDesk
    {
        Task<string> UploadAttachment(string name, Stream data);

        Task<long> CreateTicket(TicketRequest ticket, IReadOnlyList<string> uploadTokens);
    }
}
