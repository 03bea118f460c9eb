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
