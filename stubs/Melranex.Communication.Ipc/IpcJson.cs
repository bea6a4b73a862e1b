// Stand-in for the IPC library's wire format: one JSON object per line ({"service","method","args"} -> {"result"} or {"error"}).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Melranex.Communication.Ipc
{
    internal static class IpcJson
    {
        public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter(), new X509Certificate2JsonConverter() }
        });

        public static string Request(string service, string method, object[] args)
        {
            var request = new JObject
            {
                ["service"] = service,
                ["method"] = method,
                ["args"] = JArray.FromObject(args ?? Array.Empty<object>(), Serializer)
            };
            return request.ToString(Formatting.None);
        }

        public static string Result(object result) =>
            new JObject { ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, Serializer) }.ToString(Formatting.None);

        public static string Error(string message) => new JObject { ["error"] = message }.ToString(Formatting.None);

        public static StreamWriter CreateWriter(Stream stream) => new StreamWriter(stream, leaveOpen: true) { AutoFlush = true };

        public static StreamReader CreateReader(Stream stream) => new StreamReader(stream, leaveOpen: true);

        // Sends one request line and reads its reply line; an {"error"} reply becomes IpcCallException.
        public static async Task<JToken> CallAsync(StreamReader reader, StreamWriter writer, string service, string method, object[] args)
        {
            await writer.WriteLineAsync(Request(service, method, args));
            var line = await reader.ReadLineAsync();
            if (line == null)
            {
                throw new IOException("The pipe was closed before the reply came");
            }

            var reply = JObject.Parse(line);
            if (reply["error"] != null)
            {
                throw new IpcCallException((string)reply["error"]);
            }

            return reply["result"];
        }
    }

    internal class IpcCallException : Exception
    {
        public IpcCallException(string message)
            : base(message)
        {
        }
    }

    internal class X509Certificate2JsonConverter : JsonConverter<X509Certificate2>
    {
        public override void WriteJson(JsonWriter writer, X509Certificate2 value, JsonSerializer serializer)
        {
            writer.WriteValue(Convert.ToBase64String(value.RawData));
        }

        public override X509Certificate2 ReadJson(JsonReader reader, Type objectType, X509Certificate2 existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var base64 = reader.Value as string;
            return string.IsNullOrEmpty(base64) ? null : X509CertificateLoader.LoadCertificate(Convert.FromBase64String(base64));
        }
    }
}
