/*
 * Tests the Http helper on its own, posting to the in-process gateway's login endpoint in
 * synchronous and asynchronous form, and to a port where nothing listens. Each reply carries the
 * status Code, the body Content, the Headers and a Message, and the tests show which of these
 * reports a refused login, an unknown path and a failed connection.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace TaldeTo.Tests
{
    [Collection("gateway")]
    public class HttpTests
    {
        readonly GatewayFixture gateway;

        public HttpTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public async Task PostAndPostAsyncAnswerTheEndpointsStatusAndContent()
        {
            string url = gateway.Gateway.Url + "/wswebservices/login.asmx/GetUserClients";

            var sync = new Http().Post(url, "username=demo&password=demo-pass");
            // A wrong password still gets HTTP 200: the failure is reported inside the XML body,
            // not in the status code.
            var async = await new Http { KeepAlive = false }.PostAsync(url, "username=demo&password=wrong", accept: "text/xml", timeout: 5);

            Assert.Equal(200, sync.Code);
            Assert.Contains("<company>Demo Shop</company>", sync.Content);
            Assert.Contains(sync.Headers, h => h.Key == "Content-Type" && h.Value.StartsWith("text/xml"));
            Assert.Equal(200, async.Code);
            Assert.Contains("<response>Error</response>", async.Content);
            // A path the gateway does not serve gives a plain HTTP 404.
            Assert.Equal(404, new Http().Post(gateway.Gateway.Url + "/nowhere", "").Code);
        }

        [Fact]
        public void ARefusedConnectionGivesTheErrorCode()
        {
            // Port 0 lets the OS pick a free port, and stopping the listener at once leaves that
            // port with nothing listening, so the connection is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var reply = new Http().Post("http://127.0.0.1:" + port + "/", "a=1");

            // A refused connection has no HTTP status, so Code carries Http.StatusCode.Error and
            // Message the exception text.
            Assert.Equal((int)Http.StatusCode.Error, reply.Code);
            Assert.StartsWith("Unexpected exception: ", reply.Message);
        }
    }
}
