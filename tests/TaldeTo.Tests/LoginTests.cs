/*
 * Checks the root object and the Login calls. The first test shows that settings made on the root
 * reach each service object it hands out, and that UsePreconfigProxy behaves as one shared
 * setting. The others read user settings, client sites and client lists from the in-process
 * gateway, synchronously and through the async forms, including what a refused login answers.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace TaldeTo.Tests
{
    [Collection("gateway")]
    public class LoginTests
    {
        readonly GatewayFixture gateway;

        public LoginTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public void RootSettingsReachEveryServiceAndPreconfigProxyCanBeSetLater()
        {
            var root = gateway.Root();
            // No request is made in this test, so the proxy is only compared by reference.
            var proxy = new WebProxy("http://127.0.0.1:9");
            root.Proxy = proxy;
            root.debug = true;
            var login = root.Login;
            var transact = root.Transact;
            var reports = root.Reports;
            var images = root.Images;
            var sessions = root.Sessions;

            Assert.All(new[] { login.transURL, transact.transURL, reports.transURL, images.transURL, sessions.transURL }, u => Assert.Equal(gateway.Gateway.Url, u));
            Assert.All(new[] { login.statsURL, transact.statsURL, reports.statsURL, images.statsURL, sessions.statsURL }, u => Assert.Equal(gateway.Gateway.Url, u));
            // Assert.Same: every service holds the root's proxy instance itself.
            Assert.All(new[] { login.Proxy, transact.Proxy, reports.Proxy, images.Proxy, sessions.Proxy }, p => Assert.Same(proxy, p));
            Assert.True(login.debug && transact.debug && reports.debug && images.debug && sessions.debug);

            // Set after the services were obtained, and each of them still reports it.
            root.UsePreconfigProxy = true;
            Assert.True(login.UsePreconfigProxy && transact.UsePreconfigProxy && reports.UsePreconfigProxy && images.UsePreconfigProxy && sessions.UsePreconfigProxy);
            // Clearing it on one service clears it on the root and on every other service, so the
            // value is shared rather than held per object.
            sessions.UsePreconfigProxy = false;
            Assert.False(root.UsePreconfigProxy || login.UsePreconfigProxy || transact.UsePreconfigProxy || reports.UsePreconfigProxy || images.UsePreconfigProxy);
        }

        [Fact]
        public void GetUserSettingsReadsTheUserAndRefusesAWrongPassword()
        {
            var login = gateway.Root().Login;

            var settings = login.GetUserSettings(GatewayFixture.User, GatewayFixture.Password);
            Assert.Equal("SUCCESS", settings.response);
            Assert.Equal("Merchant", settings.usertype);
            // demo has sale, void and export rights, while force and hardware are off.
            Assert.True(settings.allowsale && settings.allowvoid && settings.export);
            Assert.False(settings.allowforce || settings.hardware);
            Assert.Equal(101, settings.defaultsiteid);
            Assert.Equal("Thank you for shopping with us", settings.messageline1);

            // A refused login still answers a settings object: response "Error", the reason in
            // description, and the rights left false.
            var refused = login.GetUserSettings(GatewayFixture.User, "wrong");
            Assert.Equal("Error", refused.response);
            Assert.Equal("Invalid username or password", refused.description);
            Assert.False(refused.allowsale);
        }

        [Fact]
        public void GetUserClientSiteReadsSitesWithTheirCheckServiceBlocks()
        {
            var login = gateway.Root().Login;

            // Site id 0 lists every site of client 100; a non-zero site id, as below, narrows the
            // list to that site.
            var reply = login.GetUserClientSite(GatewayFixture.User, GatewayFixture.Password, 100, 0);
            Assert.Equal(new[] { 101, 102 }, reply.sites.Select(s => s.siteid));
            var main = reply.sites[0];
            Assert.Equal("M-101", main.merchantid);
            Assert.Equal("1 Main Street", main.address);
            Assert.Equal("3.00", main.surcharge_percentage);
            Assert.True(main.conveniencefee_enabled);
            // ecc and cer are nested blocks of each site, read into objects of their own.
            Assert.Equal("CG-555", main.ecc.certegy_merchant_id);
            Assert.Equal("CER-77", main.cer.merchantid);
            // Site 102's ecc block is not null, and its active reads as an empty string.
            Assert.Equal("", reply.sites[1].ecc.active);

            var one = login.GetUserClientSite(GatewayFixture.User, GatewayFixture.Password, 100, 102);
            Assert.Equal("Harbor", Assert.Single(one.sites).sitename);
        }

        [Fact]
        public void GetUserClientsListsTheUsersClients()
        {
            // The clerk user sees only client 200; clientid is a string in this reply, while
            // GetUserClientSite takes an int.
            var reply = gateway.Root().Login.GetUserClients("clerk", "clerk-pass");

            var client = Assert.Single(reply.clients);
            Assert.Equal("200", client.clientid);
            Assert.Equal("Corner Cafe", client.company);
        }

        [Fact]
        public async Task AsyncFormsTakeTheHttpClientTransport()
        {
            var login = gateway.Root().Login;

            // The three calls are awaited in turn, so their requests do not overlap.
            var settings = await login.GetUserSettingsAsync(GatewayFixture.User, GatewayFixture.Password);
            // demo reaches client 200 as well, whose only site is 201, the site ReportsTests posts
            // to.
            var sites = await login.GetUserClientSiteAsync(GatewayFixture.User, GatewayFixture.Password, 200, 0);
            var clients = await login.GetUserClientsAsync(GatewayFixture.User, "wrong");

            Assert.Equal("Merchant", settings.usertype);
            Assert.Equal(201, Assert.Single(sites.sites).siteid);
            Assert.Equal("Error", clients.response);
            // A refusal leaves clients empty rather than null.
            Assert.Empty(clients.clients);
        }
    }
}
