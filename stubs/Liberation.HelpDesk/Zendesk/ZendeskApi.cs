// Stand-in for the help desk API client: POST uploads?filename=<name> (raw body) and POST tickets (JSON)
// relative to the HttpClient's base address (from a setting); each answers a JSON object with a new "id".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Liberation.HelpDesk.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Liberation.HelpDesk.Zendesk
{
    public class ZendeskApi : IHelpDesk
    {
        private readonly HttpClient _httpClient;

        public ZendeskApi(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<string> UploadAttachment(string name, Stream data)
        {
            var content = new StreamContent(data);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            var reply = await PostAsync("uploads?filename=" + Uri.EscapeDataString(name ?? "attachment"), content).ConfigureAwait(false);
            return reply.ToString();
        }

        public async Task<long> CreateTicket(TicketRequest ticket, IReadOnlyList<string> uploadTokens)
        {
            var body = JsonConvert.SerializeObject(new
            {
                name = ticket.Name,
                email = ticket.Email,
                subject = ticket.Subject,
                message = ticket.Message,
                uploads = uploadTokens
            });
            var reply = await PostAsync("tickets", new StringContent(body, Encoding.UTF8, "application/json")).ConfigureAwait(false);
            return reply.ToObject<long>();
        }

        private async Task<JToken> PostAsync(string relativeUri, HttpContent content)
        {
            using var response = await _httpClient.PostAsync(relativeUri, content).ConfigureAwait(false);
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"Help desk {relativeUri} answered {(int)response.StatusCode}: {text}");
            }

            var json = JObject.Parse(text);
            return json["id"] ?? throw new InvalidDataException($"Help desk {relativeUri} answered without an id: {text}");
        }
    }
}
