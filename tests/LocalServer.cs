/*
 * Runs an HttpListener on a free loopback port, with one background loop that answers requests one
 * at a time. Every path goes into Requests. A request gets the status and body set in Files for
 * its path, or 404 with an empty body. A POST body is kept in Posts instead and answered with 200
 * and JSON whose id is the number of posts so far.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LorbeRel.Service.Tests
{
    // The download host and help desk API of the tests: answers each path in Files, anything else with 404;
    // keeps every POST body and answers it with a new id.
    internal sealed class LocalServer : IDisposable
    {
        public static int FreePort()
        {
            // Port 0 lets the OS pick an unused port; stopping the listener frees it for
            // HttpListener to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private readonly HttpListener _listener = new();

        public LocalServer()
        {
            Url = $"http://127.0.0.1:{FreePort()}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The task is discarded on purpose: the loop ends when Dispose closes the listener,
            // which makes GetContextAsync throw and Serve return.
            _ = Serve();
        }

        public string Url { get; }

        public ConcurrentDictionary<string, (int Status, string Body)> Files { get; } = new();

        public ConcurrentQueue<string> Requests { get; } = new();

        public ConcurrentQueue<(string Path, byte[] Body)> Posts { get; } = new();

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var path = context.Request.Url.AbsolutePath;
                Requests.Enqueue(path);
                var (status, body) = Files.TryGetValue(path, out var file) ? file : (404, "");
                if (context.Request.HttpMethod == "POST")
                {
                    var posted = new MemoryStream();
                    await context.Request.InputStream.CopyToAsync(posted);
                    // Enqueue comes before the count is read, so the first POST gets id 1 and the
                    // second id 2.
                    Posts.Enqueue((path, posted.ToArray()));
                    (status, body) = (200, $"{{\"id\":{Posts.Count}}}");
                }

                context.Response.StatusCode = status;
                await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                context.Response.Close();
            }
        }
    }
}
