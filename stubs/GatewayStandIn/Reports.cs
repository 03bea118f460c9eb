// The gateway's plain stand-in: the Reports endpoints, computed from the transactions and batches
// that ProcessTransaction and CloseBatch stored.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        void AddReports()
        {
            const string path = "/wswebservices/reports.asmx/";
            routes[path + "GetOpenBatch2"] = q => BatchTransactions(q, "openbatchreport", t => InOpenBatch(t));
            routes[path + "GetOpenAuths2"] = q => BatchTransactions(q, "openauthreport", t => t.TransType == "AUTH" && t.Approved == "Y" && !t.Captured && !t.Voided && InRange(t.Date, q));
            routes[path + "GetClosedBatchTransactions2"] = q => BatchTransactions(q, "closebatchreport", t => t.BatchId != 0 && t.BatchId == Int(q["batchid"]));
            routes[path + "GetBatchHistory2"] = GetBatchHistory;
            routes[path + "GetSettledBatchHistory"] = GetSettledBatchHistory;
            routes[path + "GetBatchSummary2"] = GetBatchSummary;
            routes[path + "GetDailySummary"] = GetDailySummary;
            routes[path + "SearchTransactions5"] = SearchTransactions;
            routes[path + "GetTransactionDetails4"] = q => WithTransaction(q, t => Ok(Row("Transaction", t)));
        }

        /// <summary>A stored transaction as the report rows carry it, keyed by tag.</summary>
        static Dictionary<string, string> Fields(Txn t)
        {
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "gateid", t.GateId.ToString() }, { "clientid", t.ClientId.ToString() }, { "siteid", t.SiteId.ToString() },
                { "transactiondate", t.Date.ToString("MM/dd/yyyy HH:mm:ss", Inv) }, { "transtype", t.TransType }, { "processor", "STANDIN" },
                { "batchno", t.BatchId == 0 ? "" : t.BatchId.ToString() }, { "approved", t.Approved }, { "cardtype", t.CardType },
                { "cardpresent", t["cardpresent"] }, { "proc_code", t.Approved == "Y" ? "00" : "05" },
                { "cardnumber", t.Check ? "" : "XXXXXXXXXXXX" + t.Last4 }, { "first6", t.First6 }, { "last4", t.Last4 }, { "amount", Money(t.Amount) }, { "authcode", t.AuthCode },
                { "cvv2reply", Cvv2Reply(t) }, { "avsreply", AvsReply(t) },
                { "checkno", t["checkno"] }, { "routeno", t["routeno"] }, { "accountnumber", t.Check ? "XXXXX" + t.Last4 : "" },
                { "voided", t.Voided ? "Y" : "N" }, { "requestingip", t["clientip"] }, { "firstname", t["first_name"] }, { "lastname", t["last_name"] },
                { "address", t["address"] }, { "city", t["city"] }, { "state", t["state"] }, { "zip", t["zip"] }, { "country", t["country"] },
                { "phone", t["phone"] }, { "email", t["email"] }, { "proc_response", t.Description }, { "clerkname", t["clerkname"] },
                { "po", t["po"] }, { "salestax", t["salestax"] }, { "salestaxtype", t["salestaxtype"] }, { "tip", t["gratuity"] },
                { "clienttransref", t["client_transref"] }, { "cashback", t["cashback"] }, { "surcharge", t["surcharge"] },
                { "conveniencefee", t["conveniencefee"] }, { "checktype", t["checktype"] }, { "statecode", t["statecode"] },
                { "company", t["company"] }, { "comment", t["comment"] }, { "FraudActive", "false" }
            };
        }

        static string Row(string tag, Txn t, string clerkTag = "clerkname")
        {
            return "<" + tag + ">" + string.Concat(Fields(t).Select(f => Tag(f.Key == "clerkname" ? clerkTag : f.Key, f.Value))) + "</" + tag + ">";
        }

        /// <summary>The site's transactions that pass the filter, as BatchTransaction rows.</summary>
        Reply BatchTransactions(NameValueCollection q, string report, Func<Txn, bool> filter)
        {
            if (User(q) == null) return Denied();
            int siteid = Int(q["siteid"]);
            string clerkTag = report == "openbatchreport" ? "Clerk" : "clerkname";
            var rows = transactions.Where(t => (siteid == 0 || t.SiteId == siteid) && filter(t)).Select(t => Row("BatchTransaction", t, clerkTag));
            return Ok("<" + report + ">" + string.Concat(rows) + "</" + report + ">");
        }

        List<Batch> SiteBatches(NameValueCollection q)
        {
            return batches.Where(b => b.SiteId == Int(q["siteid"]) && InRange(b.Date, q)).ToList();
        }

        static string BatchColumns(Batch b)
        {
            return Tag("ID", b.Id) + Tag("BatchDate", b.Date.ToString("MM/dd/yyyy HH:mm:ss", Inv)) + Tag("MerchantID", b.MerchantId)
                + Tag("BatchNumber", b.Number) + Tag("RecordCount", b.Txns.Count) + Tag("Amount", Money(Net(b.Txns)));
        }

        Reply GetBatchHistory(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var rows = SiteBatches(q).Select(b => "<BatchRecord>" + BatchColumns(b)
                + Tag("SalesCount", b.Txns.Count(t => !IsCredit(t))) + Tag("SalesAmount", Money(b.Txns.Where(t => !IsCredit(t)).Sum(t => t.Amount)))
                + Tag("RefundCount", b.Txns.Count(IsCredit)) + Tag("RefundAmount", Money(b.Txns.Where(IsCredit).Sum(t => t.Amount)))
                + Tag("ResponseCode", "A") + Tag("ResponseText", "Accepted") + Tag("ErrorCodes", "") + Tag("ErrorData", "") + "</BatchRecord>");
            return Ok("<Batches>" + string.Concat(rows) + "</Batches>");
        }

        Reply GetSettledBatchHistory(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var rows = SiteBatches(q).Where(b => b.Id > Int(q["previousbatchid"])).Select(b => "<SettledBatchRecord>" + BatchColumns(b) + "</SettledBatchRecord>");
            return Ok("<SettledBatches>" + string.Concat(rows) + "</SettledBatches>");
        }

        Reply GetBatchSummary(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var found = SiteBatches(q);
            return Ok(Tag("batches", found.Count) + Tag("recordcount", found.Sum(b => b.Txns.Count)) + Tag("amount", Money(found.Sum(b => Net(b.Txns)))));
        }

        /// <summary>Totals of the approved, captured and not voided transactions in the range, by card type.</summary>
        Reply GetDailySummary(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            int clientid = Int(q["clientid"]), siteid = Int(q["siteid"]);
            var found = transactions.Where(t => t.Approved == "Y" && t.Captured && !t.Voided && InRange(t.Date, q)
                && (clientid == 0 || t.ClientId == clientid) && (siteid == 0 || t.SiteId == siteid)).ToList();
            Func<string, string> net = cardtype => Money(Net(found.Where(t => t.CardType == cardtype)));
            return Ok(Tag("totaltransactions", found.Count) + Tag("salesamount", Money(found.Where(t => !IsCredit(t)).Sum(t => t.Amount)))
                + Tag("creditamount", Money(found.Where(IsCredit).Sum(t => t.Amount))) + Tag("netamount", Money(Net(found)))
                + Tag("netvisa", net("VISA")) + Tag("netmastercard", net("MASTERCARD")) + Tag("netamex", net("AMEX")) + Tag("netdiscover", net("DISCOVER"))
                + Tag("netdiners", net("DINERS")) + Tag("netjcb", net("JCB")) + Tag("netpindebit", Money(Net(found.Where(t => t["pinblock"] != ""))))
                + Tag("netpaperchecks", Money(0m)) + Tag("netelectronicchecks", net("CHECK")) + Tag("netgiftcards", Money(0m)));
        }

        /// <summary>
        /// Whether a row meets every non-blank criterion of a search (0 ids mean any): amounts compare
        /// as numbers, a card number by its first six and last four digits, cardpart with the last
        /// four, server with the clerk name, hide_voids drops voided rows; others compare as text.
        /// </summary>
        static bool Matches(Dictionary<string, string> fields, XElement search)
        {
            foreach (var criterion in search.Elements())
            {
                string name = criterion.Name.LocalName.ToLowerInvariant(), want = criterion.Value.Trim(), have;
                if (want == "" || name == "reverseorder" || (want == "0" && name.EndsWith("id")))
                    continue;
                if (name == "hide_voids")
                {
                    if (Yes(want) && fields["voided"] == "Y") return false;
                    continue;
                }
                if (name == "cardnumber")
                {
                    if (!Digits(want).StartsWith(fields["first6"]) || !Digits(want).EndsWith(fields["last4"])) return false;
                    continue;
                }
                name = name == "server" ? "clerkname" : name == "cardpart" ? "last4" : name;
                if (!fields.TryGetValue(name, out have)) return false;
                if (name == "amount" || name == "approvedamt" ? Dec(have) != Dec(want) : !string.Equals(have, want, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        Reply SearchTransactions(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var search = SearchOf(q);
            if (search == null) return Error(3, "searchxml is not a search document");
            var found = transactions.Where(t => InRange(t.Date, q) && Matches(Fields(t), search));
            found = (string)search.Element("reverseorder") == "1" ? found.OrderByDescending(t => t.GateId) : found.OrderBy(t => t.GateId);
            if (Int(q["maxrecords"]) > 0)
                found = found.Take(Int(q["maxrecords"]));
            if (Yes(q["recordcountonly"]))
                return Ok("<Transactions>" + Tag("recordcount", found.Count()) + "</Transactions>");
            return Ok("<Transactions>" + string.Concat(found.Select(t => Row("Transaction", t))) + "</Transactions>");
        }
    }
}
