// The gateway's plain stand-in: the Transact endpoints. Transactions and batches are kept in memory;
// a card is approved when its number passes the Luhn check and the amount is above zero.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class Txn
        {
            public int GateId, ClientId, SiteId, BatchId;
            public string TransType, Approved, AuthCode, Description, CardType, First6 = "", Last4 = "", EmvTags;
            public decimal Amount;
            public bool Captured, Voided, Check;
            public DateTime Date = DateTime.Now;
            public Dictionary<string, string> Request;

            public string this[string name]
            {
                get { string v; return Request.TryGetValue(name, out v) ? v : ""; }
            }
        }

        class Batch
        {
            public int Id, SiteId;
            public string Number, MerchantId;
            public DateTime Date = DateTime.Now;
            public List<Txn> Txns;
        }

        readonly List<Txn> transactions = new List<Txn>();
        readonly List<Batch> batches = new List<Batch>();
        int lastGateId = 1000, lastBatchId;

        /// <summary>The elements a stored transaction's request carried, as the gateway received them.</summary>
        public IDictionary<string, string> Received(int gateid)
        {
            lock (sync)
                return new Dictionary<string, string>(Find(gateid).Request);
        }

        void AddTransact()
        {
            routes["/wswebservices/transact.asmx/ProcessTransaction"] = ProcessTransaction;
            routes["/wswebservices/transact.asmx/CloseBatch"] = CloseBatch;
            routes["/soft/ProcessTransactionCompletion.asp"] = q => WithTransaction(q, t => { t.EmvTags = q["emvtags"] ?? ""; return Ok("", "Completion stored"); });
            routes["/soft/getsurcharge.asp"] = GetSurcharge;
            routes["/soft/getconveniencefee.asp"] = GetConvenienceFee;
            routes["/soft/getbincount.asp"] = GetBINCount;
            routes["/soft/gethealthcard.asp"] = GetHealthCard;
        }

        Txn Find(int gateid)
        {
            return transactions.FirstOrDefault(t => t.GateId == gateid);
        }

        /// <summary>Runs the handler on the stored transaction the request's gateid names, after checking the credentials.</summary>
        Reply WithTransaction(NameValueCollection q, Func<Txn, Reply> handler)
        {
            if (User(q) == null) return Denied();
            var t = Find(Int(q["gateid"]));
            return t == null ? Error(4, "Unknown gateid") : handler(t);
        }

        static string Digits(string s)
        {
            return new string((s ?? "").Where(char.IsDigit).ToArray());
        }

        static string CardType(string card)
        {
            string prefix = card.Length > 2 ? card.Substring(0, 3) : card;
            if (prefix.StartsWith("36") || prefix.StartsWith("38") || string.CompareOrdinal(prefix, "300") >= 0 && string.CompareOrdinal(prefix, "305") <= 0) return "DINERS";
            if (prefix.StartsWith("35")) return "JCB";
            switch (card.Length > 0 ? card[0] : ' ')
            {
                case '3': return "AMEX";
                case '4': return "VISA";
                case '5': return "MASTERCARD";
                case '6': return "DISCOVER";
                default: return "OTHER";
            }
        }

        static bool IsCredit(Txn t)
        {
            return t.TransType == "CREDIT";
        }

        /// <summary>An approved, captured transaction not yet voided or closed into a batch.</summary>
        static bool InOpenBatch(Txn t)
        {
            return t.Approved == "Y" && t.Captured && !t.Voided && t.BatchId == 0;
        }

        static decimal Net(IEnumerable<Txn> txns)
        {
            return txns.Sum(t => IsCredit(t) ? -t.Amount : t.Amount);
        }

        /// <summary>
        /// Stores a new transaction under the next gateid: a check (routeno and accountno given) is
        /// approved; a card is approved when it passes the Luhn check and the amount is above zero.
        /// </summary>
        Txn Charge(XElement site, string transtype, decimal amount, Dictionary<string, string> request)
        {
            var t = new Txn { GateId = ++lastGateId, ClientId = (int)site.Element("clientid"), SiteId = (int)site.Element("siteid"), TransType = (transtype ?? "").ToUpperInvariant(), Amount = amount, Request = request };
            t.Check = t["routeno"] != "" && t["accountno"] != "";
            string digits = Digits(t.Check ? t["accountno"] : t["cardnumber"]);
            t.Last4 = digits.Substring(Math.Max(0, digits.Length - 4));
            if (t.Check)
            {
                t.CardType = "CHECK";
                t.Approved = "Y";
                t.Description = "Approved";
            }
            else
            {
                bool valid = new TaldeTo.Validate().isValidCardNumber(digits);
                t.CardType = CardType(digits);
                t.First6 = digits.Substring(0, Math.Min(6, digits.Length));
                t.Approved = valid && amount > 0 ? "Y" : "N";
                t.Description = !valid ? "Declined: invalid card number" : amount <= 0 ? "Declined: invalid amount" : "Approved";
            }
            t.AuthCode = t.Approved == "Y" ? "A" + t.GateId.ToString("D5") : "";
            t.Captured = t.Approved == "Y" && t.TransType != "AUTH";
            t.EmvTags = t["emvtags"];
            transactions.Add(t);
            return t;
        }

        Reply ProcessTransaction(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var request = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (var e in XElement.Parse(q["XMLData"] ?? "").Elements())
                    if (!request.ContainsKey(e.Name.LocalName))
                        request.Add(e.Name.LocalName, e.Value);
            }
            catch (System.Xml.XmlException)
            {
                return Error(3, "XMLData is not a request document");
            }
            Func<string, string> value = name => request.ContainsKey(name) ? request[name] : "";
            string transtype = value("transtype").ToUpperInvariant();
            if (transtype == "VOID" || transtype == "CAPTURE")
            {
                var stored = Find(Int(value("gateid")));
                if (stored == null) return Error(4, "Unknown gateid");
                if (transtype == "VOID")
                    stored.Voided = true;
                else
                {
                    stored.Captured = true;
                    if (Dec(value("amount")) > 0) stored.Amount = Dec(value("amount"));
                }
                return TransactionReply(stored, transtype == "VOID" ? "Voided" : "Captured");
            }
            var site = Site(Int(value("siteid")));
            if (site == null) return Error(3, "Unknown siteid");
            var t = Charge(site, transtype, Dec(value("amount")), request);
            return TransactionReply(t, t.Description);
        }

        /// <summary>The CVV2 match (M) when a cvv2 was sent, and the address match (Y) when a zip was sent.</summary>
        static string Cvv2Reply(Txn t)
        {
            return t["cvv2"] != "" ? "M" : "";
        }

        static string AvsReply(Txn t)
        {
            return t["zip"] != "" ? "Y" : "";
        }

        static Reply TransactionReply(Txn t, string description)
        {
            string reply = Tag("authcode", t.AuthCode) + Tag("approved", t.Approved)
                + Tag("cvv2reply", Cvv2Reply(t)) + Tag("avsreply", AvsReply(t))
                + Tag("gateid", t.GateId) + Tag("bankid", t.SiteId) + Tag("invoiceno", t["client_transref"])
                + Tag("firstname", t["first_name"]) + Tag("lastname", t["last_name"])
                + Tag("cardtype", t.CardType) + Tag("last4", t.Last4) + Tag("expmonth", t["expmonth"]) + Tag("expyear", t["expyear"])
                + Tag("approvedamt", Money(t.Approved == "Y" ? t.Amount : 0m));
            if (t.Check)
                reply += "<ECCresponse>" + Tag("financialinstitution", "Bank " + t["routeno"]) + Tag("referencenumber", "ECC" + t.GateId)
                    + Tag("addlreceiptinfo", "Check " + t["checkno"]) + Tag("transactiondatetime", t.Date.ToString("MM/dd/yyyy HH:mm:ss", Inv))
                    + Tag("lanenumber", t["deviceid"] != "" ? t["deviceid"] : "1") + Tag("message1", "CHECK ACCEPTED")
                    + Tag("message2", "ACCOUNT ENDING " + t.Last4) + Tag("message3", "AMOUNT " + Money(t.Amount))
                    + Tag("printreceipt", "Y") + Tag("returncheckservicecharge", "25.00") + Tag("authorizationcode", t.AuthCode)
                    + Tag("responsecode", "00") + Tag("thirdpartyref", "TP" + t.GateId) + "</ECCresponse>";
            return Ok(reply, description);
        }

        /// <summary>Moves the site's captured, unbatched transactions into a new batch.</summary>
        Reply CloseBatch(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var site = Site(Int(q["siteid"]));
            if (site == null) return Error(3, "Unknown siteid");
            var batch = new Batch { Id = ++lastBatchId, SiteId = (int)site.Element("siteid"), MerchantId = (string)site.Element("merchantid") };
            batch.Number = string.IsNullOrEmpty(q["batchnumber"]) ? batch.Id.ToString() : q["batchnumber"];
            batch.Txns = transactions.Where(t => t.SiteId == batch.SiteId && InOpenBatch(t)).ToList();
            batch.Txns.ForEach(t => t.BatchId = batch.Id);
            batches.Add(batch);
            return Ok("<datablock>" + Tag("batchid", batch.Id) + Tag("batchnumber", batch.Number) + Tag("recordcount", batch.Txns.Count) + Tag("total", Money(Net(batch.Txns))) + "</datablock>");
        }

        Reply GetSurcharge(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var site = Site(Int(q["siteid"]));
            if (site == null) return Error(3, "Unknown siteid");
            decimal amount = Dec(q["amount"]), percent = Dec((string)site.Element("surcharge_percentage"));
            return Ok(Tag("amount", Money(amount)) + Tag("surcharge", Money(Math.Round(amount * percent / 100m, 2)))
                + Tag("surcharge_message", "A surcharge of " + percent.ToString("0.00", Inv) + "% applies"));
        }

        /// <summary>The fee of the site's rule: its fixed fee plus its percentage of the amount.</summary>
        Reply GetConvenienceFee(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var site = Site(Int(q["siteid"]));
            if (site == null) return Error(3, "Unknown siteid");
            var rule = data.Elements("feerule").FirstOrDefault(r => (int)r.Attribute("siteid") == (int)site.Element("siteid"));
            decimal amount = Dec(q["amount"]);
            decimal fee = rule == null ? 0m : Math.Round(Dec((string)rule.Attribute("fee")) + amount * Dec((string)rule.Attribute("percent")) / 100m, 2);
            return Ok(Tag("amount", Money(amount)) + Tag("conveniencefee", Money(fee))
                + Tag("conveniencefee_message", rule == null ? "No convenience fee applies" : "A convenience fee applies")
                + Tag("conveniencefee_receiptlabel", (string)site.Element("conveniencefee_receiptlabel")) + Tag("ruleid", rule == null ? "" : (string)rule.Attribute("ruleid")));
        }

        /// <summary>The BIN table rows matching the first six digits of the card, or of the card of the stored gateid.</summary>
        List<string[]> BinRows(NameValueCollection q)
        {
            string card = Digits(q["cardnumber"]);
            var stored = Find(Int(q["gateid"]));
            string bin = card.Length >= 6 ? card.Substring(0, 6) : stored != null ? stored.First6 : "";
            return data.Elements("bin").Where(b => bin.Length == 6 && (string)b.Attribute("prefix") == bin)
                .Select(b => ((string)b.Attribute("kinds")).Split(' ')).ToList();
        }

        Reply GetBINCount(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var rows = BinRows(q);
            string counts = Tag("NRecords", rows.Count);
            foreach (var kind in new[] { "Debit", "Check", "Credit", "Prepaid", "Business", "International", "Gift", "EBT", "Health", "WIC" })
                counts += Tag(kind + "Count", rows.Count(r => r.Contains(kind)));
            return Ok(Tag("message", rows.Count + " BIN records found") + counts);
        }

        Reply GetHealthCard(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var rows = BinRows(q);
            return Ok(Tag("message", rows.Count + " BIN records found") + Tag("NRecords", rows.Count) + Tag("HealthCard", rows.Any(r => r.Contains("Health")) ? "Y" : "N"));
        }
    }
}
