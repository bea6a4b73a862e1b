// Stand-in for the help desk client: uploads each attachment, then creates the ticket that names the uploads.
using System.Collections.Generic;
using System.Threading.Tasks;
using Liberation.HelpDesk.Contracts;
using Melranex.Logging;
using Melranex.Logging.Abstractions;

namespace Liberation.HelpDesk
{
    public class HelpDeskClient : IHelpDeskClient
    {
        private readonly IHelpDesk _helpDesk;
        private readonly ILog _log = LogProvider.GetCurrentClassLogger();

        public HelpDeskClient(IHelpDesk helpDesk)
        {
            _helpDesk = helpDesk;
        }

        public async Task<long> SendTicket(TicketRequest ticket)
        {
            var tokens = new List<string>();
            foreach (var attachment in ticket.Attachments)
            {
                var token = await _helpDesk.UploadAttachment(attachment.Name, attachment.Data).ConfigureAwait(false);
                _log.Info($"Uploaded attachment {attachment.Name}: {token}");
                tokens.Add(token);
            }

            var id = await _helpDesk.CreateTicket(ticket, tokens).ConfigureAwait(false);
            _log.Info($"Ticket \"{ticket.Subject}\" created with id {id} and {tokens.Count} uploads");
            return id;
        }
    }
}
