/*
 * Runs a throwaway HTTP server on loopback that answers 401 for one path and 404 for every other
 * path, then checks that WebApi.GetServerData raises a different exception for each.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SecurOs.Client;
using SecurOs.Common;
using Xunit;

namespace SecurOs.Tests
{
    public class WebApiTests
    {
        [Fact]
        public void RefusedLoginAndMissingResourceGetTheirOwnExceptions()
        {
            // Port 0 makes the OS choose a free port, and the probe is stopped so HttpListener can
            // bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        // AbsolutePath leaves out the query string, so the /control request gets
                        // 404.
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/api/v1/persons" ? 401 : 404;
                        // The Basic challenge is sent with both statuses, so only the status code
                        // tells the two cases apart.
                        context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"server\"");
                        context.Response.Close();
                    }
                });

                Assert.Throws<UnauthorizedAccessException>(() => WebApi.GetServerData($"http://127.0.0.1:{port}/api/v1/persons", "admin", "wrong"));
                Assert.Throws<ResourceNotFoundException>(() => WebApi.GetServerData($"http://127.0.0.1:{port}/control?method=get_archive_info&id=9", "admin", "admin"));
            }
        }
    }
}
