// Stand-in for the help desk client: sends a ticket with its attachments.
using System.Threading.Tasks;
using Liberation.HelpDesk.Contracts;

namespace Liberation.HelpDesk
{
    public interface IHelpDeskClient
    {
        Task<long> SendTicket(TicketRequest ticket);
    }
}
