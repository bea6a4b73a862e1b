// Stand-in for the help desk client: a feedback ticket with its attachments.
using System.Collections.Generic;
using System.IO;

namespace Liberation.HelpDesk.Contracts
{
    public class TicketRequest
    {
        public string Name { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string Email { get; set; }

        public List<Attachment> Attachments { get; } = new List<Attachment>();
    }

    public class Attachment
    {
        public string Name { get; set; }

        public Stream Data { get; set; }
    }
}
