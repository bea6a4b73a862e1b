// Stand-in for the download/CDN hosts and the help desk API: serves files from a folder (GET) and stores posted bodies (POST).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LocalHttpServer
{
    public static class Program
    {
        // Ids are numbers (the help desk API's ticket ids are) and unique across runs of the server.
        private static long _lastId = DateTime.UtcNow.Ticks;

        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[1], out var port))
            {
                Console.Error.WriteLine("usage: LocalHttpServer <folder> <port>");
                return 2;
            }

            var root = Path.GetFullPath(args[0]);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Serving {root} on http://127.0.0.1:{port}/");

            while (true)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Handle(context, root));
            }
        }

        private static async Task Handle(HttpListenerContext context, string root)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                if (request.HttpMethod == "POST")
                {
                    var id = System.Threading.Interlocked.Increment(ref _lastId);
                    var folder = Path.Combine(root, "posts");
                    Directory.CreateDirectory(folder);
                    using (var file = File.Create(Path.Combine(folder, id.ToString())))
                    {
                        await request.InputStream.CopyToAsync(file);
                    }

                    Console.WriteLine($"POST {request.Url.AbsolutePath} -> posts/{id}");
                    await Write(response, 200, "application/json", Encoding.UTF8.GetBytes($"{{\"id\":{id}}}"));
                    return;
                }

                var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
                if (request.HttpMethod != "GET" || !path.StartsWith(root, StringComparison.Ordinal) || !File.Exists(path))
                {
                    Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} -> 404");
                    await Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                    return;
                }

                Console.WriteLine($"GET {request.Url.AbsolutePath} -> {path}");
                await Write(response, 200, "application/octet-stream", await File.ReadAllBytesAsync(path));
            }
            catch (Exception e)
            {
                Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} failed: {e.Message}");
                response.Abort();
            }
        }

        private static async Task Write(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            await response.OutputStream.WriteAsync(body);
            response.Close();
        }
    }
}
