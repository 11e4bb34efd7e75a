/*
 * Serves two answers from a local HttpListener and checks that PluginVersionHelper.GetLastVersion
 * returns the trimmed body of a 200 answer and null for a 404.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Plugin.SailPlay.App.Helpers;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class PluginVersionHelperTests
    {
        [Fact]
        public async Task VersionIsTheCleanedBodyOfAnOkAnswerAndNullOtherwise()
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // for the HttpListener to take.
            var tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            var port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            tcpListener.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var server = Task.Run(() =>
            {
                // Exactly two requests are answered, one per call below; any path but the version
                // path gets 404.
                for (var i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    var found = context.Request.Url.AbsolutePath == "/sailplay/plugin/release/version";
                    context.Response.StatusCode = found ? 200 : 404;
                    var body = Encoding.UTF8.GetBytes(found ? "{ 1.2.3 }\n" : "not found");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            Assert.Equal("1.2.3", PluginVersionHelper.GetLastVersion($"http://127.0.0.1:{port}/", "sailplay", "release"));
            Assert.Null(PluginVersionHelper.GetLastVersion($"http://127.0.0.1:{port}/", "other", "release"));
            // Fails if the server loop has not finished within five seconds.
            await server.WaitAsync(TimeSpan.FromSeconds(5));
        }
    }
}
