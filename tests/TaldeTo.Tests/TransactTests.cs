/*
 * Tests the Transact client against the shared gateway fixture. It covers card and check
 * transactions, follow-ups that name a stored gateid, batch closing, surcharge, fee and BIN
 * lookups, the XML round trip of a request, and the static transaction log. Most requests come
 * from GatewayFixture.Card, given a transaction type, card number, amount and optionally a site.
 * Replies are checked field by field, and Gateway.Received lets a test see what the gateway was
 * sent. Expected counts and fees depend on fixture state such as the BIN table and site settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>
    /// Shares the fixture with SessionsTests, so xUnit never runs these tests at the same time as
    /// those.
    /// </summary>
    [Collection("gateway")]
    public class TransactTests
    {
        /// <summary>
        /// The fixture approves Visa and reports it as VISA. Discover matches health-card records
        /// in the BIN table.
        /// </summary>
        const string Visa = "4111111111111111", Discover = "6011000000000004";
        /// <summary>
        /// Kept so tests can read what the gateway received and build a root with debug turned on.
        /// </summary>
        readonly GatewayFixture gateway;
        readonly Transact transact;

        public TransactTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
            transact = gateway.Root().Transact;
        }

        [Fact]
        public void ProcessTransactionApprovesAValidCardAndDeclinesAnInvalidOne()
        {
            var sale = transact.ProcessTransaction(GatewayFixture.Card("SALE", Visa, "25.00"));
            Assert.Equal("Y", sale.approved);
            Assert.Equal("25.00", sale.approvedamt);
            Assert.Equal("1111", sale.last4);
            Assert.Equal("VISA", sale.cardtype);
            Assert.Equal("Ada", sale.firstname);
            // Same auth-code rule as for sessions: "A" plus the gateid padded to five digits.
            Assert.Equal("A" + int.Parse(sale.gateid).ToString("D5"), sale.authcode);

            var declined = transact.ProcessTransaction(GatewayFixture.Card("SALE", "4111111111111112", "25.00"));
            Assert.Equal("N", declined.approved);
            Assert.Equal("Declined: invalid card number", declined.description);
            // A declined transaction still gets a gateid of its own.
            Assert.NotEqual(sale.gateid, declined.gateid);
        }

        [Fact]
        public void ProcessTransactionWithAWrongPasswordGivesApprovedE()
        {
            var request = GatewayFixture.Card("SALE", Visa, "5.00");
            request.password = "wrong";

            var reply = transact.ProcessTransaction(request);

            // A login failure gives approved "E" and an empty gateid, rather than a decline or an
            // exception.
            Assert.Equal("E", reply.approved);
            Assert.Equal("Invalid username or password", reply.description);
            Assert.Equal("", reply.gateid);
        }

        [Fact]
        public void VoidAndCaptureActOnTheStoredTransactionAndAnUnknownGateidIsAnError()
        {
            var auth = transact.ProcessTransaction(GatewayFixture.Card("AUTH", Visa, "40.00"));
            // The two-argument constructor sets the credentials, and CAPTURE names the AUTH's
            // gateid.
            var capture = new Transact.ProcessTransactionRequest(GatewayFixture.User, GatewayFixture.Password) { transtype = "CAPTURE", gateid = int.Parse(auth.gateid) };
            // 999999 is outside the gateids this test issued, so VOID must come back as an error.
            var voided = new Transact.ProcessTransactionRequest(GatewayFixture.User, GatewayFixture.Password) { transtype = "VOID", gateid = 999999 };

            // Capture answers with the authorization's gateid instead of a new one.
            Assert.Equal(auth.gateid, transact.ProcessTransaction(capture).gateid);
            Assert.Equal("E", transact.ProcessTransaction(voided).approved);
        }

        [Fact]
        public void CheckSaleCarriesItsEccResponseAsAdditionalFields()
        {
            // Routing, account and check numbers with no card number make this a check sale.
            var request = new Transact.ProcessTransactionRequest(GatewayFixture.User, GatewayFixture.Password)
            {
                clientid = 100, siteid = 101, transtype = "SALE", amount = "80.00", routeno = "021000021", accountno = "123456789", checkno = "1001"
            };

            var reply = transact.ProcessTransaction(request);

            Assert.Equal("Y", reply.approved);
            // The check processor's response fields are reached through GetAdditionalField.
            // ReferenceNumber is "ECC" plus the gateid, and message2 names the account's last four
            // digits.
            Assert.Equal("Bank 021000021", reply.GetAdditionalField("financialinstitution"));
            Assert.Equal("ECC" + reply.gateid, reply.GetAdditionalField("ReferenceNumber"));
            Assert.Equal("ACCOUNT ENDING 6789", reply.GetAdditionalField("message2"));
            // The additional responsecode "00" is separate from the reply's own responsecode "0".
            Assert.Equal("00", reply.GetAdditionalField("responsecode"));
            Assert.Equal("0", reply.responsecode);
        }

        [Fact]
        public void IndustrySpecificFieldsReachTheGateway()
        {
            var request = GatewayFixture.Card("SALE", Visa, "120.00");
            // Entries in industry_specifics must reach the gateway under their own names, which
            // Received then looks up.
            request.industry_specifics.Add("roomnumber", "214");
            request.industry_specifics.Add("checkindate", "12/01/2026");

            var reply = transact.ProcessTransaction(request);

            var received = gateway.Gateway.Received(int.Parse(reply.gateid));
            Assert.Equal("214", received["roomnumber"]);
            Assert.Equal("12/01/2026", received["checkindate"]);
        }

        [Fact]
        public void CloseBatchMovesTheSitesCapturedTransactionsIntoANewBatch()
        {
            // Site 102 is used only in this test. Closing its batch first clears anything left
            // from earlier runs, so the counts below cover only this test's transactions.
            var close = new Transact.CloseBatchRequest(GatewayFixture.User, GatewayFixture.Password, 102, "");
            transact.CloseBatch(close);
            transact.ProcessTransaction(GatewayFixture.Card("SALE", Visa, "30.00", 102));
            transact.ProcessTransaction(GatewayFixture.Card("CREDIT", Visa, "10.00", 102));
            // The uncaptured AUTH stays out of the batch.
            transact.ProcessTransaction(GatewayFixture.Card("AUTH", Visa, "99.00", 102));

            var reply = transact.CloseBatch(close);

            Assert.Equal("SUCCESS", reply.response);
            // recordcount 2 is the SALE and the CREDIT. The total nets them: 30.00 minus 10.00
            // gives 20.00.
            Assert.Equal("2", Utility.XMLExtract(reply.datablock, "recordcount"));
            Assert.Equal("20.00", Utility.XMLExtract(reply.datablock, "total"));
            // Closing again right away finds nothing left to move.
            Assert.Equal("0", Utility.XMLExtract(transact.CloseBatch(close).datablock, "recordcount"));
        }

        [Fact]
        public void ProcessTransactionCompletionAnswersForAStoredGateidOnly()
        {
            var sale = transact.ProcessTransaction(GatewayFixture.Card("SALE", Visa, "12.00"));
            // The completion carries EMV tag data for the sale's gateid.
            var completion = new Transact.ProcessTransactionCompletionRequest { username = GatewayFixture.User, password = GatewayFixture.Password, gateid = int.Parse(sale.gateid), emvtags = "9F26=ABCD" };

            Assert.Equal("SUCCESS", transact.ProcessTransactionCompletion(completion).response);
            // An unknown gateid returns Error with a description, not an exception.
            completion.gateid = 999999;
            var unknown = transact.ProcessTransactionCompletion(completion);
            Assert.Equal("Error", unknown.response);
            Assert.Equal("Unknown gateid", unknown.description);
        }

        [Fact]
        public void GetSurchargeAppliesTheSitesPercentage()
        {
            var request = new Transact.GetSurchargeRequest { username = GatewayFixture.User, password = GatewayFixture.Password, clientid = 100, siteid = 101, cardnumber = Visa, amount = "100.00" };

            var reply = transact.GetSurcharge(request);

            // Site 101 charges 3 percent, so 100.00 gives 3.00. The reply's amount echoes the
            // base, not base plus surcharge.
            Assert.Equal("3.00", reply.surcharge);
            Assert.Equal("100.00", reply.amount);
        }

        [Fact]
        public void GetConvenienceFeeAnswersTheSitesRule()
        {
            var sale = transact.ProcessTransaction(GatewayFixture.Card("SALE", Visa, "50.00"));
            var request = new Transact.GetConvenienceFeeRequest { username = GatewayFixture.User, password = GatewayFixture.Password, clientid = 100, siteid = 101, gateid = int.Parse(sale.gateid), amount = "50.00" };
            var root = gateway.Root();
            // Debug makes the reply carry senddata, the data that was posted. This lets the test
            // check that the gateid went out as a field.
            root.debug = true;

            var reply = root.Transact.GetConvenienceFee(request);

            // Site 101's rule CF-7 charges 2.00 on 50.00 and supplies its own receipt label.
            Assert.Equal("2.00", reply.conveniencefee);
            Assert.Equal("CF-7", reply.ruleid);
            Assert.Equal("Service Fee:", reply.conveniencefee_receiptlabel);
            Assert.Contains("&gateid=" + sale.gateid + "&", reply.senddata);
        }

        [Fact]
        public void GetBINCountCountsTheBinTableForACardOrAStoredGateid()
        {
            var byCard = transact.GetBINCount(new Transact.GetBINCountRequest { username = GatewayFixture.User, password = GatewayFixture.Password, siteid = 101, cardnumber = Visa });
            var stored = transact.ProcessTransaction(GatewayFixture.Card("SALE", Discover, "9.00"));
            var byGateid = transact.GetBINCount(new Transact.GetBINCountRequest { username = GatewayFixture.User, password = GatewayFixture.Password, siteid = 101, gateid = int.Parse(stored.gateid) });

            // The Visa number matches two BIN records: both credit, one business, one
            // international, and none debit.
            Assert.Equal(new[] { 2, 2, 1, 1, 0 }, new[] { byCard.NRecords, byCard.CreditCount, byCard.BusinessCount, byCard.InternationalCount, byCard.DebitCount });
            // The gateid lookup uses the card from that stored sale, the Discover number. It
            // matches three records: two health and one debit.
            Assert.Equal(new[] { 3, 2, 1 }, new[] { byGateid.NRecords, byGateid.HealthCount, byGateid.DebitCount });
        }

        [Fact]
        public void GetHealthCardTellsAHealthCardFromAnother()
        {
            var request = new Transact.GetHealthCardRequest { username = GatewayFixture.User, password = GatewayFixture.Password, siteid = 101, cardnumber = Discover };

            Assert.True(transact.GetHealthCard(request).HealthCard);
            request.cardnumber = Visa;
            var visa = transact.GetHealthCard(request);
            Assert.False(visa.HealthCard);
            // A card that is not a health card still reports how many BIN records matched it.
            Assert.Equal(2, visa.NRecords);
        }

        [Fact]
        public void ARequestSavedWithToXmlComesBackWholeThroughFromXml()
        {
            var saved = GatewayFixture.Card("SALE", Visa, "19.99");
            // The company value holds characters that must be escaped in XML and must survive the
            // round trip.
            saved.company = "A&B <Corp>";
            saved.deferred_authorization = "yes";
            saved.gateid = 77;
            saved.industry_specifics.Add("roomnumber", "12");

            var restored = new Transact.ProcessTransactionRequest();
            // FromXML on a blank request must restore every field ToXML wrote, including gateid
            // and the dictionary.
            restored.FromXML(saved.ToXML());

            // Comparing the Serialize outputs checks all serialized fields at once.
            Assert.Equal(saved.Serialize(), restored.Serialize());
            Assert.Equal("A&B <Corp>", restored.company);
            Assert.Equal("yes", restored.deferred_authorization);
            Assert.Equal(new Dictionary<string, string> { { "roomnumber", "12" } }, restored.industry_specifics);
        }

        [Fact]
        public async Task TransactionLogsRecordEveryTransactionAndCompletion()
        {
            var sale = await transact.ProcessTransactionAsync(GatewayFixture.Card("SALE", Visa, "7.00"));
            var completion = new Transact.ProcessTransactionCompletionRequest { username = GatewayFixture.User, password = GatewayFixture.Password, gateid = int.Parse(sale.gateid), emvtags = "95=0000" };
            transact.ProcessTransactionCompletion(completion);

            // TransactionLogs is static and collects entries from every test, so only the last two
            // are taken. This holds only while no other transaction runs in between.
            var logs = Transact.TransactionLogs.Skip(Transact.TransactionLogs.Count - 2).ToList();
            Assert.Equal(new[] { Transact.TransactionLogType.Transaction, Transact.TransactionLogType.Completion }, logs.Select(l => l.TransactionType).ToArray());
            Assert.Contains("<gateid>" + sale.gateid + "</gateid>", logs[0].Response);
            // The transaction itself is posted in an XMLData field.
            Assert.Contains("XMLData=", logs[0].Request);
            // The completion request form-encodes the "=" inside the EMV tag data as %3d.
            Assert.Contains("emvtags=95%3d0000", logs[1].Request);
            // Timestamps must be in call order: the sale's response comes before the completion's
            // request.
            Assert.True(logs[0].RequestTime <= logs[0].ResponseTime && logs[0].ResponseTime <= logs[1].RequestTime);
        }
    }
}
