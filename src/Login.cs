/*
 * Calls three login web-service operations over HTTP POST: user settings, a user's client sites
 * and a user's clients, each in sync and async form plus an overload that takes raw credentials.
 * Every call follows the same path. A request object serializes itself to post data, and the
 * endpoint is statsURL joined with a fixed service path. Utility.HttpPost or HttpPostAsync sends
 * it using the Proxy and UsePreconfigProxy settings. A reply object then either copies the
 * transport status on failure or parses the returned XML. Connection settings are read through a
 * TaldeTo parent, which may be shared or created on first use. Site and Client hold values parsed
 * from XML fragments that the list replies cut out of a larger string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace TaldeTo
{
    /// <summary>
    /// Holds no connection settings of its own: every setting lives on Parent, and each operation
    /// reads statsURL, Proxy, UsePreconfigProxy and debug from there at call time.
    /// </summary>
    public class Login
    {
        /// <summary>
        /// Every settings property below lazily creates a default TaldeTo here when this is null,
        /// so reading any of them on a fresh Login attaches a private parent that later writes go
        /// to.
        /// </summary>
        public TaldeTo Parent = null;

        // local override of parent values
        public string transURL
        {
            // Reads and writes both go straight to Parent. Two Login objects built on the same
            // TaldeTo therefore see each other's changes to this and every other setting.
            get
            {
                if (Parent == null) Parent = new TaldeTo();
                return Parent.transURL;
            }
            set
            {
                if (Parent == null) Parent = new TaldeTo();
                Parent.transURL = value;
            }
        }

        // local override of parent values
        public string statsURL
        {
            // statsURL is the base for all three endpoints in this class; the operations never
            // read transURL.
            get
            {
                if (Parent == null) Parent = new TaldeTo();
                return Parent.statsURL;
            }
            set
            {
                if (Parent == null) Parent = new TaldeTo();
                Parent.statsURL = value;
            }
        }

        // local override of parent values
        public System.Net.IWebProxy Proxy
        {
            // Passed unchanged to Utility.HttpPost and HttpPostAsync together with
            // UsePreconfigProxy on every call.
            get
            {
                if (Parent == null) Parent = new TaldeTo();
                return Parent.Proxy;
            }
            set
            {
                if (Parent == null) Parent = new TaldeTo();
                Parent.Proxy = value;
            }
        }
        
        // local override of parent values
        public bool UsePreconfigProxy
        {
            get
            {
                if (Parent == null) Parent = new TaldeTo();
                return Parent.UsePreconfigProxy;
            }
            set
            {
                if (Parent == null) Parent = new TaldeTo();
                Parent.UsePreconfigProxy = value;
            }
        }

        // local override of parent values
        public bool debug
        {
            // When true, the operations copy the raw posted and received text into the reply's
            // senddata and recvdata; when false those stay empty.
            get
            {
                if (Parent == null) Parent = new TaldeTo();
                return Parent.debug;
            }
            set
            {
                if (Parent == null) Parent = new TaldeTo();
                Parent.debug = value;
            }
        }
        
        /// <summary>
        /// Each of these three paths is appended to statsURL to form a full endpoint. This one is
        /// an instance field, while the other two are static and shared by all Login objects.
        /// </summary>
        internal string GetUserClientSiteBaseUrl = "/wswebservices/login.asmx/GetUserClientSite3";
        internal static string GetUserSettingsBaseURL = "/wswebservices/login.asmx/GetUserSettings2";
        internal static string GetUserClientsBaseUrl = "/wswebservices/login.asmx/GetUserClients";

        

        // storage class for site information
        public class Site
        {
            /// <summary>
            /// clientid, siteid and priceid are ints here and are read with XMLExtractI, unlike
            /// Client, which keeps clientid as a string.
            /// </summary>
            public int clientid;
            public int siteid;
            public int priceid;
            public String merchantid;
            public String businesstype;
            public String creditroute;
            public String checkroute;
            public String giftroute;
            public String cryptoroute;
            public String cardtypes;
            public String checkmask;
            public String clientname;
            public String sitename;
            public String dba;
            public String address;
            public String address2;
            public String city;
            public String state;
            public String zip;
            public String country;
            public String phone;
            public String email;

            public String surcharge_percentage;
            public String amex_percentage;
            public bool force_surcharge;
            public bool skip_surcharge_binlookup;
            public String sitetype;
            public bool level3indicator;

            public bool conveniencefee_enabled;
            public String conveniencefee_settings;
            public String conveniencefee_receiptlabel;

            public bool cashadvance_enabled;

            /// <summary>
            /// The six sub-objects are created by both constructors before anything else touches
            /// them, because Clear and DeSerialize call into each one.
            /// </summary>
            public cECC ecc;

            public cCER cer;

            public cGTI gti;

            public cCGW cgw;

            public cGMS gms;

            public cVER ver;

            /// <summary>
            /// The sub-objects must exist before Clear runs, since Clear calls ecc.Clear() and the
            /// others; reversing the order would throw NullReferenceException.
            /// </summary>
            public Site()
            {
                ecc = new cECC(null);
                cer = new cCER(null);
                gti = new cGTI(null);
                cgw = new cCGW(null);
                gms = new cGMS(null);
                ver = new cVER(null);
                Clear();
            }

            /// <summary>
            /// Builds its own sub-objects and then hands both instances to Utility.CopyFieldsTo. It
            /// does not call Clear first, so any field that the copy leaves untouched keeps its
            /// default from field initialization.
            /// </summary>
            public Site(Login.Site site)
            {
                ecc = new cECC(null);
                cer = new cCER(null);
                gti = new cGTI(null);
                cgw = new cCGW(null);
                gms = new cGMS(null);
                ver = new cVER(null);
                Utility.CopyFieldsTo<Login.Site>(site, this);
            }

            /// <summary>
            /// Resets every field to a fixed default. Most strings become empty, but the
            /// percentages become "0", sitetype "S", conveniencefee_settings a seven-character
            /// string and the receipt label a ready-made caption. It then clears each sub-object.
            /// </summary>
            public void Clear()
            {
                clientid = 0;
                siteid = 0;
                priceid = 0;
                merchantid = "";
                businesstype = "";
                creditroute = "";
                checkroute = "";
                giftroute = "";
                cryptoroute = "";
                cardtypes = "";
                checkmask = "";
                clientname = "";
                sitename = "";
                dba = "";
                address = "";
                address2 = "";
                city = "";
                state = "";
                zip = "";
                country = "";
                phone = "";
                email = "";

                surcharge_percentage = "0";
                amex_percentage = "0";
                force_surcharge = false;
                skip_surcharge_binlookup = false;
                sitetype = "S";
                level3indicator = false;

                conveniencefee_enabled = false;
                conveniencefee_settings = "NNNNNNN";
                conveniencefee_receiptlabel = "Convenience Fee:";

                cashadvance_enabled = false;

                ecc.Clear();
                cer.Clear();
                gti.Clear();
                cgw.Clear();
                gms.Clear();
                ver.Clear();
            }

            /// <summary>
            /// Overwrites every scalar field from the fragment, whether or not its tag is present,
            /// so fields from an earlier parse never survive. Booleans go through safe_str_to_bool
            /// with false as the fallback.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                clientid = Utility.XMLExtractI(xml, "clientid");
                siteid = Utility.XMLExtractI(xml, "siteid");
                priceid = Utility.XMLExtractI(xml, "priceid");
                merchantid = Utility.XMLExtract(xml, "merchantid");
                businesstype = Utility.XMLExtract(xml, "businesstype");
                creditroute = Utility.XMLExtract(xml, "creditroute");
                checkroute = Utility.XMLExtract(xml, "checkroute");
                giftroute = Utility.XMLExtract(xml, "giftroute");
                cryptoroute = Utility.XMLExtract(xml, "cryptoroute");
                cardtypes = Utility.XMLExtract(xml, "cardtypes");
                checkmask = Utility.XMLExtract(xml, "checkmask");
                clientname = Utility.XMLExtract(xml, "clientname");
                sitename = Utility.XMLExtract(xml, "sitename");
                dba = Utility.XMLExtract(xml, "dba");
                // The address field is filled from the tag "address1", not "address".
                address = Utility.XMLExtract(xml, "address1");
                address2 = Utility.XMLExtract(xml, "address2");
                city = Utility.XMLExtract(xml, "city");
                state = Utility.XMLExtract(xml, "state");
                zip = Utility.XMLExtract(xml, "zip");
                country = Utility.XMLExtract(xml, "country");
                phone = Utility.XMLExtract(xml, "phone");
                email = Utility.XMLExtract(xml, "email");

                surcharge_percentage = Utility.XMLExtract(xml, "surcharge_percentage");
                amex_percentage = Utility.XMLExtract(xml, "amex_percentage");
                force_surcharge = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "force_surcharge"), false);
                skip_surcharge_binlookup = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "skip_surcharge_binlookup"), false);
                sitetype = Utility.XMLExtract(xml, "sitetype");
                level3indicator = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "level3indicator"), false);

                conveniencefee_enabled = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "conveniencefee_enabled"), false);
                conveniencefee_settings = Utility.XMLExtract(xml, "conveniencefee_settings");
                conveniencefee_receiptlabel = Utility.XMLExtract(xml, "conveniencefee_receiptlabel");

                cashadvance_enabled = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "cashadvance_enabled"), false);

                // A sub-section is parsed only when its bare opening tag appears, matched
                // case-insensitively by upper-casing the whole fragment. Otherwise the sub-object
                // is cleared, so a site without that section never keeps values from an earlier
                // parse.
                if (xml.ToUpper().Contains("<ECC>"))
                    ecc.DeSerialize(Utility.XMLExtract(xml, "ecc"));
                else
                    ecc.Clear();

                if (xml.ToUpper().Contains("<CER>"))
                    cer.DeSerialize(Utility.XMLExtract(xml, "cer"));
                else
                    cer.Clear();

                if (xml.ToUpper().Contains("<GTI>"))
                    gti.DeSerialize(Utility.XMLExtract(xml, "gti"));
                else
                    gti.Clear();

                if (xml.ToUpper().Contains("<CGW>"))
                    cgw.DeSerialize(Utility.XMLExtract(xml, "cgw"));
                else
                    cgw.Clear();

                if (xml.ToUpper().Contains("<GMS>"))
                    gms.DeSerialize(Utility.XMLExtract(xml, "gms"));
                else
                    gms.Clear();

                if (xml.ToUpper().Contains("<VER>"))
                    ver.DeSerialize(Utility.XMLExtract(xml, "ver"));
                else
                    ver.Clear();
            }
        }

        // storage class for Client information
        public class Client
        {
            public String clientid;
            public String company;

            public Client()
            {
                Clear();
            }

            /// <summary>
            /// Same pattern as the Site copy constructor: fields are handed to Utility.CopyFieldsTo
            /// without Clear being called first.
            /// </summary>
            public Client(Login.Client site)
            {
                Utility.CopyFieldsTo<Login.Client>(site, this);
            }

            public void Clear()
            {
                clientid = "";
                company = "";
            }

            internal void DeSerialize(string xml)
            {
                clientid = Utility.XMLExtract(xml, "clientid");
                company = Utility.XMLExtract(xml, "company");
            }
        }


        // initialize class using parent-level instances
        public Login() { }
        /// <summary>
        /// Assigning debug goes through the property, so this constructor already creates a private
        /// default TaldeTo and stores the flag on it.
        /// </summary>
        public Login(bool Debug)
        {
            debug = Debug;
        }

        // initialize class using stand-alone instances
        public Login(string transurl, string statsurl)
        {
            // Both assignments create a private TaldeTo on the first write and store the URLs
            // there, so this Login does not share settings with any other object.
            transURL = transurl;
            statsURL = statsurl;
        }

        public Login(string transurl, string statsurl, bool Debug)
        {
            transURL = transurl;
            statsURL = statsurl;
            debug = Debug;
        }

        // initialize class using parent-level instances
        public Login(TaldeTo parent)
        {
            // Sharing a TaldeTo lets several objects use one set of URLs, proxy and debug
            // settings. Passing null leaves Parent null, and the first setting access then creates
            // a default one.
            Parent = parent;
        }



        
        // ***********************************************************
        // GetUserSettings
        // ***********************************************************
        public class GetUserSettingsRequest
        {
            public String username;
            public String password;

            public GetUserSettingsRequest()
            {
                Clear();
            }

            public GetUserSettingsRequest(string Username, string Password)
            {
                Clear();
                username = Username;
                password = Password;
            }

            public void Clear()
            {
                username = "";
                password = "";
            }

            /// <summary>
            /// Joins a required username with a password that has an empty default, URL-encoding
            /// each value first. The joined pair is then wrapped once by Utility.parameters.
            /// </summary>
            internal string Serialize()
            {
                string XML = Utility.required("username", Utility.UrlEncode(username));
                XML += Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""));

                return (Utility.parameters(XML));
            }

            
        }

        public class GetUserSettingsReply
        {
            /// <summary>
            /// response, responsecode, description and responseurl come from the transport reply on
            /// failure and from the parsed XML on success.
            /// </summary>
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string usertype;            
            public string usertypeid;           
            public bool allowsale;
            public bool allowauth;
            public bool allowforce;
            public bool allowvoid;
            public bool allowcredit;          
            public bool seeallsites;           
            public bool viewotherusers;            
            public bool export;            
            public bool hardware;           
            public int defaultsiteid;            
            public string cc_email;
            public string messageline1;
            public string messageline2;
            public string messageline3;
            public string messageline4;
            public string messageline5;

            /// <summary>
            /// Filled only when debug is on; otherwise left as the empty strings set by Clear.
            /// </summary>
            public string senddata;
            public string recvdata;

            public GetUserSettingsReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                usertype = "";            
                usertypeid = "";           
                allowsale = false;
                allowauth = false;
                allowforce = false;
                allowvoid = false;
                allowcredit = false;           
                seeallsites = false;           
                viewotherusers = false;            
                export = false;            
                hardware = false;           
                defaultsiteid = 0;            
                cc_email = "";
                messageline1 = "";
                messageline2 = "";
                messageline3 = "";
                messageline4 = "";
                messageline5 = "";

                senddata = "";
                recvdata = "";
            }

            /// <summary>
            /// Every field is overwritten from the XML. The nine permission flags default to false
            /// when safe_str_to_bool cannot read them, and defaultsiteid is read as an int.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");
                usertype = Utility.XMLExtract(xml, "usertype");
                usertypeid = Utility.XMLExtract(xml, "usertypeid");
                allowsale = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowsale"), false);
                allowauth = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowauth"), false);
                allowforce = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowforce"), false);
                allowvoid = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowvoid"), false);
                allowcredit = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowcredit"), false);
                seeallsites = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "seeallsites"), false);
                viewotherusers = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "viewotherusers"), false);
                export = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "export"), false);
                hardware = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "hardware"), false);
                defaultsiteid = Utility.XMLExtractI(xml, "defaultsiteid");
                cc_email = Utility.XMLExtract(xml, "cc_email");
                messageline1 = Utility.XMLExtract(xml, "messageline1");
                messageline2 = Utility.XMLExtract(xml, "messageline2");
                messageline3 = Utility.XMLExtract(xml, "messageline3");
                messageline4 = Utility.XMLExtract(xml, "messageline4");
                messageline5 = Utility.XMLExtract(xml, "messageline5");
            }
        }
        
        /// <summary>
        /// Steps: build an empty reply, form the endpoint from statsURL, serialize the request and
        /// post it. The transport status is then checked before any parsing. Reading statsURL or
        /// Proxy here may create Parent if it was still null.
        /// </summary>
        public GetUserSettingsReply GetUserSettings(GetUserSettingsRequest request, int timeout=60)
        {
            GetUserSettingsReply response = new GetUserSettingsReply();

            String endpoint = statsURL + GetUserSettingsBaseURL;

            String postdata = "";
            postdata += request.Serialize();

            // Only zero is replaced by 60. For example, 0 becomes 60 while -5 or 300 is passed on
            // as given.
            if (timeout == 0) timeout = 60;

            HttpPostReply reply = Utility.HttpPost(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            // Any transport result other than "SUCCESS" (ignoring case and surrounding whitespace)
            // returns at once with only the four status fields set. recvdata is then not parsed,
            // and senddata/recvdata are set only when debug is on.
            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }

            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Mirrors GetUserSettings step for step; the only difference is awaiting
        /// Utility.HttpPostAsync instead of blocking on HttpPost.
        /// </summary>
        public async Task<GetUserSettingsReply> GetUserSettingsAsync(GetUserSettingsRequest request, int timeout = 60)
        {
            GetUserSettingsReply response = new GetUserSettingsReply();

            String endpoint = statsURL + GetUserSettingsBaseURL;

            String postdata = "";
            postdata += request.Serialize();

            if (timeout == 0) timeout = 60;

            HttpPostReply reply = await Utility.HttpPostAsync(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }

            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Wraps the credentials in a new request and passes timeout through, so 0 still becomes 60
        /// inside the main overload.
        /// </summary>
        public GetUserSettingsReply GetUserSettings(string UserName, string Password,int timeout = 60)
        {
            return (GetUserSettings(new GetUserSettingsRequest(UserName, Password), timeout));
        }

        /// <summary>
        /// Returns the inner task directly rather than awaiting it, so no extra async state machine
        /// is added.
        /// </summary>
        public Task<GetUserSettingsReply> GetUserSettingsAsync(string UserName, string Password, int timeout = 60)
        {
            return (GetUserSettingsAsync(new GetUserSettingsRequest(UserName, Password), timeout));
        }


        
        // ***********************************************************
        // GetUserClientSite
        // ***********************************************************
        public class GetUserClientSiteRequest
        {
            public String username;
            public String password;
            public int clientid;
            public int siteid;

            public GetUserClientSiteRequest()
            {
                Clear();
            }

            public GetUserClientSiteRequest(string Username, string Password, int ClientId, int SiteId)
            {
                Clear();
                username = Username;
                password = Password;
                clientid = ClientId;
                siteid = SiteId;
            }

            
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
            }

            /// <summary>
            /// Unlike the other two requests, Utility.parameters wraps only username and password.
            /// The clientid and siteid pairs are appended afterwards with Utility.and, and each int
            /// is turned into text before URL encoding, with "0" as its default.
            /// </summary>
            internal string Serialize()
            {
                String XML = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")));

                XML += Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString()), "0"));

                XML += Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString()), "0"));

                return (XML);
            }

        }
        

        public class GetUserClientSiteReply
        {
            public String response;
            public String responsecode;
            public String description;
            public String responseurl;
            /// <summary>
            /// Filled only by assigning sitelist. Clear and every sitelist assignment replace it
            /// with a new list rather than adding to the old one.
            /// </summary>
            public List<Site> sites;

            public String senddata;
            public String recvdata;

            /// <summary>
            /// Backing store for sitelist. Clear writes it directly so that resetting a reply does
            /// not run the parser.
            /// </summary>
            internal String _sitelist;

            public GetUserClientSiteReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                _sitelist = "";

                sites = new List<Site>();

                senddata = "";
                recvdata = "";
            }

            /// <summary>
            /// The last assignment goes through the sitelist property, whose setter rebuilds sites
            /// from the extracted text.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");
                sitelist = Utility.XMLExtract(xml, "sitelist");
            }

            internal String sitelist {
                get
                {
                    return _sitelist;
                }
                // Stores the raw text, then rebuilds sites from it. Null or empty text leaves an
                // empty list.
                set
                {
                    _sitelist = value;

                    sites = new List<Site>();

                    if (String.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    try
                    {
                        // The upper-cased copy is used only to find closing tags regardless of
                        // case. The untouched copy supplies each segment, so field values keep
                        // their original case.
                        string workingvalue = (_sitelist ?? "").ToUpper();
                        string workingreply = (_sitelist ?? "");

                        // Example: "<site>A</site><Site>B</SITE>" has its first "</SITE>" at index
                        // 7, and 7 + 7 (the tag's length) gives 14. So the segment is
                        // "<site>A</site>", and both strings drop 14 characters. The next pass
                        // takes "<Site>B</SITE>". Text after the last closing tag is never parsed.
                        while (workingvalue.Contains("</SITE>"))
                        {
                            string sigment = workingreply.Substring(0, workingvalue.IndexOf("</SITE>") + 7);

                            // Both copies must be trimmed by the same length so that indexes found
                            // in the upper-case copy stay valid in the original.
                            workingvalue = workingvalue.Remove(0, sigment.Length);
                            workingreply = workingreply.Remove(0, sigment.Length);

                            Site site = new Site();
                            site.DeSerialize(sigment);

                            sites.Add(site);
                        }

                    }
                    catch { }

                }                
            }
        }

        
        /// <summary>
        /// Same flow as GetUserSettings: post to statsURL plus the client-site path, return the
        /// transport status on failure, and otherwise parse the body so that the sites list is
        /// filled.
        /// </summary>
        public GetUserClientSiteReply GetUserClientSite(GetUserClientSiteRequest request, int timeout =60)
        {
            GetUserClientSiteReply response = new GetUserClientSiteReply();

            String endpoint = statsURL + GetUserClientSiteBaseUrl;

            String postdata = "";
            postdata += request.Serialize();
            
            if (timeout == 0) timeout = 60;

            HttpPostReply reply = Utility.HttpPost(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }
            
            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Async twin of GetUserClientSite; the awaited HttpPostAsync is the only difference.
        /// </summary>
        public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(GetUserClientSiteRequest request, int timeout =60)
        {
            GetUserClientSiteReply response = new GetUserClientSiteReply();

            String endpoint = statsURL + GetUserClientSiteBaseUrl;

            String postdata = "";
            postdata += request.Serialize();

            if (timeout == 0) timeout = 60;

            HttpPostReply reply = await Utility.HttpPostAsync(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }

            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Packs the four arguments into a request. ClientId and SiteId are sent as given, with
        /// zero as their serializer default.
        /// </summary>
        public GetUserClientSiteReply GetUserClientSite(string UserName, string Password, int ClientId, int SiteId, int timeout= 60)
        {
            return (GetUserClientSite(new GetUserClientSiteRequest(UserName, Password, ClientId, SiteId), timeout));
        }

        /// <summary>
        /// Awaits the request-based overload and returns its reply unchanged.
        /// </summary>
        public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(string UserName, string Password, int ClientId, int SiteId, int timeout = 60)
        {
            GetUserClientSiteReply reply = await GetUserClientSiteAsync(new GetUserClientSiteRequest(UserName, Password, ClientId, SiteId), timeout);
            return (reply);
        }


        
        // ***********************************************************
        // GetUserClients
        // ***********************************************************
        public class GetUserClientsRequest
        {
            public String username;
            public String password;

            public GetUserClientsRequest()
            {
                Clear();
            }

            public GetUserClientsRequest(string Username, string Password)
            {
                Clear();
                username = Username;
                password = Password;
            }

            public void Clear()
            {
                username = "";
                password = "";
            }

            /// <summary>
            /// Builds the same username/password pair as the GetUserSettings request, wrapped once
            /// by Utility.parameters.
            /// </summary>
            internal string Serialize()
            {
                string XML = Utility.required("username", Utility.UrlEncode(username));
                XML += Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""));

                return (Utility.parameters(XML));
            }
        }
       

        public class GetUserClientsReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            /// <summary>
            /// Backing store for ClientList. Clear writes it directly, which resets the text
            /// without parsing.
            /// </summary>
            internal String _ClientList;
            public List<Client> clients;

            public String senddata;
            public String recvdata;

            public GetUserClientsReply()
            {
                Clear();
            }

            /// <summary>
            /// The XML tag read for the list is "ClientList". Assigning it through the property
            /// rebuilds clients.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");
                ClientList = Utility.XMLExtract(xml, "ClientList");
            }

            internal String ClientList
            {
                get
                {
                    return _ClientList;
                }
                // Same splitting scheme as sitelist, with "</CLIENT>" (9 characters) as the
                // delimiter. Each segment is parsed into a new Client, null or empty text gives an
                // empty list, and an exception stops parsing with the clients found so far.
                set
                {
                    _ClientList = value;

                    clients = new List<Client>();

                    if (String.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    try
                    {
                        string workingvalue = (_ClientList ?? "").ToUpper();
                        string workingreply = (_ClientList ?? "");

                        while (workingvalue.Contains("</CLIENT>"))
                        {
                            string sigment = workingreply.Substring(0, workingvalue.IndexOf("</CLIENT>") + 9);

                            workingvalue = workingvalue.Remove(0, sigment.Length);
                            workingreply = workingreply.Remove(0, sigment.Length);

                            Client client = new Client();
                            client.DeSerialize(sigment);

                            clients.Add(client);
                        }

                    }
                    catch { }

                }
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                _ClientList = "";

                clients = new List<Client>();

                senddata = "";
                recvdata = "";

            }
        }

        /// <summary>
        /// Same flow as the other two operations, aimed at the clients path. Only a "SUCCESS"
        /// transport result leads to parsing the clients list.
        /// </summary>
        public GetUserClientsReply GetUserClients(GetUserClientsRequest request,int timeout = 60)
        {         
            GetUserClientsReply response = new GetUserClientsReply();

            String endpoint = statsURL + GetUserClientsBaseUrl;

            String postdata = "";
            postdata += request.Serialize();

            if (timeout == 0) timeout = 60;

            HttpPostReply reply = Utility.HttpPost(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }
            

            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Async twin of GetUserClients, awaiting Utility.HttpPostAsync.
        /// </summary>
        public async Task<GetUserClientsReply> GetUserClientsAsync(GetUserClientsRequest request, int timeout = 60)
        {
            GetUserClientsReply response = new GetUserClientsReply();

            String endpoint = statsURL + GetUserClientsBaseUrl;

            String postdata = "";
            postdata += request.Serialize();

            if (timeout == 0) timeout = 60;

            HttpPostReply reply = await Utility.HttpPostAsync(endpoint, postdata, timeout, Proxy, UsePreconfigProxy);

            if (debug)
            {
                response.senddata = reply.senddata;
                response.recvdata = reply.recvdata;
            }

            if (reply.response.Trim().ToUpper() != "SUCCESS")
            {
                response.response = reply.response;
                response.responsecode = reply.responsecode;
                response.description = reply.description;
                response.responseurl = reply.responseurl;
                return (response);
            }


            // process reply data
            response.DeSerialize(reply.recvdata);

            return (response);
        }

        /// <summary>
        /// Wraps the credentials in a new request and forwards timeout unchanged.
        /// </summary>
        public GetUserClientsReply GetUserClients(string UserName, string Password, int timeout = 60)
        {
            return (GetUserClients(new GetUserClientsRequest(UserName, Password), timeout));
        }

        public async Task<GetUserClientsReply> GetUserClientsAsync(string UserName, string Password, int timeout = 60)
        {
            GetUserClientsReply reply = await GetUserClientsAsync(new GetUserClientsRequest(UserName, Password), timeout);
            return (reply);
        }
    }
}
