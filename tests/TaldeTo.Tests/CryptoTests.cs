/*
 * Exercises the crypto payment calls of one Crypto object, built from GatewayFixture's root,
 * against the in-process gateway that the fixture starts. Most tests first create a payment with
 * Pay or GateId and then query it by the gateid the gateway returned, so they rely on the gateway
 * keeping payments between calls within the shared fixture. The assertions pin the conversion
 * arithmetic, the wallet address and URI format, the HTML fragment and page, the rules for which
 * send channels go out, and the currency table.
 */
using System.Linq;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>
    /// Joining the "gateway" collection gives this class the same GatewayFixture as the other
    /// classes in it, and xUnit does not run tests of one collection in parallel, so payments
    /// created here do not interleave with other classes' requests.
    /// </summary>
    [Collection("gateway")]
    public class CryptoTests
    {
        const string User = GatewayFixture.User, Password = GatewayFixture.Password;
        readonly Crypto crypto;

        public CryptoTests(GatewayFixture gateway)
        {
            crypto = new Crypto(gateway.Root());
        }

        /// <summary>
        /// Posts a SALE as client 100, site 101, with free-text fields that hold &amp;, %, +, ? and
        /// =, so that later reads show whether they survived request encoding. amount defaults to
        /// "100.00", and the reply's gateid is a decimal string that callers parse.
        /// </summary>
        Crypto.ProcessCryptoTransactionReply Pay(string currency, string amount = "100.00")
        {
            var request = new Crypto.ProcessCryptoTransactionRequest(User, Password)
            {
                clientid = 100, siteid = 101, transtype = "SALE", amount = amount, crypto_currency = currency, firstname = "Ada", lastname = "Lovelace",
                company = "A&B", comment = "50% + tip", postback_url = "https://shop.test/cb?a=1&b=2", crypto_label = "Order 7"
            };
            return crypto.ProcessCryptoTransaction(request);
        }

        /// <summary>
        /// Creates a 25.00 ETH payment and answers its gateid as an int, for tests that need some
        /// stored payment but not its details.
        /// </summary>
        int GateId()
        {
            return int.Parse(Pay("ETH", "25.00").gateid);
        }

        [Fact]
        public void ProcessCryptoTransactionConvertsTheAmountAtTheCurrencysRateAndDeclinesAnUnknownCurrency()
        {
            var reply = Pay("BTC");
            var unknown = Pay("XYZ");
            // DOGE is in the currency table but with alive false (see the last test), and it is
            // declined like the unknown XYZ.
            var retired = Pay("DOGE");

            // BTC at the reported rate: 100.00 / 50000.00 = 0.002, written with eight decimals as
            // "0.00200000", which matches BTC's crypto_precision of 8 in the currency table.
            Assert.Equal(new[] { "Y", "0.00200000", "50000.00", "PENDING", "Order 7" }, new[] { reply.approved, reply.crypto_amount, reply.exchange_rate, reply.transaction_status, reply.label });
            // The address ends in the gateid as eight lowercase hex digits; a gateid of 1001, for
            // example, gives "000003e9".
            Assert.Equal("btc1standin" + int.Parse(reply.gateid).ToString("x8"), reply.wallet_address);
            // The URI joins the bitcoin: scheme, the wallet address and the converted amount as a
            // query parameter.
            Assert.Equal("bitcoin:" + reply.wallet_address + "?amount=0.00200000", reply.uri);
            // Both timestamps are parsed as long, and expiry comes exactly 900 after the start.
            Assert.Equal(900, long.Parse(reply.expires_timestamp) - long.Parse(reply.start_timestamp));
            Assert.Equal("N", unknown.approved);
            Assert.Equal("Declined: unknown crypto currency", unknown.description);
            Assert.Equal("N", retired.approved);
        }

        [Fact]
        public void GetCryptoTransactionAnswersTheStoredPayment()
        {
            var paid = Pay("ETH", "25.00");

            var reply = crypto.GetCryptoTransaction(new Crypto.GetCryptoTransactionRequest(User, Password) { gateid = int.Parse(paid.gateid) });

            // The stored ETH amount "0.010000" is 25.00 divided by 0.01, which implies a rate of
            // 2500, and is written with six decimals rather than BTC's eight.
            Assert.Equal(new[] { paid.gateid, "0.010000", paid.wallet_address, "ETH", "Ada" }, new[] { reply.gateid, reply.crypto_amount, reply.wallet_address, reply.crypto_currency, reply.firstname });
        }

        [Fact]
        public void GetCryptoTransactionStatusAnswersTheStoredPaymentAsPosted()
        {
            int gateid = GateId();

            var reply = crypto.GetCryptoTransactionStatus(new Crypto.GetCryptoTransactionStatusRequest(User, Password) { gateid = gateid });
            // 999999 is a gateid no test creates; the status call answers approved "E" for it, not
            // the "N" of a declined payment.
            var unknown = crypto.GetCryptoTransactionStatus(new Crypto.GetCryptoTransactionStatusRequest(User, Password) { gateid = 999999 });

            // company and comment come back exactly as Pay sent them, so their &, % and + were
            // encoded on the way out and decoded on the way back; siteid comes back as a string.
            Assert.Equal(new[] { "A&B", "50% + tip", "Lovelace", "101", "25.00", "UNCONFIRMED" },
                new[] { reply.company, reply.comment, reply.lastname, reply.siteid, reply.amount, reply.blockchain_status });
            Assert.Equal("E", unknown.approved);
        }

        [Fact]
        public void GetCryptoTransactionHtmlAnswersAFragmentWithScriptOnlyWhenAsked()
        {
            var paid = Pay("BTC", "50.00");
            int gateid = int.Parse(paid.gateid);

            // The two requests differ only in the last argument, which decides whether the
            // fragment carries a script element.
            var plain = crypto.GetCryptoTransactionHTML(new Crypto.GetCryptoTransactionHTMLRequest(User, Password, gateid, false));
            var scripted = crypto.GetCryptoTransactionHTML(new Crypto.GetCryptoTransactionHTMLRequest(User, Password, gateid, true));

            // 50.00 at 50000.00 per BTC gives 0.001, again written with eight decimals.
            Assert.StartsWith("<div class=\"crypto-payment\"><p>Send 0.00100000 BTC to</p>", plain.html);
            Assert.Contains(paid.wallet_address, plain.html);
            Assert.DoesNotContain("<script>", plain.html);
            Assert.Contains("<script>", scripted.html);
        }

        [Fact]
        public void GetCryptoHtmlPageWrapsTheFragmentInAPage()
        {
            int gateid = GateId();

            var page = crypto.GetCryptoHTMLPage(new Crypto.GetCryptoHTMLPageRequest(User, Password, gateid, false)).html;

            Assert.StartsWith("<html><head><title>Crypto payment " + gateid + "</title>", page);
            Assert.Contains("<body><div class=\"crypto-payment\">", page);
            // For an unknown gateid the html is empty and the reason is only in recvdata, the raw
            // reply text, from which Utility.XMLExtract reads the description element.
            var unknown = crypto.GetCryptoHTMLPage(new Crypto.GetCryptoHTMLPageRequest(User, Password, 999999, true));
            Assert.Equal("", unknown.html);
            Assert.Equal("Unknown gateid", Utility.XMLExtract(unknown.recvdata, "description"));
        }

        [Fact]
        public void SendCryptoWalletSendsOnEachChannelThatHasItsFlagAndAddress()
        {
            // After the gateid come flag and address pairs for SMS, email and CC. SMS has "yes"
            // and a number and is sent; email has "yes" but a blank address, and CC has "no", and
            // neither is sent.
            var reply = crypto.SendCryptoWallet(new Crypto.SendCryptoWalletRequest(User, Password, GateId(), "yes", "5551234567", "yes", "", "no", ""));

            Assert.Equal(new[] { "sent", "not sent", "not sent" }, new[] { reply.sms_result.status, reply.email_result.status, reply.cc_result.status });
        }

        [Fact]
        public void GetCryptoCurrenciesListsTheTable()
        {
            var reply = crypto.GetCryptoCurrencies(new Crypto.GetCryptoCurrenciesRequest(User, Password, 100, 101));

            // The currencies come back in table order, and the retired DOGE is still listed,
            // marked not alive.
            Assert.Equal(new[] { "BTC", "ETH", "DOGE" }, reply.currencies.Select(c => c.crypto_currency));
            Assert.Equal(new[] { true, true, false }, reply.currencies.Select(c => c.alive));
            // BTC's precision of 8 is the number of decimals in every BTC amount asserted above.
            Assert.Equal(new[] { 8, 12 }, new[] { reply.currencies[0].crypto_precision, reply.currencies[1].crypto_confirmations });
        }
    }
}
