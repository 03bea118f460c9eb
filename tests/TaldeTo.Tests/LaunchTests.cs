/*
 * Checks how Launch builds and reads app-launch URIs: a transaction request and a configuration
 * are serialized into a URI on one of two schemes, and the parsing helpers read back the action,
 * the source, the success URI and the fields. No gateway is involved; all the work is on strings.
 * Values holding &, spaces and ? check that escaping round-trips.
 */
using System;
using Xunit;

namespace TaldeTo.Tests
{
    public class LaunchTests
    {
        /// <summary>
        /// The password holds &amp; and clienttransref a space, and both must be escaped in the URI
        /// to read back intact.
        /// </summary>
        static Launch.TransactionRequest Request()
        {
            return new Launch.TransactionRequest { username = "demo", password = "p&ss", clientid = 100, siteid = 101, transtype = "SALE", amount = "12.50", clienttransref = "INV 7" };
        }

        [Fact]
        public void TheAppLaunchUriCarriesTheConfigAndRequestInBothSchemes()
        {
            var config = new Launch.TransactionConfig { cfg_tip = "0" };
            // The two builders differ in the scheme, dotted or hyphenated, as the last two
            // assertions show.
            var dotted = Launch.TransactionWithTaldeToApp("My Shop", "myshop://done?order=7", config, Request());
            var hyphenated = Launch.TransactionWithTaldeToAppWin8("My Shop", "myshop://done?order=7", config, Request());

            foreach (var uri in new[] { dotted, hyphenated })
            {
                // xCallBackUrl parses the action, the source name and the success URI out of the
                // launch URI.
                var callback = new Launch.xCallBackUrl(uri.OriginalString);
                var request = new Launch.TransactionRequest();
                request.Deserialize(uri.OriginalString);
                // readConfig starts at "1", so reading "0" proves Deserialize overwrote it from
                // the URI.
                var readConfig = new Launch.TransactionConfig { cfg_tip = "1" };
                readConfig.Deserialize(uri.OriginalString);

                Assert.Equal(new[] { "ProcessTransaction", "My Shop", "myshop://done?order=7" }, new[] { callback.action, callback.xSource, callback.xSuccess });
                // clientid and siteid come back as ints, and the strings with & and a space come
                // back unescaped.
                Assert.Equal(new object[] { "p&ss", 100, 101, "INV 7", "12.50" }, new object[] { request.password, request.clientid, request.siteid, request.clienttransref, request.amount });
                Assert.Equal("0", readConfig.cfg_tip);
            }
            Assert.Equal("app.taldeto.com", new Launch.xCallBackUrl(dotted.OriginalString).protocol);
            Assert.Equal("app-taldeto-com", new Launch.xCallBackUrl(hyphenated.OriginalString).protocol);
        }

        [Fact]
        public void ATransactionReplySerializedOntoTheSuccessUriReadsBack()
        {
            // description holds & and cvv2reply is null, to show how both serialize.
            var sent = new Launch.TransactionReply { response = "SUCCESS", approved = "Y", gateid = "1001", authcode = "A01001", approvedamt = "12.50", description = "Approved & done", cvv2reply = null };

            var read = new Launch.TransactionReply();
            // Serialize yields a query string, appended here to the success URI as the caller's
            // app would receive it.
            read.Deserialize("myshop://done?" + sent.Serialize());

            // The null cvv2reply reads back as an empty string.
            Assert.Equal(new[] { "SUCCESS", "Y", "1001", "A01001", "12.50", "Approved & done", "" },
                new[] { read.response, read.approved, read.gateid, read.authcode, read.approvedamt, read.description, read.cvv2reply });
            // A new reply has approved "U" before anything is read into it.
            Assert.Equal("U", new Launch.TransactionReply().approved);
        }

        [Fact]
        public void TheWrappedLaunchUriGivesItsValueAndProtocolAndTheWrappedUriItsAction()
        {
            // A null config is allowed.
            string launch = Launch.TransactionWithTaldeToApp("My Shop", "myshop://done", null, Request()).OriginalString;
            // The launch URI is wrapped as the escaped value of encodedLaunchUri.
            string wrapped = "/Protocol?encodedLaunchUri=" + Uri.EscapeDataString(launch);

            // GetEncodedLaunchUriValue unescapes the parameter back to the exact launch URI.
            Assert.Equal(launch, Launch.GetEncodedLaunchUriValue(wrapped));
            // GetURIProtocol reaches through the wrapping to the launch URI's scheme.
            Assert.Equal("app.taldeto.com", Launch.GetURIProtocol(wrapped));
            Assert.Equal("ProcessTransaction", Launch.GetURIAction(launch));
            // A URI without an action answers "" rather than null.
            Assert.Equal("", Launch.GetURIAction("myshop://done?x=1"));
        }
    }
}
