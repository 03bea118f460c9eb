using System;
using GatewayStandIn;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>
    /// Starts the gateway's stand-in in-process on a free loopback port for every test of the
    /// collection, and hands out roots pointed at it.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        public const string User = "demo";
        public const string Password = "demo-pass";
        public readonly Gateway Gateway = new Gateway();

        public GatewayFixture()
        {
            Gateway.Start();
        }

        public TaldeTo Root()
        {
            return new TaldeTo { transURL = Gateway.Url, statsURL = Gateway.Url };
        }

        /// <summary>A card request for the demo user on a site of client 100.</summary>
        public static Transact.ProcessTransactionRequest Card(string transtype, string cardnumber, string amount, int siteid = 101)
        {
            return new Transact.ProcessTransactionRequest(User, Password)
            {
                clientid = 100, siteid = siteid, transtype = transtype, cardnumber = cardnumber, amount = amount,
                expmonth = "12", expyear = "30", firstname = "Ada", lastname = "Lovelace", clerkname = "Sam"
            };
        }

        public void Dispose()
        {
            Gateway.Stop();
        }
    }

    [CollectionDefinition("gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }
}
