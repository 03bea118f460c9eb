/*
 * Tests the report calls against transactions posted on client 200, site 201 of the in-process
 * gateway. xUnit makes a new instance for every test, so the constructor closes the open batch
 * before each one. Tests post with Post, close with CloseBatch and compare the reports with what
 * they posted; totals that also include earlier tests' work are checked as the change between a
 * read before and a read after.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>Reports on site 201, each test on transactions it posted after closing what was open there.</summary>
    [Collection("gateway")]
    public class ReportsTests
    {
        /// <summary>
        /// Visa and Master are card numbers the gateway reports as VISA and MASTERCARD, as
        /// GetTransactionDetails shows for Master.
        /// </summary>
        const string User = GatewayFixture.User, Password = GatewayFixture.Password, Visa = "4111111111111111", Master = "5105105105105100";
        /// <summary>
        /// The report ranges take two-digit month, day and year, formatted with the invariant
        /// culture so that the machine's culture cannot change the separator.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
        readonly Transact transact;
        readonly Reports reports;

        public ReportsTests(GatewayFixture gateway)
        {
            var root = gateway.Root();
            transact = root.Transact;
            reports = root.Reports;
            // Closing here means GetOpenBatch later sees only the rows the current test posted.
            CloseBatch();
        }

        /// <summary>
        /// GatewayFixture.Card fills in client 100, so clientid is reset to 200 to match site 201.
        /// </summary>
        int Post(string transtype, string card, string amount, string lastname = "Lovelace")
        {
            var request = GatewayFixture.Card(transtype, card, amount, 201);
            request.clientid = 200;
            request.lastname = lastname;
            return int.Parse(transact.ProcessTransaction(request).gateid);
        }

        int CloseBatch()
        {
            var reply = transact.CloseBatch(new Transact.CloseBatchRequest(User, Password, 201, ""));
            // The batch id arrives inside the XML datablock rather than as a field of the reply.
            return int.Parse(Utility.XMLExtract(reply.datablock, "batchid"));
        }

        [Fact]
        public void GetOpenBatchListsTheCapturedUnbatchedTransactionsWithTheirClerk()
        {
            int sale = Post("SALE", Visa, "15.00"), credit = Post("CREDIT", Master, "4.00");
            // Neither the AUTH nor the sale on a number differing from Visa in its last digit
            // appears in the open batch, as the next assertion shows.
            Post("AUTH", Visa, "8.00");
            Post("SALE", "4111111111111112", "8.00");

            var reply = reports.GetOpenBatch(new Reports.GetOpenBatchRequest(User, Password, 201), 0);

            // The list holds exactly the SALE and the CREDIT, in posting order.
            Assert.Equal(new[] { sale, credit }, reply.openbatchs.Select(t => t.gateid));
            Assert.Equal("Sam", reply.openbatchs[0].clerkname);
            // Card numbers are masked to their last four digits.
            Assert.Equal("XXXXXXXXXXXX5100", reply.openbatchs[1].cardnumber);
        }

        [Fact]
        public void GetOpenAuthsListsAuthsUntilTheyAreCaptured()
        {
            int auth = Post("AUTH", Visa, "60.00");
            var request = new Reports.GetOpenAuthsRequest(User, Password, 201, Today, Today);

            Assert.Contains(auth, reports.GetOpenAuths(request, 0).openauths.Select(t => t.gateid));
            // A CAPTURE given only the gateid, with no client or site, takes the auth off the
            // open-auth list.
            transact.ProcessTransaction(new Transact.ProcessTransactionRequest(User, Password) { transtype = "CAPTURE", gateid = auth });
            Assert.DoesNotContain(auth, reports.GetOpenAuths(request, 0).openauths.Select(t => t.gateid));
        }

        [Fact]
        public void GetClosedBatchTransactionsListsTheBatchsTransactions()
        {
            int first = Post("SALE", Visa, "11.00"), second = Post("SALE", Master, "12.00");
            // Closing puts both sales into the new batch, whose id CloseBatch parsed from the
            // reply.
            int batch = CloseBatch();

            var reply = reports.GetClosedBatchTransactions(new Reports.GetClosedBatchTransactionsRequest(User, Password, 201, batch));

            Assert.Equal(new[] { first, second }, reply.batches.Select(t => t.gateid));
            Assert.All(reply.batches, t => Assert.Equal(batch.ToString(), t.batchno));
        }

        [Fact]
        public void GetBatchHistoryBreaksEachBatchIntoSalesAndRefunds()
        {
            Post("SALE", Visa, "30.00");
            Post("SALE", Master, "20.00");
            Post("CREDIT", Visa, "5.00");
            int batch = CloseBatch();

            var reply = reports.GetBatchHistory(new Reports.GetBatchHistoryRequest(User, Password, 201, Today, Today));

            var record = reply.batches.Single(b => b.id == batch.ToString());
            // Sales of 30.00 and 20.00 make salesamount 50.00, there is one 5.00 refund, and
            // amount is the net 50.00 - 5.00 = 45.00 over 3 records.
            Assert.Equal(new[] { "3", "45.00", "2", "50.00", "1", "5.00", "M-201" },
                new[] { record.recordcount, record.amount, record.salescount, record.salesamount, record.refundcount, record.refundamount, record.merchantid });
        }

        [Fact]
        public void GetSettledBatchHistoryListsTheBatchesAfterThePreviousOne()
        {
            Post("SALE", Visa, "1.00");
            int first = CloseBatch();
            Post("SALE", Visa, "2.00");
            int second = CloseBatch();

            // The last argument is the batch to list after: given first, only second is listed.
            var reply = reports.GetSettledBatchHistory(new Reports.GetSettledBatchHistoryRequest(User, Password, 201, Today, Today, first));

            var settled = Assert.Single(reply.settledbatches);
            Assert.Equal(second.ToString(), settled.id);
            // second holds only the 2.00 sale.
            Assert.Equal("2.00", settled.amount);
        }

        [Fact]
        public void GetBatchSummaryTotalsTheBatchesInTheRange()
        {
            var request = new Reports.GetBatchSummaryRequest(User, Password, 201, Today, Today);
            // Earlier tests closed batches today on the same site, so only the change is checked.
            var before = reports.GetBatchSummary(request);
            Post("SALE", Visa, "9.50");
            Post("CREDIT", Visa, "0.50");
            CloseBatch();

            var after = reports.GetBatchSummary(request);

            Assert.Equal(int.Parse(before.batches) + 1, int.Parse(after.batches));
            Assert.Equal(int.Parse(before.recordcount) + 2, int.Parse(after.recordcount));
            // The new batch nets 9.50 - 0.50 = 9.00.
            Assert.Equal(decimal.Parse(before.amount, CultureInfo.InvariantCulture) + 9.00m, decimal.Parse(after.amount, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void GetDailySummaryTotalsByCardType()
        {
            var request = new Reports.GetDailySummaryRequest(User, Password, 0, 0, 200, 201, Today, Today);
            var before = reports.GetDailySummary(request);
            Post("SALE", Visa, "10.00");
            Post("CREDIT", Master, "4.00");
            // The 99.00 AUTH is not captured and counts in neither the total nor netvisa, which is
            // why five posts raise totaltransactions by only 4.
            Post("AUTH", Visa, "99.00");
            // These two are well-known Diners Club and JCB test card numbers.
            Post("SALE", "30569309025904", "7.00");
            Post("SALE", "3530111333300000", "2.00");

            var after = reports.GetDailySummary(request);

            Func<string, decimal> d = s => decimal.Parse(s, CultureInfo.InvariantCulture);
            Assert.Equal(int.Parse(before.totaltransactions) + 4, int.Parse(after.totaltransactions));
            Assert.Equal(d(before.netvisa) + 10m, d(after.netvisa));
            Assert.Equal(d(before.netmastercard) - 4m, d(after.netmastercard));
            Assert.Equal(d(before.netdiners) + 7m, d(after.netdiners));
            Assert.Equal(d(before.netjcb) + 2m, d(after.netjcb));
            Assert.Equal(d(before.netamex), d(after.netamex));
            // 10 - 4 + 7 + 2 = 15: the credit counts as negative, and Amex is unchanged since no
            // Amex card was posted.
            Assert.Equal(d(before.netamount) + 15m, d(after.netamount));
        }

        [Fact]
        public void SearchTransactionsMatchesEveryCriterionNewestFirstOrCountsOnly()
        {
            // A lastname unique to this run keeps rows from other tests and earlier runs out of
            // the match.
            string lastname = "Search" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int older = Post("SALE", Visa, "3.00", lastname), newer = Post("SALE", Master, "4.00", lastname);
            var tagged = GatewayFixture.Card("SALE", Visa, "5.00", 201);
            tagged.clientid = 200;
            tagged.lastname = lastname;
            tagged.company = "A&B Corp";
            tagged.email = "a+b@shop.test";
            // The third sale adds a company and an email holding & and +, which must survive
            // encoding for the filters to match.
            int other = int.Parse(transact.ProcessTransaction(tagged).gateid);
            var search = new Reports.SearchTransactionsRequest { username = User, password = Password, siteid = 201, lastname = lastname, approved = "Y" };

            // Newest first: the tagged sale, then the Master sale, then the Visa sale.
            Assert.Equal(new[] { other, newer, older }, reports.SearchTransactions(search).transactions.Select(t => t.gateid));
            search.company = "A&B Corp";
            search.email = "a+b@shop.test";
            var found = Assert.Single(reports.SearchTransactions(search).transactions);
            Assert.Equal(other, found.gateid);
            Assert.Equal("Sam", found.clerkname);
            // An empty criterion is not filtered on, so company drops out while the unknown email
            // still matches nothing.
            search.company = "";
            search.email = "nobody@shop.test";
            Assert.Empty(reports.SearchTransactions(search).transactions);

            search.email = "";
            // With recordcountonly the reply carries only the count, 3 here, and an empty list.
            search.recordcountonly = true;
            var count = reports.SearchTransactions(search);
            Assert.Equal("3", count.recordcount);
            Assert.Empty(count.transactions);
        }

        [Fact]
        public void GetTransactionDetailsReadsOneTransactionAndRefusesAnUnknownGateid()
        {
            var request = GatewayFixture.Card("SALE", Master, "21.00", 201);
            request.clientid = 200;
            request.lastname = "Hopper";
            // cvv2 and zip are sent so that the details carry the card-check results.
            request.cvv2 = "123";
            request.zip = "10001";
            int gateid = int.Parse(transact.ProcessTransaction(request).gateid);

            var reply = reports.GetTransactionDetails(new Reports.GetTransactionDetailsRequest(User, Password, gateid));
            var unknown = reports.GetTransactionDetails(new Reports.GetTransactionDetailsRequest(User, Password, 999999));

            Assert.Equal(new[] { "Hopper", "Sam", "21.00", "MASTERCARD", "SALE" },
                new[] { reply.transaction.lastname, reply.transaction.clerkname, reply.transaction.amount, reply.transaction.cardtype, reply.transaction.transtype });
            Assert.Equal(201, reply.transaction.siteid);
            // cvv2 "123" gives cvv2reply "M", and zip 10001 gives avsreply "Y".
            Assert.Equal(new[] { "M", "Y" }, new[] { reply.transaction.cvv2reply, reply.transaction.avsreply });
            Assert.Equal("Error", unknown.response);
            // An unknown gateid still yields a transaction object, with gateid 0, so callers can
            // read it without a null check.
            Assert.Equal(0, unknown.transaction.gateid);
        }
    }
}
