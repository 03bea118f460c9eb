// Example: points a TaldeTo root at the gateway given as the first argument and uses its services.
using System;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            const string user = "demo", password = "demo-pass";
            // args[0] is required: without an argument, indexing it throws
            // IndexOutOfRangeException. The transaction URL and the stats URL get the same base,
            // so sales and report lookups go to one gateway.
            var root = new TaldeTo.TaldeTo { transURL = args[0], statsURL = args[0] };

            var settings = root.Login.GetUserSettings(user, password);
            Console.WriteLine("User type: " + settings.usertype + ", default site " + settings.defaultsiteid);
            foreach (var site in root.Login.GetUserClientSite(user, password, 0, 0).sites)
                Console.WriteLine("Site " + site.siteid + ": " + site.dba + ", " + site.city);

            // The credentials go through the request's constructor and the sale fields through the
            // initializer. The amount and the expiry are passed as strings.
            var sale = root.Transact.ProcessTransaction(new TaldeTo.Transact.ProcessTransactionRequest(user, password)
                { clientid = 100, siteid = 101, transtype = "SALE", cardnumber = "4111111111111111", expmonth = "12", expyear = "30", amount = "10.00" });
            Console.WriteLine("Sale " + sale.gateid + ": approved " + sale.approved + ", auth code " + sale.authcode);

            // int.Parse throws FormatException when the sale reply's gateid is not an integer, so
            // the lookup runs only for a reply that carries a numeric gateid.
            var details = root.Reports.GetTransactionDetails(new TaldeTo.Reports.GetTransactionDetailsRequest(user, password, int.Parse(sale.gateid)));
            Console.WriteLine("Looked up: " + details.transaction.transtype + " " + details.transaction.amount + " on " + details.transaction.cardnumber);
        }
    }
}
