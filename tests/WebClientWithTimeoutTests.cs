using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace GalvoNex.DotNetExtensions.Tests {
    public class WebClientWithTimeoutTests : IDisposable {
        readonly HttpListener listener = new HttpListener();
        readonly string url;

        /// <summary>
        /// Serves "/N" as a body of N bytes, or of as many as an X-Length header asks, on a free
        /// port of 127.0.0.1.
        /// </summary>
        public WebClientWithTimeoutTests() {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => {
                while (listener.IsListening) {
                    var context = listener.GetContext();
                    var body = new byte[int.Parse(context.Request.Headers["X-Length"] ?? context.Request.Url.AbsolutePath.Substring(1))];
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();

        [Fact]
        public void DownloadDataReturnsTheBodyUpToMaxLength() {
            var client = new WebClientWithTimeout(TimeSpan.FromSeconds(10), maxLength: 100000);
            Assert.Equal(100000, client.DownloadData(url + "100000").Length);
            Assert.Throws<InvalidDataException>(() => client.DownloadData(url + "100001"));
            Assert.Equal(SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13, ServicePointManager.SecurityProtocol);
            client.BaseAddress = url;
            client.Headers["X-Length"] = "3";
            Assert.Equal(3, client.DownloadData("100").Length);
        }

        [Fact]
        public void TimeoutPastIntRangeIsRefused() {
            Assert.Throws<ArgumentOutOfRangeException>(() => new WebClientWithTimeout(TimeSpan.FromDays(30)));
        }
    }
}
