/*
 * Tests the Sessions client against the shared gateway fixture. Each test creates its own
 * hosted-payment session with Create, drives it through one or more client calls, and pays it when
 * needed by posting card data to the session's hosted page with Pay. It then reads the outcome
 * back with Check. Because every test makes fresh sessions, tests do not read each other's
 * sessions. The one search test also filters on a random amount to keep other sessions out of its
 * results.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace TaldeTo.Tests
{
    /// <summary>
    /// Shares one GatewayFixture with TransactTests through the "gateway" collection, so xUnit does
    /// not run these tests in parallel with each other or with that class.
    /// </summary>
    [Collection("gateway")]
    public class SessionsTests
    {
        /// <summary>
        /// Credentials the fixture accepts. Tests that need a refusal pass a wrong password
        /// instead, and the search test uses other credentials.
        /// </summary>
        const string User = GatewayFixture.User, Password = GatewayFixture.Password;
        /// <summary>
        /// xUnit builds a new class instance for every test, so this client is set per test while
        /// the fixture behind it is shared.
        /// </summary>
        readonly Sessions sessions;

        public SessionsTests(GatewayFixture gateway)
        {
            sessions = gateway.Root().Sessions;
        }

        /// <summary>
        /// Creates a SALE session for client 100, site 101 and the Standard form, with two user
        /// fields, and returns only the session id. When the password is refused, the reply's
        /// sessionid is an empty string rather than an exception, which the first test checks. The
        /// amount parameter lets the search test tag its sessions.
        /// </summary>
        string Create(string amount = "42.50", string password = Password)
        {
            var request = new Sessions.CreateSessionRequest { username = User, password = password, clientid = 100, siteid = 101, formname = "Standard", transtype = "SALE", amount = amount };
            // Later tests expect these user fields to come back unchanged from Check, from
            // GetSessionFields and on a spawned copy.
            request.userfields.Add("invoice", "INV-7");
            request.userfields.Add("duedate", "12/31/2025");
            return sessions.CreateSession(request).sessionid;
        }

        /// <summary>
        /// Checks the session with the fixture credentials and without the wait options used in
        /// CheckSessionWaitsForTheCompletedPayment.
        /// </summary>
        Sessions.CheckSessionReply Check(string sessionid)
        {
            return sessions.CheckSession(new Sessions.CheckSessionRequest { username = User, password = Password, sessionid = sessionid });
        }

        /// <summary>Pays the session on its hosted page, as the customer's browser posts it.</summary>
        string Pay(string sessionid, string cardnumber)
        {
            // Expiry month and year are fixed, so the card number alone decides the outcome here:
            // the ...1111 number is approved and the ...1112 number is declined.
            return new Http().Post(sessions.ShowSessionURL(sessionid), "cardnumber=" + cardnumber + "&expmonth=12&expyear=30").Content;
        }

        [Fact]
        public void CreateSessionAnswersANewSessionidAndRefusesAWrongPassword()
        {
            // Two calls with identical input must still give distinct ids.
            string first = Create(), second = Create();

            Assert.Equal(32, first.Length);
            Assert.NotEqual(first, second);
            // A wrong password gives an empty id, not an exception.
            Assert.Equal("", Create(password: "wrong"));
        }

        [Fact]
        public void CheckSessionBeforeAndAfterTheSessionIsPaidOnItsHostedPage()
        {
            string id = Create();

            var before = Check(id);
            // Before payment, completed is "N" while approved is an empty string, not "N". The
            // transtype from Create is echoed back.
            Assert.Equal(new[] { "N", "", "SALE" }, new[] { before.completed, before.approved, before.transtype });
            Assert.Equal("12/31/2025", before.userfields["duedate"]);
            Assert.Equal("INV-7", before.userfields["invoice"]);
            // Posting an empty body only shows the card form and does not take a payment.
            Assert.Contains("<form method=\"post\"", new Http().Post(sessions.ShowSessionURL(id), "").Content);

            Assert.Contains("Approved", Pay(id, "4111111111111111"));
            var after = Check(id);
            // last4 and first6 are cut from the card number, and approvedamt is Create's default
            // amount of 42.50.
            Assert.Equal(new[] { "Y", "Y", "1111", "411111", "42.50" }, new[] { after.completed, after.approved, after.last4, after.first6, after.approvedamt });
            // The auth code is derived from the gateway id: "A" followed by the id zero-padded to
            // five digits. For example, gateid 37 gives "A00037".
            Assert.Equal("A" + int.Parse(after.gateid).ToString("D5"), after.authcode);
            // Paying adds no user fields; only the two from Create remain.
            Assert.Equal(2, after.userfields.Count);
            // Once the session is completed, the hosted page refuses a second payment.
            Assert.Contains("no longer open", Pay(id, "4111111111111111"));
        }

        [Fact]
        public void ADeclinedPaymentCompletesTheSessionAsDeclined()
        {
            string id = Create();

            Pay(id, "4111111111111112");

            var reply = Check(id);
            // A decline still completes the session, with approved "N" and a declinecount of 1 for
            // the single failed attempt.
            Assert.Equal(new[] { "Y", "N", "1", "Declined: invalid card number" }, new[] { reply.completed, reply.approved, reply.declinecount, reply.declinestr });
        }

        [Fact]
        public async Task CheckSessionAsyncWithATimeoutOfZeroTakesTheDefault()
        {
            string id = Create();

            // A timeout of 0 must not make the call fail at once; per the test name, the default
            // timeout is used and the check succeeds.
            var reply = await sessions.CheckSessionAsync(new Sessions.CheckSessionRequest { username = User, password = Password, sessionid = id }, 0);

            Assert.Equal("SUCCESS", reply.response);
            Assert.Equal(id, reply.sessionid);
        }

        [Fact]
        public async Task CheckSessionWaitsForTheCompletedPayment()
        {
            string id = Create();
            // The payment starts 300 ms later on another thread, so CheckSession is already
            // waiting when it arrives.
            var payment = Task.Run(() => { System.Threading.Thread.Sleep(300); Pay(id, "4111111111111111"); });

            // With wait set and waitforcompleted "yes", the check holds its answer until the
            // session completes or the wait ends. Getting completed "Y" shows it returned after
            // the payment rather than immediately.
            var reply = sessions.CheckSession(new Sessions.CheckSessionRequest { username = User, password = Password, sessionid = id, wait = "10", waitforcompleted = "yes" });

            // Awaiting the background task surfaces any exception the payment threw.
            await payment;
            Assert.Equal("Y", reply.completed);
        }

        [Fact]
        public void SendSessionSendsOnEachChannelThatHasItsFlagAndAddress()
        {
            // Both channels are flagged, but only an email address is given, so email is sent and
            // SMS is not.
            var request = new Sessions.SendSessionRequest { username = User, password = Password, clientid = 100, sessionid = Create(), email = "payer@shop.test", send_email = "yes", send_sms = "yes" };

            var reply = sessions.SendSession(request);

            Assert.Equal("sent", reply.email_result.status);
            Assert.Equal("not sent", reply.sms_result.status);
            // The same request with an unknown id reports the problem in description.
            request.sessionid = "missing";
            Assert.Equal("Unknown sessionid", sessions.SendSession(request).description);
        }

        [Fact]
        public void CancelSessionClosesTheHostedPage()
        {
            string id = Create();

            // clientid is a string on this request, unlike the int used on the create and send
            // requests.
            var reply = sessions.CancelSession(new Sessions.CancelSessionRequest { username = User, password = Password, clientid = "100", sessionid = id });

            Assert.Equal("Session " + id + " cancelled", reply.datablock);
            // Cancelling closes the hosted page, yet completed stays "N", unlike after a decline.
            Assert.Contains("no longer open", Pay(id, "4111111111111111"));
            Assert.Equal("N", Check(id).completed);
        }

        [Fact]
        public void DestroySessionRemovesTheSession()
        {
            string id = Create();

            var reply = sessions.DestroySession(new Sessions.DestroySessionRequest { username = User, password = Password, sessionid = id });

            Assert.Equal("SUCCESS", reply.response);
            // After destroy the id is unknown, so Check answers Error instead of a session state.
            Assert.Equal("Error", Check(id).response);
        }

        [Fact]
        public void SpawnSessionCopiesTheSessionWithTheNewAmount()
        {
            string id = Create();

            // The spawn request carries only the source id and the new amount.
            var spawned = sessions.SpawnSession(new Sessions.SpawnSessionRequest { sessionid = id, amount = "5.00" });

            Assert.NotEqual(id, spawned.sessionid);
            Pay(spawned.sessionid, "4111111111111111");
            var reply = Check(spawned.sessionid);
            // The copy charges its own amount and keeps the source's user fields, while the source
            // session stays unpaid.
            Assert.Equal("5.00", reply.approvedamt);
            Assert.Equal("INV-7", reply.userfields["invoice"]);
            Assert.Equal("N", Check(id).completed);
        }

        [Fact]
        public void SearchSessionsFiltersByTheCriteriaInTheAskedOrder()
        {
            // Random.Next(10, 99) yields 10 to 98, so the amount falls between 17.10 and 17.98.
            // This keeps sessions from other tests out of the amount filter.
            string amount = "17." + new Random().Next(10, 99);
            string older = Create(amount), newer = Create(amount);
            Pay(newer, "4111111111111111");
            // The owner password holds characters that carry meaning in URL-encoded data.
            var search = new Sessions.SearchSessionsRequest { username = "owner", password = "p&ss+1%", amount = amount };

            // With no order given, the newest session comes first.
            Assert.Equal(new[] { newer, older }, sessions.SearchSessions(search).sessions.Select(s => s.sessionid));
            // reverseorder "0" flips the order to oldest first.
            search.reverseorder = "0";
            Assert.Equal(new[] { older, newer }, sessions.SearchSessions(search).sessions.Select(s => s.sessionid));
            // Adding completed "Y" leaves only the paid session.
            search.completed = "Y";
            var paid = Assert.Single(sessions.SearchSessions(search).sessions);
            // formid comes back as text that parses to 1 for Standard, and siteid matches the site
            // Create used.
            Assert.Equal(new object[] { newer, "1111", "Standard", 1, 101 }, new object[] { paid.sessionid, paid.last4, paid.formname, int.Parse(paid.formid), paid.siteid });
        }

        [Fact]
        public void GetSessionFieldsListsTheUserFields()
        {
            var reply = sessions.GetSessionFields(new Sessions.GetSessionFieldsRequest { username = User, password = Password, sessionid = Create() });

            Assert.Equal("INV-7", reply.fields["invoice"]);
            Assert.Equal("12/31/2025", reply.fields["duedate"]);
        }

        [Fact]
        public void GetSessionFormsListListsTheClientsForms()
        {
            var reply = sessions.GetSessionFormsList(new Sessions.GetSessionFormsListRequest { username = User, password = Password, clientid = 100 });

            // Client 100 has two forms: Standard with id 1 and Donation with id 2, in that order.
            Assert.Equal(new[] { "Standard", "Donation" }, reply.sessionforms.Select(f => f.formname));
            Assert.Equal(new[] { 1, 2 }, reply.sessionforms.Select(f => f.formid));
        }

        [Fact]
        public void GetFormFieldDefinitionsReadsTheFormsFields()
        {
            var reply = sessions.GetFormFieldDefinitions(new Sessions.GetFormFieldDefinitionsRequest { username = User, password = Password, clientid = 100, formid = 1 });

            // Fields are listed in the form's order, and index 0 is invoice.
            Assert.Equal(new[] { "invoice", "duedate" }, reply.formfields.Select(f => f.field_name));
            var invoice = reply.formfields[0];
            Assert.Equal(new object[] { 11, 1, true, true, 20, "client_transref", "Invoice number" },
                new object[] { invoice.fieldid, invoice.formid, invoice.required, invoice.receipt, invoice.maxlen, invoice.taldeto_fieldname, invoice.prompt_text });
            // duedate is optional, while invoice is required.
            Assert.False(reply.formfields[1].required);
        }

        [Fact]
        public void GetSessionFormFieldStateListReadsNamesAndAbbreviations()
        {
            var reply = sessions.GetSessionFormFieldStateList(new Sessions.GetSessionFormsFieldStateListRequest { username = User, password = Password });

            // States come back in alphabetical order, each paired with its two-letter
            // abbreviation.
            Assert.Equal(new[] { "Alabama", "Illinois", "Indiana", "New York" }, reply.states.Select(s => s.state));
            Assert.Equal(new[] { "AL", "IL", "IN", "NY" }, reply.states.Select(s => s.abbr));
        }

        [Fact]
        public void GetSessionFormFieldCountryListReadsTheCountries()
        {
            var reply = sessions.GetSessionFormFieldCountryList(new Sessions.GetSessionFormsFieldCountryListRequest { username = User, password = Password });

            // Index 1 is Canada, with its two-letter, three-letter and numeric codes; the list
            // holds three countries.
            var canada = reply.countries[1];
            Assert.Equal(new[] { "Canada", "CA", "CAN", "124" }, new[] { canada.countryname, canada.ccode, canada.ccode3, canada.isocode });
            Assert.Equal(3, reply.countries.Count);
        }

        [Fact]
        public void ShowSessionUrlAndMultiSessionBuildLinksUnderStatsUrl()
        {
            // Both links are built under statsURL. MultiSession form-encodes the space in the id
            // as "+" and appends the amount.
            Assert.Equal(sessions.statsURL + "/soft/showsession.asp?sessionid=abc", sessions.ShowSessionURL("abc"));
            Assert.Equal(sessions.statsURL + "/soft/multisession.asp?sessionid=a+b&amount=1.00", sessions.MultiSession(new Sessions.MultiSessionRequest { sessionid = "a b", amount = "1.00" }));
        }
    }
}
