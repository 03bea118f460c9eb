// The gateway's plain stand-in: hosted payment sessions kept in memory, their hosted payment page
// (/soft/showsession.asp) and the session forms, states and countries of gateway.xml.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class Session
        {
            public string Id, FormName, TransType;
            public int Seq, FormId, ClientId, SiteId, PriceId, DeclineCount;
            public decimal Amount;
            public DateTime Date = DateTime.Now;
            public bool Completed, Cancelled;
            public Txn Payment;
            public Dictionary<string, string> UserFields;
        }

        static readonly string[] SessionKeys = { "username", "password", "clientid", "siteid", "priceid", "formname", "transtype", "amount", "wait", "waitforcompleted", "sessionid" };
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        int lastSession;

        void AddSessions()
        {
            routes["/soft/createsession.asp"] = CreateSession;
            routes["/soft/checksession.asp"] = q => WithSession(q, s => CheckSession(q, s));
            routes["/soft/sendsession.asp"] = q => WithSession(q, s => Ok(Delivery("email_result", q["send_email"], q["email"]) + Delivery("sms_result", q["send_sms"], q["phone"])));
            routes["/soft/cancelsession.asp"] = q => WithSession(q, s => { s.Cancelled = true; return Ok(Tag("datablock", "Session " + s.Id + " cancelled")); });
            routes["/soft/destroysession.asp"] = q => WithSession(q, s => { sessions.Remove(s.Id); return Ok(Tag("datablock", "Session " + s.Id + " destroyed")); });
            routes["/soft/spawnsession.asp"] = SpawnSession;
            routes["/soft/showsession.asp"] = ShowSession;
            const string path = "/wswebservices/sessions.asmx/";
            routes[path + "SearchSessions"] = SearchSessions;
            routes[path + "GetSessionFields"] = q => WithSession(q, s => Ok("<fields>" + string.Concat(s.UserFields.Select(f => "<field>" + Tag("fieldname", f.Key) + Tag("fieldvalue", f.Value) + "</field>")) + "</fields>"));
            routes[path + "GetSessionFormsList"] = GetSessionFormsList;
            routes[path + "GetFormFieldDefinitions"] = GetFormFieldDefinitions;
            routes[path + "GetSessionFormFieldStateList"] = q => User(q) == null ? Denied()
                : Ok("<States>" + string.Concat(data.Elements("state").Select(e => "<State>" + Tag("ABBR", (string)e.Attribute("abbr")) + Tag("State", (string)e.Attribute("name")) + "</State>")) + "</States>");
            routes[path + "GetSessionFormFieldCountryList"] = q => User(q) == null ? Denied()
                : Ok("<Countries>" + string.Concat(data.Elements("country").Select(e => "<Country>" + Tag("CountryName", (string)e.Attribute("name")) + Tag("CCode", (string)e.Attribute("ccode")) + Tag("CCode3", (string)e.Attribute("ccode3")) + Tag("IsoCode", (string)e.Attribute("isocode")) + "</Country>")) + "</Countries>");
        }

        /// <summary>Runs the handler on the session the request names, after checking the credentials.</summary>
        Reply WithSession(NameValueCollection q, Func<Session, Reply> handler)
        {
            if (User(q) == null) return Denied();
            Session s;
            if (!sessions.TryGetValue(q["sessionid"] ?? "", out s)) return Error(4, "Unknown sessionid");
            return handler(s);
        }

        Reply CreateSession(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var site = Site(Int(q["siteid"]));
            if (site == null) return Error(3, "Unknown siteid");
            var form = data.Elements("form").FirstOrDefault(f => string.Equals((string)f.Attribute("formname"), q["formname"], StringComparison.OrdinalIgnoreCase));
            var s = new Session
            {
                Id = Guid.NewGuid().ToString("N"), Seq = ++lastSession, ClientId = (int)site.Element("clientid"), SiteId = (int)site.Element("siteid"), PriceId = Int(q["priceid"]),
                FormName = q["formname"] ?? "", FormId = form == null ? 0 : (int)form.Attribute("formid"),
                TransType = string.IsNullOrEmpty(q["transtype"]) ? "SALE" : q["transtype"].ToUpperInvariant(), Amount = Dec(q["amount"]), UserFields = UserFieldsOf(q, SessionKeys)
            };
            sessions.Add(s.Id, s);
            return Ok(Tag("sessionid", s.Id));
        }

        /// <summary>The session's state and payment; with waitforcompleted, waits up to wait seconds for the payment.</summary>
        Reply CheckSession(NameValueCollection q, Session s)
        {
            foreach (var field in UserFieldsOf(q, SessionKeys))
                s.UserFields[field.Key] = field.Value;
            var until = DateTime.Now.AddSeconds(Int(q["wait"]));
            while (Yes(q["waitforcompleted"]) && !s.Completed && DateTime.Now < until)
                Monitor.Wait(sync, until - DateTime.Now);
            var t = s.Payment;
            Func<Func<Txn, string>, string> paid = read => t == null ? "" : read(t);
            return Ok("<datablock>" + Tag("sessionid", s.Id) + Tag("completed", s.Completed ? "Y" : "N") + Tag("approved", paid(p => p.Approved))
                + Tag("declinecount", s.DeclineCount) + Tag("gateid", paid(p => p.GateId.ToString())) + Tag("transtype", s.TransType)
                + Tag("authcode", paid(p => p.AuthCode)) + Tag("avsreply", "") + Tag("cvv2reply", "") + Tag("declinestr", paid(p => p.Approved == "Y" ? "" : p.Description))
                + Tag("cardtype", paid(p => p.CardType)) + Tag("cardname", "") + Tag("first6", paid(p => p.First6)) + Tag("last4", paid(p => p.Last4))
                + Tag("keyed", paid(p => "Y")) + Tag("expmonth", paid(p => p["expmonth"])) + Tag("expyear", paid(p => p["expyear"])) + Tag("invoiceno", "")
                + Tag("approvedamt", paid(p => Money(p.Approved == "Y" ? p.Amount : 0m))) + Tag("tip", "") + Tag("bal", "") + Tag("corporatecardindicator", "")
                + Tag("processor_token", "") + Tag("surcharge", "") + Tag("conveniencefee", "")
                + string.Concat(s.UserFields.Select(f => Tag(f.Key, f.Value))) + "</datablock>");
        }

        /// <summary>Copies the session under a new sessionid with the new amount; needs no credentials.</summary>
        Reply SpawnSession(NameValueCollection q)
        {
            Session s;
            if (!sessions.TryGetValue(q["sessionid"] ?? "", out s)) return Error(4, "Unknown sessionid");
            var copy = new Session
            {
                Id = Guid.NewGuid().ToString("N"), Seq = ++lastSession, ClientId = s.ClientId, SiteId = s.SiteId, PriceId = s.PriceId, FormName = s.FormName, FormId = s.FormId,
                TransType = s.TransType, Amount = Dec(q["amount"]), UserFields = new Dictionary<string, string>(s.UserFields)
            };
            sessions.Add(copy.Id, copy);
            return Ok(Tag("sessionid", copy.Id));
        }

        /// <summary>
        /// The hosted payment page: a GET answers the card form; a POST with cardnumber, expmonth and
        /// expyear pays the session by the rule of ProcessTransaction and completes it.
        /// </summary>
        Reply ShowSession(NameValueCollection q)
        {
            Session s;
            string page;
            if (!sessions.TryGetValue(q["sessionid"] ?? "", out s))
                page = "<p>Unknown session</p>";
            else if (s.Cancelled || s.Completed)
                page = "<p>This session is no longer open</p>";
            else if (q["cardnumber"] == null)
                page = "<p>Amount: " + Money(s.Amount) + "</p><form method=\"post\" action=\"/soft/showsession.asp?sessionid=" + s.Id + "\">"
                    + "<input name=\"cardnumber\"/><input name=\"expmonth\"/><input name=\"expyear\"/><input type=\"submit\" value=\"Pay\"/></form>";
            else
            {
                var card = new Dictionary<string, string> { { "cardnumber", q["cardnumber"] }, { "expmonth", q["expmonth"] ?? "" }, { "expyear", q["expyear"] ?? "" } };
                s.Payment = Charge(Site(s.SiteId), s.TransType, s.Amount, card);
                s.Completed = true;
                if (s.Payment.Approved != "Y") s.DeclineCount++;
                Monitor.PulseAll(sync);
                page = "<p>" + HttpUtility.HtmlEncode(s.Payment.Description) + "</p>";
            }
            return Text("<html><head><title>Payment</title></head><body>" + page + "</body></html>", "text/html; charset=utf-8");
        }

        static Dictionary<string, string> Fields(Session s, XElement site)
        {
            var t = s.Payment;
            return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "sessionid", s.Id }, { "date", s.Date.ToString("MM/dd/yyyy HH:mm:ss", Inv) }, { "formid", s.FormId.ToString() }, { "formname", s.FormName },
                { "clientid", s.ClientId.ToString() }, { "siteid", s.SiteId.ToString() }, { "sitename", (string)site.Element("sitename") }, { "priceid", s.PriceId.ToString() },
                { "transtype", s.TransType }, { "first6", t == null ? "" : t.First6 }, { "last4", t == null ? "" : t.Last4 }, { "approved", t == null ? "" : t.Approved },
                { "amount", Money(s.Amount) }, { "approvedamt", t == null || t.Approved != "Y" ? "0.00" : Money(t.Amount) }, { "reason", t == null ? "" : t.Description },
                { "gateid", t == null ? "0" : t.GateId.ToString() }, { "authcode", t == null ? "" : t.AuthCode }, { "cancelled", s.Cancelled ? "Y" : "N" },
                { "completed", s.Completed ? "Y" : "N" }, { "decline_count", s.DeclineCount.ToString() }, { "template_flag", "N" }
            };
        }

        Reply SearchSessions(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var search = SearchOf(q);
            if (search == null) return Error(3, "searchxml is not a search document");
            var found = sessions.Values.Where(s => InRange(s.Date, q) && Matches(Fields(s, Site(s.SiteId)), search));
            found = (string)search.Element("reverseorder") == "1" ? found.OrderByDescending(s => s.Seq) : found.OrderBy(s => s.Seq);
            return Ok("<Sessions>" + string.Concat(found.Select(s => "<Session>" + string.Concat(Fields(s, Site(s.SiteId)).Select(p => Tag(p.Key, p.Value))) + "</Session>")) + "</Sessions>");
        }

        Reply GetSessionFormsList(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var forms = data.Elements("form").Where(f => (int)f.Attribute("clientid") == Int(q["clientid"]));
            return Ok("<Forms>" + string.Concat(forms.Select(f => "<Form>" + Tag("formid", (string)f.Attribute("formid")) + Tag("formname", (string)f.Attribute("formname")) + Tag("clientid", (string)f.Attribute("clientid")) + "</Form>")) + "</Forms>");
        }

        Reply GetFormFieldDefinitions(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            var form = data.Elements("form").FirstOrDefault(f => (int)f.Attribute("formid") == Int(q["formid"]) && (int)f.Attribute("clientid") == Int(q["clientid"]));
            if (form == null) return Error(4, "Unknown formid");
            return Ok("<FormFields>" + string.Concat(form.Elements("field").Select(f => "<FormField>" + Tag("FormID", (string)form.Attribute("formid"))
                + string.Concat(f.Attributes().Select(a => Tag(a.Name.LocalName, a.Value))) + "</FormField>")) + "</FormFields>");
        }
    }
}
