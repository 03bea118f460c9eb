// The payment gateway's plain stand-in (the real gateway can't be had here): one HttpListener on a
// loopback address that answers every endpoint the TaldeTo library calls, computing each reply from
// the request, from gateway.xml and from what earlier requests stored in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        class Reply
        {
            public byte[] Body;
            public string ContentType;
            public bool Refused;
            public int Status = 200;
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<NameValueCollection, Reply>> routes = new Dictionary<string, Func<NameValueCollection, Reply>>(StringComparer.OrdinalIgnoreCase);
        // Every handler runs under this lock, so the in-memory stores need no other locking.
        readonly object sync = new object();
        readonly XElement data;

        public string Url { get; private set; }

        public Gateway(string dataFile = null)
        {
            data = XElement.Load(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway.xml"));
            AddLogin();
            AddTransact();
            AddReports();
            AddSessions();
            AddImages();
            AddCryptoAndExtra();
        }

        /// <summary>Listens on http://127.0.0.1:port (a free port when port is 0) until Stop.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            NameValueCollection q = HttpUtility.ParseQueryString(body);
            q.Add(context.Request.QueryString);
            Reply reply;
            Func<NameValueCollection, Reply> handler;
            if (routes.TryGetValue(context.Request.Url.AbsolutePath, out handler))
            {
                // A request the stand-in can't compute (bad image data, say) is answered as an
                // error instead of ending the process.
                try
                {
                    lock (sync)
                        reply = handler(q);
                }
                catch (Exception e)
                {
                    reply = Error(9, e.Message);
                }
            }
            else
            {
                reply = Text("No such endpoint: " + context.Request.Url.AbsolutePath);
                reply.Status = 404;
            }
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = reply.Body.Length;
            context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            context.Response.Close();
        }

        // ---- replies ----

        static Reply Text(string text, string contentType = "text/plain; charset=utf-8")
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(text), ContentType = contentType };
        }

        static Reply Ok(string inner, string description = "OK")
        {
            return Text("<response>SUCCESS</response><responsecode>0</responsecode><description>" + Enc(description) + "</description>" + inner, "text/xml; charset=utf-8");
        }

        static Reply Error(int code, string description)
        {
            var reply = Text("<response>Error</response><responsecode>" + code + "</responsecode><description>" + Enc(description) + "</description>", "text/xml; charset=utf-8");
            reply.Refused = true;
            return reply;
        }

        /// <summary>For an endpoint the library reads as plain text or an image, where it tells a refusal
        /// only by the HTTP status: a refusal is answered 400, with the same error body.</summary>
        static Reply Plain(Reply reply)
        {
            if (reply.Refused) reply.Status = 400;
            return reply;
        }

        static Reply Denied()
        {
            return Error(1, "Invalid username or password");
        }

        static string Enc(string s)
        {
            return TaldeTo.Utility.XMLEncode(s);
        }

        static string Tag(string name, object value)
        {
            return "<" + name + ">" + Enc(Convert.ToString(value, Inv)) + "</" + name + ">";
        }

        /// <summary>Writes an element of the data file as flat reply XML, nested blocks included.</summary>
        static string Flat(XElement e)
        {
            return "<" + e.Name.LocalName + ">" + (e.HasElements ? string.Concat(e.Elements().Select(Flat)) : Enc(e.Value)) + "</" + e.Name.LocalName + ">";
        }

        static string Money(decimal d)
        {
            return d.ToString("0.00", Inv);
        }

        // ---- request values ----

        static int Int(string s)
        {
            return TaldeTo.Utility.safe_str_to_int(s, 0);
        }

        static decimal Dec(string s)
        {
            decimal d;
            return decimal.TryParse(s, NumberStyles.Number, Inv, out d) ? d : 0m;
        }

        static bool Yes(string s)
        {
            return TaldeTo.Utility.safe_str_to_bool(s, false);
        }

        /// <summary>The posted fields other than the call's fixed ones: the user fields.</summary>
        static Dictionary<string, string> UserFieldsOf(NameValueCollection q, string[] fixedKeys)
        {
            return q.AllKeys.Where(k => k != null && !fixedKeys.Contains(k)).ToDictionary(k => k, k => q[k]);
        }

        /// <summary>The searchxml document of a search, or null when it is not XML.</summary>
        static XElement SearchOf(NameValueCollection q)
        {
            try { return XElement.Parse(q["searchxml"] ?? ""); }
            catch (System.Xml.XmlException) { return null; }
        }

        static bool InRange(DateTime when, NameValueCollection q)
        {
            DateTime start, end;
            if (DateTime.TryParse(q["startdate"], Inv, DateTimeStyles.None, out start) && when.Date < start.Date)
                return false;
            if (DateTime.TryParse(q["enddate"], Inv, DateTimeStyles.None, out end) && when.Date > end.Date)
                return false;
            return true;
        }

        // ---- account data ----

        /// <summary>The user whose username and password the request carries, or null.</summary>
        XElement User(NameValueCollection q)
        {
            return data.Elements("user").FirstOrDefault(u => (string)u.Element("username") == q["username"] && (string)u.Element("password") == q["password"]);
        }

        IEnumerable<XElement> ClientsOf(XElement user)
        {
            var ids = ((string)user.Element("clients") ?? "").Split(' ');
            return data.Elements("client").Where(c => ids.Contains((string)c.Element("clientid")));
        }

        XElement Site(int siteid)
        {
            return data.Elements("client").Elements("site").FirstOrDefault(s => (int)s.Element("siteid") == siteid);
        }

        /// <summary>Per-channel delivery results: sent when the flag is yes and the address is given.</summary>
        static string Delivery(string tag, string flag, string address)
        {
            bool sent = Yes(flag) && !string.IsNullOrWhiteSpace(address);
            return "<" + tag + ">" + Tag("status", sent ? "sent" : "not sent") + Tag("info", sent ? "sent to " + address : Yes(flag) ? "no address given" : "not requested") + "</" + tag + ">";
        }
    }
}
