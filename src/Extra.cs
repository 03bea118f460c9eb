/*
 * Sends get and set requests for a keyed record as form-encoded POST bodies to paths appended to
 * statsURL, and turns the XML replies into typed reply objects. Connection settings (URLs, proxy,
 * debug) are held on a Parent TaldeTo rather than on Extra itself. Each call serializes its
 * request, posts it through Utility with the shared proxy settings, copies the raw sent and
 * received text into the reply when debug is on, and then either copies the transport status
 * fields or parses the body. The sync and async methods of each pair take the same steps and
 * differ only in awaiting Utility.HttpPostAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;

namespace TaldeTo
{
    /// <summary>
    /// Holds no settings of its own; nested request and reply classes carry the data for the two
    /// endpoints.
    /// </summary>
    public class Extra
    {
        /// <summary>
        /// Every settings property reads and writes through Parent, creating a default TaldeTo on
        /// first use when none is attached. Settings therefore live on Parent, and an Extra sharing
        /// a Parent sees and changes that Parent's values.
        /// </summary>
        public string transURL
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.transURL;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.transURL = value;
            }
        }
        /// <summary>
        /// Base for both endpoint URLs; no request method in this class reads transURL.
        /// </summary>
        public string statsURL
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.statsURL;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.statsURL = value;
            }
        }
        /// <summary>
        /// Read at call time and passed straight to Utility with UsePreconfigProxy, so a change
        /// made between calls applies to the next request.
        /// </summary>
        public IWebProxy Proxy
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.Proxy;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.Proxy = value;
            }
        }
        public bool UsePreconfigProxy
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.UsePreconfigProxy;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.UsePreconfigProxy = value;
            }
        }
        /// <summary>
        /// When true, replies keep the raw posted and received text; the success check and parsing
        /// run the same either way.
        /// </summary>
        public bool debug
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.debug;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.debug = value;
            }
        }

        /// <summary>
        /// Assign a shared TaldeTo before touching any setting so no private default is created;
        /// setting it back to null makes the next property access build a fresh default, losing
        /// earlier values.
        /// </summary>
        public TaldeTo Parent = null;

        /// <summary>
        /// Joined to statsURL by plain concatenation with no separator handling, so a statsURL
        /// ending in a slash yields a double slash in the final URL.
        /// </summary>
        internal string GetExtraBaseUrl = "/wswebservices/getextra.asp";
        internal string SetExtraBaseUrl = "/wswebservices/setextra.asp";

        public Extra()
        {
        }
        /// <summary>
        /// Going through the debug setter creates the default Parent here.
        /// </summary>
        public Extra(bool Debug)
        {
            debug = Debug;
        }
        /// <summary>
        /// The first setter creates Parent and the second writes to that same instance.
        /// </summary>
        public Extra(string transurl, string statsurl)
        {
            transURL = transurl;
            statsURL = statsurl;
        }

        /// <summary>
        /// Always returns a reply object, never null; timeout is passed unchanged to
        /// Utility.HttpPost.
        /// </summary>
        public GetExtraReply GetExtra(GetExtraRequest request, int timeout = 60)
        {
            GetExtraReply reply = new GetExtraReply();

            string url = statsURL + GetExtraBaseUrl;
            string postdata = request.Serialize();
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            // Copied before the status check, so failed calls also carry the raw exchange for
            // inspection.
            if (debug == true)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // The transport status is trimmed and uppercased first, so " success " counts as
            // success; on failure the body is not parsed and gateid, extraid and userfields keep
            // their cleared defaults.
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return (reply);
            }
            // Overwrites response, responsecode, description and responseurl with the values from
            // the body, which can report a failure even though the transport succeeded.
            reply.Deserialize(httpReply.recvdata);
            return (reply);
        }

        /// <summary>
        /// Same steps as GetExtra, with the POST awaited.
        /// </summary>
        public async Task<GetExtraReply> GetExtraAsync(GetExtraRequest request, int timeout = 60)
        {
            GetExtraReply reply = new GetExtraReply();

            string url = statsURL + GetExtraBaseUrl;
            string postdata = request.Serialize();
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug == true)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return (reply);
            }
            reply.Deserialize(httpReply.recvdata);
            return (reply);
        }

        /// <summary>
        /// Same flow as GetExtra against SetExtraBaseUrl; on success the reply carries only extraid
        /// beyond the status fields.
        /// </summary>
        public SetExtraReply SetExtra(SetExtraRequest request, int timeout = 60)
        {
            SetExtraReply reply = new SetExtraReply();

            string url = statsURL + SetExtraBaseUrl;
            string postdata = request.Serialize();
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug == true)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return (reply);
            }
            reply.DeSerialize(httpReply.recvdata);
            return (reply);
        }

        /// <summary>
        /// Same steps as SetExtra, with the POST awaited.
        /// </summary>
        public async Task<SetExtraReply> SetExtraAsync(SetExtraRequest request, int timeout = 60)
        {
            SetExtraReply reply = new SetExtraReply();

            string url = statsURL + SetExtraBaseUrl;
            string postdata = request.Serialize();
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug == true)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return (reply);
            }
            reply.DeSerialize(httpReply.recvdata);
            return (reply);
        }

        /// <summary>
        /// Defaults are empty strings and zero ids until the caller fills them.
        /// </summary>
        public class GetExtraRequest
        {
            public string username;
            public string password;
            public Int32 clientid;
            public Int32 siteid;
            public Int32 gateid;
            public string extrakey;

            public GetExtraRequest()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                gateid = 0;
                extrakey = "";
            }

            /// <summary>
            /// Fields are written in a fixed order, each value URL-encoded; for example clientid 12
            /// and siteid 3 give "&amp;clientid=12&amp;siteid=3" in the body.
            /// </summary>
            internal string Serialize()
            {
                string s = "";
                s += "username=" + Utility.UrlEncode(username);
                s += "&password=" + Utility.UrlEncode(password);
                s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
                s += "&siteid=" + Utility.UrlEncode(siteid.ToString());
                s += "&gateid=" + Utility.UrlEncode(gateid.ToString());
                s += "&extrakey=" + Utility.UrlEncode(extrakey);

                return s;
            }
        }

        public class SetExtraRequest
        {
            public string username;
            public string password;
            public Int32 clientid;
            public Int32 siteid;
            public Int32 gateid;
            public string extrakey;
            /// <summary>
            /// Extra key/value pairs sent after the fixed fields.
            /// </summary>
            public Dictionary<string, string> userfields;

            public SetExtraRequest()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                gateid = 0;
                extrakey = "";
                userfields = new Dictionary<string, string>();
            }

            internal string Serialize()
            {
                string s = "";
                s += "username=" + Utility.UrlEncode(username);
                s += "&password=" + Utility.UrlEncode(password);
                s += "&clientid=" + Utility.UrlEncode(clientid.ToString());
                s += "&siteid=" + Utility.UrlEncode(siteid.ToString());
                s += "&gateid=" + Utility.UrlEncode(gateid.ToString());
                s += "&extrakey=" + Utility.UrlEncode(extrakey);

                // Order follows the dictionary's enumeration; only the value goes through
                // UrlEncode, the key is written as given, and a key such as "gateid" adds a second
                // field of that name.
                foreach (KeyValuePair<string, string> kvp in userfields)
                {
                    s += "&" + kvp.Key + "=" + Utility.UrlEncode(kvp.Value);
                }

                return s;
            }
        }

        /// <summary>
        /// Starts cleared; status fields come from either the transport or the body, data fields
        /// only from a successful body.
        /// </summary>
        public class GetExtraReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public Int32 gateid;
            public Int32 extraid;
            public string extrakey;
            public Dictionary<string, string> userfields;
            /// <summary>
            /// Filled only when debug is on.
            /// </summary>
            public string senddata;
            public string recvdata;

            public GetExtraReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                gateid = 0;
                extraid = 0;
                extrakey = "";
                userfields = new Dictionary<string, string>();
                senddata = "";
                recvdata = "";
            }

            /// <summary>
            /// Status fields are read on every call; datablock fields only when the body's response
            /// equals SUCCESS ignoring case, with no trimming, so "Success" passes but " SUCCESS"
            /// does not.
            /// </summary>
            internal void Deserialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                if (response.ToUpper() == "SUCCESS")
                {
                    string s = Utility.XMLExtract(xml, "datablock");
                    // Read as integers; the three named fields are looked up inside the datablock
                    // fragment, not the whole reply.
                    extraid = Utility.XMLExtractI(s, "extraid");
                    gateid = Utility.XMLExtractI(s, "gateid");
                    extrakey = Utility.XMLExtract(s, "extrakey");
                    List<string> ignorelist = new List<string>();
                    // The ignore list is stored uppercased, which suggests XMLExtractAll compares
                    // names without regard to case. This keeps extraid, gateid and extrakey,
                    // already held in their own fields, out of userfields.
                    ignorelist.Add("extraid".ToUpper());
                    ignorelist.Add("gateid".ToUpper());
                    ignorelist.Add("extrakey".ToUpper());
                    // Adds the remaining datablock elements into the dictionary created by Clear.
                    Utility.XMLExtractAll(s, userfields, ignorelist);
                }
            }
        }

        /// <summary>
        /// Starts cleared; extraid stays 0 unless a successful body supplies it.
        /// </summary>
        public class SetExtraReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public Int32 extraid;
            public string senddata;
            public string recvdata;

            public SetExtraReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                extraid = 0;
                senddata = "";
                recvdata = "";
            }

            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                // The comparison is case-insensitive and untrimmed, matching
                // GetExtraReply.Deserialize.
                if (response.ToUpper() == "SUCCESS")
                {
                    string s = Utility.XMLExtract(xml, "datablock");
                    extraid = Utility.XMLExtractI(s, "extraid");
                }
            }
        }
    }
}
