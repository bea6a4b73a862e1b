// Example of the desktop app's side of the IPC pipe: calls the service and serves a callback pipe.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IpcClient
{
    public static class Program
    {
        private const string PipePrefix = "DraviRel\\LorbeRel\\";
        private const string ServicePipe = PipePrefix + "LorbeRelService";

        public static async Task<int> Main(string[] args)
        {
            var pipe = ServicePipe;
            if (args.Length >= 2 && args[0] == "--pipe")
            {
                pipe = args[1];
                args = args.Skip(2).ToArray();
            }

            if (args.Length >= 3 && args[0] == "call")
            {
                return await Call(pipe, args[1], args[2], args.Skip(3).ToArray());
            }

            if (args.Length == 2 && args[0] == "listen")
            {
                await Listen(PipePrefix + args[1]);
                return 0;
            }

            Console.Error.WriteLine("usage: IpcClient [--pipe <name>] call <Interface> <Method> [json args...]");
            Console.Error.WriteLine("       IpcClient listen <Interface>");
            return 2;
        }

        private static async Task<int> Call(string pipe, string service, string method, string[] args)
        {
            var request = new JObject
            {
                ["service"] = service,
                ["method"] = method,
                ["args"] = new JArray(args.Select(ParseArgument))
            };

            using (var stream = new NamedPipeClientStream(".", pipe, PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                try
                {
                    await stream.ConnectAsync(5000);
                }
                catch (TimeoutException)
                {
                    Console.Error.WriteLine($"Nobody listens on pipe {pipe}");
                    return 1;
                }

                using (var reader = new StreamReader(stream))
                using (var writer = new StreamWriter(stream) { AutoFlush = true })
                {
                    await writer.WriteLineAsync(request.ToString(Formatting.None));
                    var reply = await reader.ReadLineAsync();
                    Console.WriteLine(reply);
                    return reply != null && JObject.Parse(reply)["error"] == null ? 0 : 1;
                }
            }
        }

        // A word that is not JSON (e.g. an unquoted GUID) is sent as a string.
        private static JToken ParseArgument(string arg)
        {
            try
            {
                return JToken.Parse(arg);
            }
            catch (JsonReaderException)
            {
                return new JValue(arg);
            }
        }

        private static async Task Listen(string pipe)
        {
            Console.Error.WriteLine($"Listening on pipe {pipe}; Ctrl+C stops");
            while (true)
            {
                var stream = new NamedPipeServerStream(pipe, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
                    PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await stream.WaitForConnectionAsync();
                _ = Task.Run(() => Answer(stream));
            }
        }

        private static async Task Answer(NamedPipeServerStream stream)
        {
            using (stream)
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream) { AutoFlush = true })
            {
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        Console.WriteLine(line);
                        await writer.WriteLineAsync("{\"result\":null}");
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
