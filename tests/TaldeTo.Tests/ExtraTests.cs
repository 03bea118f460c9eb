/*
 * Stores a keyed set of user fields against a gateid with SetExtra and reads it back with GetExtra
 * through the in-process gateway. Extra is wired to the fixture's root by setting Parent, and the
 * record is found again only by the gateid and extrakey it was stored under.
 */
using System.Collections.Generic;
using Xunit;

namespace TaldeTo.Tests
{
    [Collection("gateway")]
    public class ExtraTests
    {
        readonly Extra extra;

        public ExtraTests(GatewayFixture gateway)
        {
            extra = new Extra { Parent = gateway.Root() };
        }

        [Fact]
        public void SetExtraThenGetExtraAnswersTheStoredRecord()
        {
            var set = new Extra.SetExtraRequest { username = GatewayFixture.User, password = GatewayFixture.Password, clientid = 100, siteid = 101, gateid = 4242, extrakey = "shipping" };
            set.userfields.Add("carrier", "Post");
            set.userfields.Add("shipdate", "12/31/2025");
            var get = new Extra.GetExtraRequest { username = GatewayFixture.User, password = GatewayFixture.Password, clientid = 100, siteid = 101, gateid = 4242, extrakey = "shipping" };

            // SetExtra must run before GetExtra, which looks the record up by gateid and extrakey
            // together.
            var stored = extra.SetExtra(set);
            var reply = extra.GetExtra(get);

            Assert.Equal("SUCCESS", stored.response);
            // Both replies carry the same extraid, which ties the read to the record just written.
            Assert.Equal(stored.extraid, reply.extraid);
            Assert.Equal(4242, reply.gateid);
            Assert.Equal("shipping", reply.extrakey);
            // The user fields come back as the same name and value pairs, the date's slashes
            // included.
            Assert.Equal(new Dictionary<string, string> { { "carrier", "Post" }, { "shipdate", "12/31/2025" } }, reply.userfields);
            // Same gateid with a different extrakey matches no record, so the response is "Error".
            get.extrakey = "billing";
            Assert.Equal("Error", extra.GetExtra(get).response);
        }
    }
}
