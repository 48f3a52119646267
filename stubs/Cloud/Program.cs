// Stand-in for the Welsalia/Tera cloud, written from what the app sends and reads (Mobile/Welsalia/WelsaliaAPI.cs,
// WelsaliaManager.cs, WelsaliaWatch.cs, UI/ViewModels/RemotePlantsViewModel.cs, MobileWorkspace.WelsaliaLogin):
// the base-URL calls on http://127.0.0.1:<port>/api (the app's settings.ini [WELSALIA] BaseURL points there)
// and the tenant calls on https://127.0.0.1:<tls>/api (the tenant the user types is "127.0.0.1:<tls>"), the
// latter with a self-signed certificate for 127.0.0.1/localhost made at start, whose PEM goes to --cert for the
// app's side to trust (SSL_CERT_FILE). HTTP/1.1 is spoken by hand over TcpListener (and SslStream): one request
// a connection. Runs until killed.
// Usage: Cloud --product <folder> --port <port> --tls <port> --cert <pem file> --user <name>:<password>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Cloud
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(Argument(args, "--port"));
            int tlsPort = int.Parse(Argument(args, "--tls"));
            string[] user = Argument(args, "--user").Split(':', 2);
            var cloud = new CloudService(Argument(args, "--product"), user[0], user.ElementAtOrDefault(1) ?? string.Empty,
                new[] { $"127.0.0.1:{tlsPort}", $"localhost:{tlsPort}" });

            X509Certificate2 certificate = MakeCertificate();
            string pemPath = Path.GetFullPath(Argument(args, "--cert"));
            Directory.CreateDirectory(Path.GetDirectoryName(pemPath));
            File.WriteAllText(pemPath, certificate.ExportCertificatePem() + "\n");

            Listen(port, null, cloud.HandleBase);
            Listen(tlsPort, certificate, cloud.HandleTenant);
            Console.WriteLine($"Cloud stand-in: base URL http://127.0.0.1:{port}/api, tenant 127.0.0.1:{tlsPort} (certificate {pemPath})");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Argument(string[] args, string name)
        {
            int index = Array.IndexOf(args, name);
            if (index < 0 || index + 1 >= args.Length)
            {
                throw new ArgumentException($"Missing {name}. Usage: Cloud --product <folder> --port <port> --tls <port> --cert <pem file> --user <name>:<password>");
            }
            return args[index + 1];
        }

        /// <summary>
        /// A self-signed server certificate for 127.0.0.1 and localhost, valid for a year
        /// </summary>
        private static X509Certificate2 MakeCertificate()
        {
            var request = new CertificateRequest("CN=127.0.0.1", ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
            var names = new SubjectAlternativeNameBuilder();
            names.AddIpAddress(IPAddress.Loopback);
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        private static void Listen(int port, X509Certificate2 certificate, Func<Request, Response> handle)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, certificate, handle)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client, X509Certificate2 certificate, Func<Request, Response> handle)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    if (certificate != null)
                    {
                        var ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(certificate);
                        stream = ssl;
                    }
                    var request = Request.Read(stream);
                    if (request == null)
                    {
                        return;
                    }
                    Response response;
                    try
                    {
                        response = handle(request);
                    }
                    catch (Exception exception)
                    {
                        // A body that is not the JSON expected
                        bool bad = exception is JsonException || exception is FormatException || exception is InvalidCastException || exception is NullReferenceException;
                        response = new Response(bad ? 400 : 500, new { error = exception.Message });
                    }
                    response.Write(stream, request.Method == "HEAD");
                }
            }
            catch (Exception exception) when (exception is IOException || exception is AuthenticationException || exception is SocketException)
            {
                // The client went away or refused the certificate
                Console.Error.WriteLine($"Cloud stand-in: {exception.Message}");
            }
        }
    }

    /// <summary>
    /// An HTTP/1.1 request: method, path (unescaped segments), query, headers (lower-case names) and body
    /// </summary>
    public class Request
    {
        public string Method;
        public string[] Segments;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string Body = string.Empty;

        public string Header(string name) => Headers.TryGetValue(name, out string value) ? value : null;

        public static Request Read(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[^4] != '\r' || head[^3] != '\n' || head[^2] != '\r' || head[^1] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0 || head.Count > 65536)
                {
                    return null;
                }
                head.Add((byte)b);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
            string[] first = lines[0].Split(' ');
            var request = new Request { Method = first[0] };
            foreach (string line in lines.Skip(1).Where(line => line.Contains(':')))
            {
                int colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
            }

            string[] target = first.ElementAtOrDefault(1)?.Split('?', 2) ?? new[] { "/" };
            request.Segments = target[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            foreach (string pair in (target.ElementAtOrDefault(1) ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                request.Query[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts.ElementAtOrDefault(1) ?? string.Empty);
            }

            if (int.TryParse(request.Header("content-length"), out int length) && length > 0)
            {
                var body = new byte[length];
                stream.ReadExactly(body);
                request.Body = Encoding.UTF8.GetString(body);
            }
            return request;
        }
    }

    /// <summary>
    /// A JSON answer
    /// </summary>
    public class Response
    {
        public readonly int Status;
        public readonly object Body;

        public Response(int status, object body)
        {
            Status = status;
            Body = body;
        }

        public void Write(Stream stream, bool headOnly)
        {
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Body));
            string head = $"HTTP/1.1 {Status} {(HttpStatusCode)Status}\r\nContent-Type: application/json; charset=utf-8\r\n" +
                          $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            if (!headOnly)
            {
                stream.Write(body);
            }
            stream.Flush();
        }
    }
}
