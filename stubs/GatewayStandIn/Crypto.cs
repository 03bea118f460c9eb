// The gateway's plain stand-in: crypto payments kept in memory (currencies and exchange rates from
// gateway.xml) and the extra-field records of getextra.asp and setextra.asp.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class CryptoTxn
        {
            public int GateId;
            public XElement Currency;
            public decimal Amount, CryptoAmount;
            public DateTime Start = DateTime.Now;
            public NameValueCollection Request;

            public string Address { get { return ((string)Currency.Attribute("crypto_currency")).ToLowerInvariant() + "1standin" + GateId.ToString("x8"); } }
            public string Uri { get { return ((string)Currency.Attribute("name")).ToLowerInvariant() + ":" + Address + "?amount=" + FormatCryptoAmount(this); } }
        }

        class ExtraRecord
        {
            public int Id, GateId;
            public string Key;
            public Dictionary<string, string> Fields;
        }

        static readonly string[] ExtraKeys = { "username", "password", "clientid", "siteid", "gateid", "extrakey" };
        readonly List<CryptoTxn> cryptoTransactions = new List<CryptoTxn>();
        readonly List<ExtraRecord> extras = new List<ExtraRecord>();

        void AddCryptoAndExtra()
        {
            routes["/wswebservices/ProcessCryptoTransaction.asp"] = ProcessCryptoTransaction;
            routes["/soft/GetCryptoTransaction.asp"] = q => WithCrypto(q, c => Ok(CryptoReply(c)));
            routes["/soft/GetCryptoTransactionStatus.asp"] = q => WithCrypto(q, c => Ok(CryptoStatus(c)));
            routes["/soft/GetCryptoTransactionHTML.asp"] = q => Plain(WithCrypto(q, c => CryptoHtml(q, c, false)));
            routes["/soft/GetCryptoHTMLPage.asp"] = q => Plain(WithCrypto(q, c => CryptoHtml(q, c, true)));
            routes["/wswebservices/SendCryptoWallet.asp"] = q => WithCrypto(q, c => Ok(Delivery("email_result", q["send_wallet_email"], q["email"])
                + Delivery("cc_result", q["send_cc"], q["cc_email"]) + Delivery("sms_result", q["send_wallet_sms"], q["phone"])));
            routes["/soft/GetCryptoCurrencies.asp"] = q => User(q) == null ? Denied()
                : Ok("<currencies>" + string.Concat(data.Elements("currency").Select(c => "<currency>" + string.Concat(c.Attributes().Where(a => a.Name != "rate").Select(a => Tag(a.Name.LocalName, a.Value))) + "</currency>")) + "</currencies>");
            routes["/wswebservices/setextra.asp"] = SetExtra;
            routes["/wswebservices/getextra.asp"] = GetExtra;
        }

        Reply WithCrypto(NameValueCollection q, Func<CryptoTxn, Reply> handler)
        {
            if (User(q) == null) return Denied();
            var c = cryptoTransactions.FirstOrDefault(t => t.GateId == Int(q["gateid"]));
            return c == null ? Error(4, "Unknown gateid") : handler(c);
        }

        /// <summary>
        /// Stores a pending crypto payment under the next gateid: the amount divided by the
        /// currency's rate, at its precision; an unknown or retired currency is declined.
        /// </summary>
        Reply ProcessCryptoTransaction(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var currency = data.Elements("currency").FirstOrDefault(c => string.Equals((string)c.Attribute("crypto_currency"), q["crypto_currency"], StringComparison.OrdinalIgnoreCase) && Yes((string)c.Attribute("alive")));
            if (currency == null)
                return Ok(Tag("approved", "N") + Tag("crypto_currency", q["crypto_currency"]), "Declined: unknown crypto currency");
            var t = new CryptoTxn { GateId = ++lastGateId, Currency = currency, Amount = Dec(q["amount"]), Request = q };
            t.CryptoAmount = Math.Round(t.Amount / Dec((string)currency.Attribute("rate")), (int)currency.Attribute("crypto_precision"));
            cryptoTransactions.Add(t);
            return Ok(CryptoReply(t));
        }

        static string FormatCryptoAmount(CryptoTxn t)
        {
            return t.CryptoAmount.ToString("F" + (int)t.Currency.Attribute("crypto_precision"), Inv);
        }

        static string CryptoReply(CryptoTxn t)
        {
            var start = new DateTimeOffset(t.Start).ToUnixTimeSeconds();
            return Tag("approved", "Y") + Tag("gateid", t.GateId) + Tag("bankid", t.Request["siteid"]) + Tag("invoiceno", t.Request["client_transref"])
                + Tag("firstname", t.Request["firstname"]) + Tag("lastname", t.Request["lastname"]) + Tag("cardtype", t.Currency.Attribute("crypto_currency").Value)
                + Tag("processor", "CRYPTO") + Tag("amount", Money(t.Amount)) + Tag("fiat_currency", "USD") + Tag("transaction_status", "PENDING")
                + Tag("blockchain_status", "UNCONFIRMED") + Tag("txid", "") + Tag("crypto_currency", t.Currency.Attribute("crypto_currency").Value)
                + Tag("exchange_rate", t.Currency.Attribute("rate").Value) + Tag("crypto_amount", FormatCryptoAmount(t)) + Tag("crypto_amount_received", "0")
                + Tag("wallet_address", t.Address) + Tag("start_timestamp", start) + Tag("expires_timestamp", start + 900)
                + Tag("label", t.Request["crypto_label"]) + Tag("message", t.Request["crypto_message"]) + Tag("uri", t.Uri);
        }

        static string CryptoStatus(CryptoTxn t)
        {
            var r = t.Request;
            return Tag("gateid", t.GateId) + Tag("transactiondate", t.Start.ToString("MM/dd/yyyy HH:mm:ss", Inv)) + Tag("transtype", r["transtype"])
                + Tag("approved", "Y") + Tag("cardtype", t.Currency.Attribute("crypto_currency").Value) + Tag("processor", "CRYPTO") + Tag("siteid", r["siteid"])
                + Tag("amount", Money(t.Amount)) + Tag("clienttransref", r["client_transref"])
                + string.Concat(new[] { "firstname", "lastname", "address", "city", "state", "zip", "country", "phone", "email", "company", "comment" }.Select(k => Tag(k, r[k])))
                + Tag("transaction_status", "PENDING") + Tag("blockchain_status", "UNCONFIRMED") + Tag("crypto_currency", t.Currency.Attribute("crypto_currency").Value)
                + Tag("exchange_rate", t.Currency.Attribute("rate").Value) + Tag("exchange_rate_currency", "USD") + Tag("crypto_amount", FormatCryptoAmount(t))
                + Tag("crypto_amount_received", "0") + Tag("label", r["crypto_label"]) + Tag("message", r["crypto_message"]);
        }

        /// <summary>The payment as an HTML fragment, or as a page built from it; script only when include_javascript is yes.</summary>
        static Reply CryptoHtml(NameValueCollection q, CryptoTxn t, bool page)
        {
            string html = "<div class=\"crypto-payment\"><p>Send " + FormatCryptoAmount(t) + " " + t.Currency.Attribute("crypto_currency").Value + " to</p>"
                + "<p class=\"wallet\">" + t.Address + "</p><a href=\"" + HttpUtility.HtmlAttributeEncode(t.Uri) + "\">Open in wallet</a>"
                + (Yes(q["include_javascript"]) ? "<script>function copyWallet() { navigator.clipboard.writeText('" + t.Address + "'); }</script>" : "") + "</div>";
            if (page)
                html = "<html><head><title>Crypto payment " + t.GateId + "</title></head><body>" + html + "</body></html>";
            return Text(html, "text/html; charset=utf-8");
        }

        ExtraRecord FindExtra(NameValueCollection q)
        {
            return extras.FirstOrDefault(e => e.GateId == Int(q["gateid"]) && e.Key == (q["extrakey"] ?? ""));
        }

        /// <summary>Stores the user fields under the gateid and extrakey, replacing a record stored before.</summary>
        Reply SetExtra(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var record = FindExtra(q);
            if (record == null)
                extras.Add(record = new ExtraRecord { Id = extras.Count + 1, GateId = Int(q["gateid"]), Key = q["extrakey"] ?? "" });
            record.Fields = UserFieldsOf(q, ExtraKeys);
            return Ok("<datablock>" + Tag("extraid", record.Id) + "</datablock>");
        }

        Reply GetExtra(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var record = FindExtra(q);
            if (record == null) return Error(4, "No extra record for this gateid and extrakey");
            return Ok("<datablock>" + Tag("extraid", record.Id) + Tag("gateid", record.GateId) + Tag("extrakey", record.Key)
                + string.Concat(record.Fields.Select(f => Tag(f.Key, f.Value))) + "</datablock>");
        }
    }
}
