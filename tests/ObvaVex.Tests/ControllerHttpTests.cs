using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Commissioning.Mobile.Pgdx;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    public class ControllerHttpTests
    {
        [Fact]
        public void PgdxWatchReadsAndWritesAControllerTag()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var requests = new ConcurrentQueue<string>();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add($"http://127.0.0.1:{port}/");
                server.Start();
                var serving = Task.Run(() =>
                {
                    while (server.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = server.GetContext(); } catch (HttpListenerException) { return; }
                        requests.Enqueue(context.Request.Url.PathAndQuery);
                        var body = context.Request.Url.AbsolutePath.EndsWith("readGroups.json")
                            ? "{\"gs\":[{\"tgs\":[{\"name\":\"SetP\",\"value\":21.5,\"type\":4}]}]}"
                            : "true";
                        var bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });

                var manager = new PgdxManager("token", $"127.0.0.1:{port}");
                var watch = new PgdxWatch(manager, new ParameterInfo { Name = "SetP", DataKind = DataKind.FLOAT32 });

                Assert.True(watch.Read(out ValueUnion? value));
                Assert.Equal(21.5f, value.Value.REAL);

                manager.StartMonitoring();
                Assert.True(watch.Write(new ValueUnion(30.5f)));
                SpinWait.SpinUntil(() => requests.Any(r => r.Contains("writeTags")), 10000);
                manager.StopMonitoring();

                Assert.Contains(requests, r => r.Contains("writeTags") && r.Contains("t1=SetP") && r.Contains("v1=30.5"));
                server.Stop();
            }
        }
    }
}
