/////////////////////////////////////////////////////
// Crypto.cs class for the Crypto API
//
namespace TaldeTo
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using System.Web;

    /// <summary>
    /// Each public calling method turns a request object into a POST body and posts it to transURL
    /// or statsURL plus a fixed path. It copies the HTTP outcome into a fresh reply object and, for
    /// the XML calls, parses the body into that reply's fields unless the response signals an
    /// error. The nested classes hold the request and reply shapes. URLs, proxy and debug are read
    /// from Parent on every call.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// Holds the URLs, proxy and debug flag that every calling method reads at call time, so
        /// assigning a different TaldeTo between calls changes where and how the next request goes.
        /// Only Crypto(TaldeTo) sets it directly; the other constructors fill it through the
        /// properties.
        /// </summary>
        public TaldeTo Parent = null;
        /// <summary>
        /// All five settings live on Parent, not on this object. Reading or writing any of them
        /// creates a default TaldeTo on first use, so Parent is never null after that. Two Crypto
        /// objects built on the same parent share the same URLs, proxy and debug flag.
        /// </summary>
        public string transURL { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.transURL; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.transURL = value; } }
        public string statsURL { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.statsURL; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.statsURL = value; } }
        /// <summary>
        /// Proxy and UsePreconfigProxy are only handed on to the Utility post helpers with each
        /// request; nothing in this class inspects them.
        /// </summary>
        public IWebProxy Proxy { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.Proxy; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.Proxy = value; } }
        public bool UsePreconfigProxy { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.UsePreconfigProxy; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.UsePreconfigProxy = value; } }
        /// <summary>
        /// When true, the XML calls copy the raw sent and received text into senddata and recvdata;
        /// the synchronous HTML calls copy them without looking at this flag.
        /// </summary>
        public bool debug { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.debug; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.debug = value; } }

        // Base URLs for requests and reports
        internal String ProcessCryptoTransactionBaseUrl = "/wswebservices/ProcessCryptoTransaction.asp";
        /// <summary>
        /// Paths are joined to a base URL by plain string concatenation, so a base ending in "/"
        /// yields a doubled slash. This path and the process, status, wallet and currencies paths
        /// are all joined to transURL, including the ones under /soft/.
        /// </summary>
        internal String GetCryptoTransactionBaseUrl = "/soft/GetCryptoTransaction.asp";
        /// <summary>
        /// This path and GetCryptoHTMLPageBaseUrl are the only two joined to statsURL.
        /// </summary>
        internal String GetCryptoTransactionHTMLBaseUrl = "/soft/GetCryptoTransactionHTML.asp";
        internal String GetCryptoHTMLPageBaseUrl = "/soft/GetCryptoHTMLPage.asp";
        internal String GetCryptoTransactionStatusBaseUrl = "/soft/GetCryptoTransactionStatus.asp";
        internal String SendCryptoWalletBaseUrl = "/wswebservices/SendCryptoWallet.asp";
        internal String GetCryptoCurrenciesBaseUrl = "/soft/GetCryptoCurrencies.asp";

        /////////////////////////////////////////////////////
        // Constructors for Crypto object
        public Crypto() { }
        /// <summary>
        /// Writes through the debug property, so a new default TaldeTo is created as Parent, and
        /// both URLs stay at whatever that default holds.
        /// </summary>
        public Crypto(bool Debug)
        {
            debug = Debug;
        }
        /// <summary>
        /// Both assignments go through the properties: the first creates the default TaldeTo and
        /// the second reuses it, so debug keeps the default's value.
        /// </summary>
        public Crypto(String transurl, String statsurl)
        {
            transURL = transurl;
            statsURL = statsurl;
        }
        /// <summary>
        /// Works like the two-URL constructor and also sets debug on the parent that the first
        /// assignment created.
        /// </summary>
        public Crypto(String transurl, String statsurl, bool Debug)
        {
            transURL = transurl;
            statsURL = statsurl;
            debug = Debug;
        }
        /// <summary>
        /// Shares the given object rather than copying it, so later changes made through either
        /// side are seen by both. Passing null delays creating a default parent until a setting is
        /// first read or written.
        /// </summary>
        public Crypto(TaldeTo parent)
        {
            Parent = parent;
        }

        /////////////////////////////////////////////////////
        // Classes and methods for the Crypto API

        //
        // Parameters for the ProcessCryptoTransaction API call
        public class ProcessCryptoTransactionRequest
        {
            /// <summary>
            /// Posted through required. Like password, it is passed through ?? in Serialize, so a
            /// null is sent as an empty value.
            /// </summary>
            public String username;
            public String password;
            /// <summary>
            /// clientid, siteid and priceid are ints, so an unset value is still posted, as "0".
            /// </summary>
            public int clientid;
            public int siteid;
            public int priceid;
            public String transtype;
            public String postback_url;
            public String firstname;
            public String lastname;
            public String email;
            /// <summary>
            /// Kept as a string and posted as written after URL encoding, so the caller controls
            /// its number format.
            /// </summary>
            public String amount;
            public String crypto_currency;
            /// <summary>
            /// Posted like the other ints, as "0" when not set.
            /// </summary>
            public int gateid;
            public String client_transref;
            public String address;
            public String city;
            public String state;
            public String zip;
            public String country;
            public String phone;
            public String company;
            public String customerid;
            public String comment;
            public String crypto_label;
            public String crypto_message;
            public String crypto_confirmations;
            public String crypto_gas;
            public String convenience_fee;
            public String gratuity;
            /// <summary>
            /// Serialize converts this to "yes" or "no". The send_ fields below are already strings
            /// and are posted as the caller set them.
            /// </summary>
            public bool allow_duplicates;
            /// <summary>
            /// Clear sets this to 30 rather than 0, and Serialize always includes it, so a fresh
            /// request sends duplicates_window=30.
            /// </summary>
            public int duplicates_window;
            /// <summary>
            /// send_email, send_cc, send_sms and both send_wallet fields default to "no" in Clear.
            /// Serialize posts them with no yes/no conversion.
            /// </summary>
            public String send_email;
            public String send_cc;
            public String send_sms;
            public String cc_email;
            public String send_wallet_email;
            public String send_wallet_sms;

            /// <summary>
            /// Calling Clear here gives every string field a non-null starting value, which
            /// Serialize depends on when it calls ToString on those fields.
            /// </summary>
            public ProcessCryptoTransactionRequest()
            {
                Clear();
            }
            /// <summary>
            /// Clear runs first, so the two credentials are the only fields that differ from the
            /// defaults afterwards.
            /// </summary>
            public ProcessCryptoTransactionRequest(String Username, String Password)
            {
                Clear();
                username = Username;
                password = Password;
            }
            /// <summary>
            /// Resets every field to its default so one instance can be reused for another
            /// transaction. This also wipes the credentials, which must then be set again.
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                priceid = 0;
                transtype = "";
                postback_url = "";
                firstname = "";
                lastname = "";
                email = "";
                amount = "";
                crypto_currency = "";
                gateid = 0;
                client_transref = "";
                address = "";
                city = "";
                state = "";
                zip = "";
                country = "";
                phone = "";
                company = "";
                customerid = "";
                comment = "";
                crypto_label = "";
                crypto_message = "";
                crypto_confirmations = "";
                crypto_gas = "";
                convenience_fee = "";
                gratuity = "";
                allow_duplicates = false;
                duplicates_window = 30;
                send_email = "no";
                send_cc = "no";
                send_sms = "no";
                cc_email = "";
                send_wallet_email = "no";
                send_wallet_sms = "no";
            }
            /// <summary>
            /// Builds the POST body as one concatenation, in the order written here. username goes
            /// through required, password through defaulted with an empty default, and every other
            /// field through optional. Each pair after the first is wrapped in and, and parameters
            /// wraps the whole body.
            /// </summary>
            public String Serialize()
            {
                // Every value is URL-encoded, so "&" or "=" inside one cannot change the shape of the
                // posted data. Numeric fields are always sent, as "0" when they were not set.
                return Utility.parameters
                     ( Utility.required ( "username", Utility.UrlEncode ( username ?? "" ) )
                     + Utility.and ( Utility.defaulted ( "password", Utility.UrlEncode ( password ?? "" ), "") )
                     + Utility.and ( Utility.optional ( "clientid", Utility.UrlEncode ( clientid.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "siteid", Utility.UrlEncode ( siteid.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "priceid", Utility.UrlEncode ( priceid.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "transtype", Utility.UrlEncode ( transtype ) ) )
                     + Utility.and ( Utility.optional ( "postback_url", Utility.UrlEncode ( postback_url.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "firstname", Utility.UrlEncode ( firstname.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "lastname", Utility.UrlEncode ( lastname.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "email", Utility.UrlEncode ( email.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "amount", Utility.UrlEncode ( amount.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "crypto_currency", Utility.UrlEncode ( crypto_currency.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "gateid", Utility.UrlEncode ( gateid.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "client_transref", Utility.UrlEncode ( client_transref.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "address", Utility.UrlEncode ( address.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "city", Utility.UrlEncode ( city.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "state", Utility.UrlEncode ( state.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "zip", Utility.UrlEncode ( zip.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "country", Utility.UrlEncode ( country.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "phone", Utility.UrlEncode ( phone.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "company", Utility.UrlEncode ( company.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "customerid", Utility.UrlEncode ( customerid.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "comment", Utility.UrlEncode ( comment.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "crypto_label", Utility.UrlEncode ( crypto_label.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "crypto_message", Utility.UrlEncode ( crypto_message.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "crypto_confirmations", Utility.UrlEncode ( crypto_confirmations.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "crypto_gas", Utility.UrlEncode ( crypto_gas.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "convenience_fee", Utility.UrlEncode ( convenience_fee.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "gratuity", Utility.UrlEncode ( gratuity.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "allow_duplicates", Utility.UrlEncode ( allow_duplicates ? "yes" : "no" ) ) )
                     + Utility.and ( Utility.optional ( "duplicates_window", Utility.UrlEncode ( duplicates_window.ToString () ) ) )
                     + Utility.and ( Utility.optional ( "send_email", Utility.UrlEncode ( send_email ) ) )
                     + Utility.and ( Utility.optional ( "send_cc", Utility.UrlEncode ( send_cc ) ) )
                     + Utility.and ( Utility.optional ( "send_sms", Utility.UrlEncode ( send_sms ) ) )
                     + Utility.and ( Utility.optional ( "cc_email", Utility.UrlEncode ( cc_email ) ) )
                     + Utility.and ( Utility.optional ( "send_wallet_email", Utility.UrlEncode ( send_wallet_email ) ) )
                     + Utility.and ( Utility.optional ( "send_wallet_sms", Utility.UrlEncode ( send_wallet_sms ) ) )
					 );
            }
        };

        /////////////////////////////////////////////////////
        // Parameters for the GetCryptoTransaction API call
        public class GetCryptoTransactionRequest
        {
            public String username;
            public String password;
            /// <summary>
            /// Identifies which transaction to fetch. Left at 0, it is still posted as "0".
            /// </summary>
            public int gateid;

            public GetCryptoTransactionRequest()
            {
                Clear();
            }
            /// <summary>
            /// gateid is not a parameter of this overload and stays 0 until the caller sets it.
            /// </summary>
            public GetCryptoTransactionRequest(String Username, String Password)
            {
                Clear();
                username = Username;
                password = Password;
            }
            public void Clear()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            /// <summary>
            /// Posts username, password and gateid in that order. gateid is turned into text before
            /// encoding, so it is never empty.
            /// </summary>
            public String Serialize()
            {
                return Utility.parameters
                     (
                         Utility.required("username", Utility.UrlEncode(username ?? "")) +
                         Utility.and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), "")) +
                         Utility.and(Utility.defaulted("gateid", Utility.UrlEncode(gateid.ToString ()), ""))
                     );
            }
        };

        /////////////////////////////////////////////////////
        // Parameters for the GetCryptoTransactionHTML API call
        public class GetCryptoTransactionHTMLRequest
        {
            public String username;
            public String password;
            public int gateid;
            /// <summary>
            /// Serialize sends this as "yes" or "no".
            /// </summary>
            public bool include_javascript;

            public GetCryptoTransactionHTMLRequest()
            {
                Clear();
            }
            /// <summary>
            /// All four fields are assigned after Clear, so no value from Clear survives this
            /// constructor.
            /// </summary>
            public GetCryptoTransactionHTMLRequest(String Username, String Password, int GateId, bool IncludeJavascript)
            {
                Clear();
                username = Username;
                password = Password;
                gateid = GateId;
                include_javascript = IncludeJavascript;
            }
            public void Clear()
            {
                username = "";
                password = "";
                gateid = 0;
                include_javascript = false;
            }
            /// <summary>
            /// Produces the same body as GetCryptoTransactionRequest, plus include_javascript
            /// mapped from the bool to yes or no.
            /// </summary>
            public String Serialize()
            {
                return Utility.parameters
                     (
                         Utility.required("username", Utility.UrlEncode(username ?? "")) +
                         Utility.and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), "")) +
                         Utility.and(Utility.defaulted("gateid", Utility.UrlEncode(gateid.ToString()), "")) +
                         Utility.and(Utility.defaulted("include_javascript", Utility.UrlEncode(include_javascript ? "yes" : "no"), ""))
                     );
            }
        };

        /////////////////////////////////////////////////////
        // Parameters for the GetCryptoHTMLPage API call
        public class GetCryptoHTMLPageRequest
        {
            public String username;
            public String password;
            public int gateid;
            public bool include_javascript;

            public GetCryptoHTMLPageRequest()
            {
                Clear();
            }
            /// <summary>
            /// Takes the same four values, in the same order, as the
            /// GetCryptoTransactionHTMLRequest constructor.
            /// </summary>
            public GetCryptoHTMLPageRequest(String Username, String Password, int GateId, bool IncludeJavascript)
            {
                Clear();
                username = Username;
                password = Password;
                gateid = GateId;
                include_javascript = IncludeJavascript;
            }
            public void Clear()
            {
                username = "";
                password = "";
                gateid = 0;
                include_javascript = false;
            }
            /// <summary>
            /// Gives the same body as GetCryptoTransactionHTMLRequest.Serialize for the same
            /// values, so only the endpoint path tells the two calls apart.
            /// </summary>
            public String Serialize()
            {
                return Utility.parameters
                     (
                         Utility.required("username", Utility.UrlEncode(username ?? "")) +
                         Utility.and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), "")) +
                         Utility.and(Utility.defaulted("gateid", Utility.UrlEncode(gateid.ToString()), "")) +
                         Utility.and(Utility.defaulted("include_javascript", Utility.UrlEncode(include_javascript ? "yes" : "no"), ""))
                     );
            }
        };

        /////////////////////////////////////////////////////
        // Parameters for the GetCryptoTransactionStatus API call
        public class GetCryptoTransactionStatusRequest
        {
            public String username;
            public String password;
            public int gateid;

            public GetCryptoTransactionStatusRequest()
            {
                Clear();
            }
            /// <summary>
            /// This overload leaves gateid at 0, so the caller must set it before posting.
            /// </summary>
            public GetCryptoTransactionStatusRequest(String Username, String Password)
            {
                Clear();
                username = Username;
                password = Password;
            }
            public void Clear()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            /// <summary>
            /// Sends the same three pairs as GetCryptoTransactionRequest.
            /// </summary>
            public String Serialize()
            {
                return Utility.parameters
                     (
                         Utility.required("username", Utility.UrlEncode(username ?? "")) +
                         Utility.and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), "")) +
                         Utility.and(Utility.defaulted("gateid", Utility.UrlEncode(gateid.ToString()), ""))
                     );
            }
        };

        /////////////////////////////////////////////////////
        // Parameters for the GetCryptoCurrencies API call
        public class GetCryptoCurrenciesRequest
        {
            public String username;
            public String password;
            /// <summary>
            /// clientid and siteid are posted as text even when they are 0.
            /// </summary>
            public int clientid;
            public int siteid;

            public GetCryptoCurrenciesRequest()
            {
                Clear();
            }
            /// <summary>
            /// Clear runs first, then all four values are assigned.
            /// </summary>
            public GetCryptoCurrenciesRequest(String Username, String Password, int ClientID, int SiteID)
            {
                Clear();

                username = Username;
                password = Password;
                clientid = ClientID;
                siteid = SiteID;
            }
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
            }
            public String Serialize()
            {
                // Sends the credentials first, then the two ints as text, each through defaulted
                // with an empty default.
                return Utility.parameters
                     (
                         Utility.required("username", Utility.UrlEncode(username ?? "")) +
                         Utility.and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), "")) +
                         Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString () ?? ""), "")) +
                         Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString () ?? ""), ""))
                     );
            }
        };

		/////////////////////////////////////////////////////
		/// Parameters for the SendCryptoWallet API call
		public class SendCryptoWalletRequest {
			public String username;
			public String password;
			public int gateid;
			/// <summary>
			/// The three send_ fields in this class are strings that Serialize passes through
			/// Utility.yesno, instead of posting them as written.
			/// </summary>
			public String send_wallet_sms;
			public String phone;
			public String send_wallet_email;
			public String email;
			public String send_cc;
			/// <summary>
			/// Posted under the key cc_email, not ccemail.
			/// </summary>
			public String ccemail;

			public SendCryptoWalletRequest() {
				Clear();
			}
			/// <summary>
			/// Leaves gateid at 0 and every send flag and address empty.
			/// </summary>
			public SendCryptoWalletRequest(String Username, String Password) {
				Clear();
				username = Username;
				password = Password;
			}
			/// <summary>
			/// The parameter order differs from the field order. Send_SMS fills send_wallet_sms,
			/// Send_Email fills send_wallet_email, Send_CC fills send_cc and CCEmail fills ccemail.
			/// </summary>
			public SendCryptoWalletRequest(String Username, String Password, int GateId, String Send_SMS, String Phone, String Send_Email, String Email, String Send_CC, String CCEmail) {
				Clear();
				username = Username;
				password = Password;
				gateid = GateId;
				send_wallet_sms = Send_SMS;
				phone = Phone;
				send_wallet_email = Send_Email;
				email = Email;
				send_cc = Send_CC;
				ccemail = CCEmail;
			}
			/// <summary>
			/// Sets the send flags to "", where ProcessCryptoTransactionRequest uses "no".
			/// Serialize hands these flags to yesno either way.
			/// </summary>
			public void Clear() {
				username = "";
				password = "";
				gateid = 0;
				send_wallet_sms = "";
				phone = "";
				send_wallet_email = "";
				email = "";
				send_cc = "";
				ccemail = "";
			}
			/// <summary>
			/// Posts the three send flags and gateid through required, and email, phone and
			/// cc_email through defaulted with an empty default. gateid is posted as text, as "0"
			/// when unset.
			/// </summary>
			public String Serialize() {
				return Utility.parameters
					 ( 
						 Utility.required("username", Utility.UrlEncode(username)) +
						 Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
						 Utility.and(Utility.required("send_wallet_email", Utility.UrlEncode(Utility.yesno(send_wallet_email)))) +
						 Utility.and(Utility.required("send_wallet_sms", Utility.UrlEncode(Utility.yesno(send_wallet_sms)))) +
						 Utility.and(Utility.required("send_cc", Utility.UrlEncode(Utility.yesno(send_cc)))) +
						 Utility.and(Utility.required("gateid", Utility.UrlEncode(gateid.ToString()))) +
						 Utility.and(Utility.defaulted("email", Utility.UrlEncode(email), "")) +
						 Utility.and(Utility.defaulted("phone", Utility.UrlEncode(phone), "")) +
						 Utility.and(Utility.defaulted("cc_email", Utility.UrlEncode(ccemail), ""))
					 );
			}
		};

        /////////////////////////////////////////////////////
        // Reply from the GetCryptoCurrencies API call
        public class GetCryptoCurrenciesReply
        {
            /// <summary>
            /// The calling method copies response, responsecode, description and responseurl from
            /// the HTTP reply. DeSerialize fills only currencies.
            /// </summary>
            public String response;
            public int responsecode;
            public String description;
            public String responseurl;
            /// <summary>
            /// Created in the constructor before Clear runs, because Clear calls currencies.Clear()
            /// and would fail on a null list.
            /// </summary>
            public List<CryptoCurrency> currencies;
            /// <summary>
            /// senddata and recvdata stay empty unless debug was on for the call.
            /// </summary>
            public String senddata;
            public String recvdata;
            /// <summary>
            /// Starts as true from Clear. Only the calling method's copy from the HTTP reply can
            /// make it false.
            /// </summary>
            public bool postfailed;
            public String postexception;

            public GetCryptoCurrenciesReply()
            {
                currencies = new List<CryptoCurrency>();
                Clear();
            }
            public void Clear()
            {
                response = "";
                responsecode = 0;
                description = "";
                responseurl = "";
                currencies.Clear();
                senddata = "";
                recvdata = "";
                postfailed = true;
                postexception = "";
            }
            /// <summary>
            /// First narrows the body to the content of the currencies element, then splits that
            /// content into single currency entries.
            /// </summary>
            public void DeSerialize(String xml)
            {
                DeserializeCurrencies(Utility.XMLExtract(xml, "currencies"));
            }
            /// <summary>
            /// Clears the list first, so a repeat call replaces the entries instead of appending to
            /// them. It searches an upper-cased copy so the closing tag matches in any letter case,
            /// and cuts the same number of characters from the original to keep its text and case.
            /// </summary>
            internal void DeserializeCurrencies(String xml)
            {
                currencies.Clear();

                // A null or empty currencies element leaves the list empty.
                if (!String.IsNullOrEmpty(xml))
                {
                    // Any exception ends parsing without being reported. Entries added before the
                    // exception stay in the list.
                    try
                    {
                        String upper = xml.ToUpper();
                        String working = xml;

                        // Each pass removes one entry from the front of both strings. The loop
                        // stops when no closing tag is left, and any text after the last one is
                        // ignored.
                        while (upper.Contains("</CURRENCY>"))
                        {
                            // Takes everything up to and including the first closing tag. For
                            // "<currency>BTC</currency><currency>ETH</currency>", the closing tag
                            // starts at index 13, so the chunk is the first 13 + 11 = 24
                            // characters, and both strings then begin at "<currency>ETH".
                            String currency = working.Substring(0, upper.IndexOf("</CURRENCY>") + "</CURRENCY>".Length);
                            // Both strings must shrink by the same length, or the indexes found in
                            // upper would no longer match positions in working.
                            upper = upper.Remove(0, currency.Length);
                            working = working.Remove(0, currency.Length);

                            // The chunk includes any text before the opening tag, such as
                            // whitespace between entries, and is passed whole to
                            // CryptoCurrency.DeSerialize.
                            CryptoCurrency eachcryptocurrency = new CryptoCurrency();
                            eachcryptocurrency.DeSerialize(currency);
                            currencies.Add(eachcryptocurrency);
                        }
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }
        }

        /////////////////////////////////////////////////////
        // Supporting classes for the GetCryptoCurrencies API call
        public class CryptoCurrency
        {
            public String crypto_currency;
            public String name;
            public bool alive;
            public int crypto_precision;
            public int fiat_precision;
            public int crypto_confirmations;

            public CryptoCurrency()
            {
                Clear();
            }
            public void Clear()
            {
                crypto_currency = "";
                name = "";
                alive = false;
                crypto_precision = 0;
                fiat_precision = 0;
                crypto_confirmations = 0;
            }
            /// <summary>
            /// Reads each field from the tag of the same name in the chunk. alive goes through
            /// safe_str_to_bool with false as its fallback, and the three counts go through
            /// safe_str_to_int with 0.
            /// </summary>
            public void DeSerialize(String xml)
            {
                crypto_currency = Utility.XMLExtract(xml, "crypto_currency");
                name = Utility.XMLExtract(xml, "name");
                alive = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "alive"), false);
                crypto_precision = Utility.safe_str_to_int(Utility.XMLExtract(xml, "crypto_precision"), 0);
                fiat_precision = Utility.safe_str_to_int(Utility.XMLExtract(xml, "fiat_precision"), 0);
                crypto_confirmations = Utility.safe_str_to_int(Utility.XMLExtract(xml, "crypto_confirmations"), 0);
            }
        }

        /////////////////////////////////////////////////////
        // Base reply class for the ProcessCryptoTransaction and GetCryptoTransaction API calls
        public class BaseCryptoTransactionReply
        {
            /// <summary>
            /// The calling method fills the first four fields and the last four fields from the
            /// HTTP reply. DeSerialize fills everything in between.
            /// </summary>
            public String response;
            public int responsecode;
            public String description;
            public String responseurl;
            /// <summary>
            /// The calling method sets this to "E" when the post reports ERROR and the body has no
            /// gateid. Otherwise it holds whatever the body's approved tag contains.
            /// </summary>
            public String approved;
            /// <summary>
            /// A string here, holding the raw tag text, even though the requests carry gateid as an
            /// int.
            /// </summary>
            public String gateid;
            public String bankid;
            public String invoiceno;
            public String firstname;
            public String lastname;
            public String cardtype;
            public String processor;
            public String amount;
            public String fiat_currency;
            public String transaction_status;
            public String blockchain_status;
            public String txid;
            public String crypto_currency;
            public String exchange_rate;
            public String crypto_amount;
            public String crypto_amount_received;
            public String wallet_address;
            public String lightning_invoice;
            public String cash_address;
            public String x_address;
            public String destination_tag;
            public String start_timestamp;
            public String expires_timestamp;
            public String label;
            public String message;
            public String uri;
            public String senddata;
            public String recvdata;
            /// <summary>
            /// True from Clear until the calling method copies the post result over it.
            /// </summary>
            public bool postfailed;
            public String postexception;

            public BaseCryptoTransactionReply()
            {
                Clear();
            }
            public void Clear()
            {
                response = "";
                responsecode = 0;
                description = "";
                responseurl = "";
                approved = "";
                gateid = "";
                bankid = "";
                invoiceno = "";
                firstname = "";
                lastname = "";
                cardtype = "";
                processor = "";
                amount = "";
                fiat_currency = "";
                transaction_status = "";
                blockchain_status = "";
                txid = "";
                crypto_currency = "";
                exchange_rate = "";
                crypto_amount = "";
                crypto_amount_received = "";
                wallet_address = "";
                lightning_invoice = "";
                cash_address = "";
                x_address = "";
                destination_tag = "";
                start_timestamp = "";
                expires_timestamp = "";
                label = "";
                message = "";
                uri = "";
                senddata = "";
                recvdata = "";
                postfailed = true;
                postexception = "";
            }
            /// <summary>
            /// Fills only the transaction fields, each from the tag of the same name. It leaves
            /// response, responsecode, description, responseurl and the debug and post fields
            /// unchanged. The same parse serves ProcessCryptoTransactionReply and
            /// GetCryptoTransactionReply, which add nothing to this class.
            /// </summary>
            public void DeSerialize(String xml)
            {
                approved = Utility.XMLExtract(xml, "approved");
                gateid = Utility.XMLExtract(xml, "gateid");
                bankid = Utility.XMLExtract(xml, "bankid");
                invoiceno = Utility.XMLExtract(xml, "invoiceno");
                firstname = Utility.XMLExtract(xml, "firstname");
                lastname = Utility.XMLExtract(xml, "lastname");
                cardtype = Utility.XMLExtract(xml, "cardtype");
                processor = Utility.XMLExtract(xml, "processor");
                amount = Utility.XMLExtract(xml, "amount");
                fiat_currency = Utility.XMLExtract(xml, "fiat_currency");
                transaction_status = Utility.XMLExtract(xml, "transaction_status");
                blockchain_status = Utility.XMLExtract(xml, "blockchain_status");
                txid = Utility.XMLExtract(xml, "txid");
                crypto_currency = Utility.XMLExtract(xml, "crypto_currency");
                exchange_rate = Utility.XMLExtract(xml, "exchange_rate");
                crypto_amount = Utility.XMLExtract(xml, "crypto_amount");
                crypto_amount_received = Utility.XMLExtract(xml, "crypto_amount_received");
                wallet_address = Utility.XMLExtract(xml, "wallet_address");
                lightning_invoice = Utility.XMLExtract(xml, "lightning_invoice");
                cash_address = Utility.XMLExtract(xml, "cash_address");
                x_address = Utility.XMLExtract(xml, "x_address");
                destination_tag = Utility.XMLExtract(xml, "destination_tag");
                start_timestamp = Utility.XMLExtract(xml, "start_timestamp");
                expires_timestamp = Utility.XMLExtract(xml, "expires_timestamp");
                label = Utility.XMLExtract(xml, "label");
                message = Utility.XMLExtract(xml, "message");
                uri = Utility.XMLExtract(xml, "uri");
            }
        }

        /////////////////////////////////////////////////////
        /// Reply from the ProcessCryptoTransaction API call
        public class ProcessCryptoTransactionReply : BaseCryptoTransactionReply
        {
        }

        /////////////////////////////////////////////////////
        /// Reply from the GetCryptoTransaction API call
        public class GetCryptoTransactionReply : BaseCryptoTransactionReply
        {
        }

        /////////////////////////////////////////////////////
        /// Reply from the GetCryptoHTMLPage API call
        public class GetCryptoHTMLPageReply
        {
            /// <summary>
            /// Holds the datablock returned by the text post helper, with no parsing.
            /// </summary>
            public String html;
            /// <summary>
            /// The synchronous call copies these whether or not debug is on.
            /// </summary>
            public String senddata;
            public String recvdata;

            public GetCryptoHTMLPageReply()
            {
                Clear();
            }
            public void Clear()
            {
                html = "";
                senddata = "";
                recvdata = "";
            }
        }

        /////////////////////////////////////////////////////
        /// Reply from the GetCryptoTransactionHTML API call
        public class GetCryptoTransactionHTMLReply
        {
            /// <summary>
            /// Filled the same way as GetCryptoHTMLPageReply.html, but by GetCryptoTransactionHTML.
            /// </summary>
            public String html;
            public String senddata;
            public String recvdata;

            public GetCryptoTransactionHTMLReply()
            {
                Clear();
            }
            public void Clear()
            {
                html = "";
                senddata = "";
                recvdata = "";
            }
        }

        /////////////////////////////////////////////////////
        /// Reply from the GetCryptoTransactionStatus API call
        public class GetCryptoTransactionStatusReply
        {
            /// <summary>
            /// As in the transaction reply, the calling method fills the first four fields and the
            /// last four from the HTTP reply. DeSerialize fills the rest.
            /// </summary>
            public String response;
            public int responsecode;
            public String description;
            public String responseurl;
            public String gateid;
            public String transactiondate;
            public String transtype;
            /// <summary>
            /// The calling method sets this to "E" when the post reports ERROR and the body has no
            /// gateid. In that case every other status field keeps its empty value from Clear.
            /// </summary>
            public String approved;
            public String cardtype;
            public String processor;
            public String siteid;
            public String proc_code;
            public String proc_response;
            public String reference;
            public String amount;
            public String surcharge;
            public String conveniencefee;
            public String salestax;
            public String clienttransref;
            public String requestingip;
            public String remoteip;
            public String clerkname;
            public String firstname;
            public String lastname;
            public String address;
            public String city;
            public String state;
            public String zip;
            public String country;
            public String phone;
            public String email;
            public String company;
            public String comment;
            public String transaction_status;
            public String blockchain_status;
            public String blockchain_find_time;
            public String txid;
            public String crypto_currency;
            public String exchange_rate;
            public String exchange_rate_currency;
            public String crypto_amount;
            public String crypto_amount_received;
            public String label;
            public String message;
            public String senddata;
            public String recvdata;
            public bool postfailed;
            public String postexception;

            public GetCryptoTransactionStatusReply()
            {
                Clear();
            }
            public void Clear()
            {
                response = "";
                responsecode = 0;
                description = "";
                responseurl = "";
                gateid = "";
                transactiondate = "";
                transtype = "";
                approved = "";
                cardtype = "";
                processor = "";
                siteid = "";
                proc_code = "";
                proc_response = "";
                reference = "";
                amount = "";
                surcharge = "";
                conveniencefee = "";
                salestax = "";
                clienttransref = "";
                requestingip = "";
                remoteip = "";
                clerkname = "";
                firstname = "";
                lastname = "";
                address = "";
                city = "";
                state = "";
                zip = "";
                country = "";
                phone = "";
                email = "";
                company = "";
                comment = "";
                transaction_status = "";
                blockchain_status = "";
                blockchain_find_time = "";
                txid = "";
                crypto_currency = "";
                exchange_rate = "";
                exchange_rate_currency = "";
                crypto_amount = "";
                crypto_amount_received = "";
                label = "";
                message = "";
                senddata = "";
                recvdata = "";
                postfailed = true;
                postexception = "";
            }
            /// <summary>
            /// Internal, so only the calling methods in this class fill it. Unlike
            /// BaseCryptoTransactionReply, it reads processor, fee, tax, IP and address details,
            /// and no wallet, invoice or uri fields.
            /// </summary>
            internal void DeSerialize(String xml)
            {
                gateid = Utility.XMLExtract(xml, "gateid");
                transactiondate = Utility.XMLExtract(xml, "transactiondate");
                transtype = Utility.XMLExtract(xml, "transtype");
                approved = Utility.XMLExtract(xml, "approved");
                cardtype = Utility.XMLExtract(xml, "cardtype");
                processor = Utility.XMLExtract(xml, "processor");
                siteid = Utility.XMLExtract(xml, "siteid");
                proc_code = Utility.XMLExtract(xml, "proc_code");
                proc_response = Utility.XMLExtract(xml, "proc_response");
                reference = Utility.XMLExtract(xml, "reference");
                amount = Utility.XMLExtract(xml, "amount");
                surcharge = Utility.XMLExtract(xml, "surcharge");
                conveniencefee = Utility.XMLExtract(xml, "conveniencefee");
                salestax = Utility.XMLExtract(xml, "salestax");
                clienttransref = Utility.XMLExtract(xml, "clienttransref");
                requestingip = Utility.XMLExtract(xml, "requestingip");
                remoteip = Utility.XMLExtract(xml, "remoteip");
                clerkname = Utility.XMLExtract(xml, "clerkname");
                firstname = Utility.XMLExtract(xml, "firstname");
                lastname = Utility.XMLExtract(xml, "lastname");
                address = Utility.XMLExtract(xml, "address");
                city = Utility.XMLExtract(xml, "city");
                state = Utility.XMLExtract(xml, "state");
                zip = Utility.XMLExtract(xml, "zip");
                country = Utility.XMLExtract(xml, "country");
                phone = Utility.XMLExtract(xml, "phone");
                email = Utility.XMLExtract(xml, "email");
                company = Utility.XMLExtract(xml, "company");
                comment = Utility.XMLExtract(xml, "comment");
                transaction_status = Utility.XMLExtract(xml, "transaction_status");
                blockchain_status = Utility.XMLExtract(xml, "blockchain_status");
                blockchain_find_time = Utility.XMLExtract(xml, "blockchain_find_time");
                txid = Utility.XMLExtract(xml, "txid");
                crypto_currency = Utility.XMLExtract(xml, "crypto_currency");
                exchange_rate = Utility.XMLExtract(xml, "exchange_rate");
                exchange_rate_currency = Utility.XMLExtract(xml, "exchange_rate_currency");
                crypto_amount = Utility.XMLExtract(xml, "crypto_amount");
                crypto_amount_received = Utility.XMLExtract(xml, "crypto_amount_received");
                label = Utility.XMLExtract(xml, "label");
                message = Utility.XMLExtract(xml, "message");
            }
        }


		/////////////////////////////////////////////////////
		/// Reply from the SendCryptoWallet API call
		public class SendCryptoWalletReply {
			public String response;
			public int responsecode;
			public String description;
			public String responseurl;
			/// <summary>
			/// All three objects are created in the constructor before Clear, which calls Clear on
			/// each of them. They are therefore never null, even when the post failed or parsing
			/// was skipped.
			/// </summary>
			public SendCryptoWalletDeliveryResultReply email_result;
			public SendCryptoWalletDeliveryResultReply cc_result;
			public SendCryptoWalletDeliveryResultReply sms_result;
			public String senddata;
			public String recvdata;
			public bool postfailed;
			public String postexception;

			public SendCryptoWalletReply() {
				email_result = new SendCryptoWalletDeliveryResultReply();
				cc_result = new SendCryptoWalletDeliveryResultReply();
				sms_result = new SendCryptoWalletDeliveryResultReply();
				Clear();
			}
			/// <summary>
			/// Clears the three result objects in place instead of replacing them, so any
			/// references a caller holds to them stay attached to this reply.
			/// </summary>
			public void Clear() {
				response = "";
				responsecode = 0;
				description = "";
				responseurl = "";
				email_result.Clear();
				cc_result.Clear();
				sms_result.Clear();
				senddata = "";
				recvdata = "";
				postfailed = true;
				postexception = "";
			}
			/// <summary>
			/// Parses each result from the content of its own element. The status and info tags are
			/// looked up only inside that element, so one result cannot pick up another's values.
			/// </summary>
			internal void DeSerialize(String xml) {
				string e = Utility.XMLExtract(xml, "email_result");
				email_result.DeSerialize(e);
				string c = Utility.XMLExtract(xml, "cc_result");
                cc_result.DeSerialize(c);
                string s = Utility.XMLExtract(xml, "sms_result");
                sms_result.DeSerialize(s);
            }
		}

		/////////////////////////////////////////////////////
		/// Supporting class for the SendCryptoWallet API call
		public class SendCryptoWalletDeliveryResultReply {
			public String status;
			public String info;

			public SendCryptoWalletDeliveryResultReply() {
				Clear();
			}
            public void Clear()
            {
				status = "";
				info = "";
			}
			/// <summary>
			/// Reads status and info from the chunk that SendCryptoWalletReply.DeSerialize passes
			/// in.
			/// </summary>
			public void DeSerialize(String xml) {
				status = Utility.XMLExtract(xml, "status");
				info = Utility.XMLExtract(xml, "info");
			}
		}

		/////////////////////////////////////////////////////
		// Calling methods for the Crypto API

		/////////////////////////////////////////////////////
		// Make a ProcessCryptoTransaction API call
		public ProcessCryptoTransactionReply ProcessCryptoTransaction(ProcessCryptoTransactionRequest request, int timeout = 90)
        {
            // A fresh reply starts from Clear, so postfailed is true and every string is empty
            // until the values below are copied in.
            var reply = new ProcessCryptoTransactionReply();
            // transURL is read through the property on every call, so a change to Parent takes
            // effect on the next request.
            var url = transURL + ProcessCryptoTransactionBaseUrl;
            var postdata = request.Serialize();
            // Only 0 is replaced, and with 60 rather than the default 90. Negative values are
            // passed through to HttpPost unchanged.
            if (timeout == 0)  { timeout = 60; }
            // Blocks until the post returns. The proxy settings are read from Parent at this
            // point.
            var httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                // Only return these if debug is on
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            // responsecode arrives as text, and 0 is the fallback passed to safe_str_to_int.
            reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            // Overwrites the true that Clear set with the helper's own result.
            reply.postfailed = httpreply.postfailed;
            reply.postexception = httpreply.postexception;
            // The reply counts as failed only when response reads ERROR, ignoring case and
            // surrounding spaces, and the body has no gateid. For example, " error " with an empty
            // body sets approved to "E" and parses nothing. An ERROR reply that carries a gateid
            // still goes to DeSerialize, so its transaction fields are kept.
            if ((httpreply.response.Trim().ToUpper() == "ERROR" ) && (Utility.XMLExtract(httpreply.recvdata, "gateid") == ""))
            {
                // HTTP Error               
                reply.approved = "E";
            }
            else
            {
                // Extract results
                reply.DeSerialize(httpreply.recvdata);
            }

            return reply;
		}
		// ASYNC version
		public async Task<ProcessCryptoTransactionReply> ProcessCryptoTransactionAsync(ProcessCryptoTransactionRequest request, int timeout = 90) {
			// Follows the same steps as ProcessCryptoTransaction, but awaits HttpPostAsync instead
			// of blocking.
			var reply = new ProcessCryptoTransactionReply();
			var url = transURL + ProcessCryptoTransactionBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			if (debug) {
				// Only return these if debug is on
				reply.senddata = httpreply.senddata;
				reply.recvdata = httpreply.recvdata;
			}
			reply.response = httpreply.response;
			reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
			reply.description = httpreply.description;
			reply.responseurl = httpreply.responseurl;
			reply.postfailed = httpreply.postfailed;
			reply.postexception = httpreply.postexception;
			// Uses the same error test as the synchronous version, so any change here should be
			// made in both places.
			if ((httpreply.response.Trim().ToUpper() == "ERROR") && (Utility.XMLExtract(httpreply.recvdata, "gateid") == "")) {
				// HTTP Error               
				reply.approved = "E";
			}
			else {
				// Extract results
				reply.DeSerialize(httpreply.recvdata);
			}

			return reply;
		}

		/////////////////////////////////////////////////////
		// Make a GetCryptoTransaction API call
		public GetCryptoTransactionReply GetCryptoTransaction(GetCryptoTransactionRequest request, int timeout = 90)
        {
            // Posts to transURL, like ProcessCryptoTransaction, and fills its reply through the
            // same base-class DeSerialize.
            var reply = new GetCryptoTransactionReply();
            var url = transURL + GetCryptoTransactionBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            var httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                // Only return these if debug is on
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.postfailed = httpreply.postfailed;
            reply.postexception = httpreply.postexception;
            // On this path only approved is set. Every other transaction field keeps its empty
            // value from Clear.
            if ((httpreply.response.Trim().ToUpper() == "ERROR") && (Utility.XMLExtract(httpreply.recvdata, "gateid") == ""))
            {
                // HTTP Error                
                reply.approved = "E";
            }
            else
            {
                // Extract results
                reply.DeSerialize(httpreply.recvdata);
            }

            return reply;
		}
		// ASYNC version
		public async Task<GetCryptoTransactionReply> GetCryptoTransactionAsync(GetCryptoTransactionRequest request, int timeout = 90) {
			// The asynchronous form of GetCryptoTransaction, with identical reply handling after
			// the await.
			var reply = new GetCryptoTransactionReply();
			var url = transURL + GetCryptoTransactionBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			if (debug) {
				// Only return these if debug is on
				reply.senddata = httpreply.senddata;
				reply.recvdata = httpreply.recvdata;
			}
			reply.response = httpreply.response;
			reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
			reply.description = httpreply.description;
			reply.responseurl = httpreply.responseurl;
			reply.postfailed = httpreply.postfailed;
			reply.postexception = httpreply.postexception;
			if ((httpreply.response.Trim().ToUpper() == "ERROR") && (Utility.XMLExtract(httpreply.recvdata, "gateid") == "")) {
				// HTTP Error                
				reply.approved = "E";
			}
			else {
				// Extract results
				reply.DeSerialize(httpreply.recvdata);
			}

			return reply;
		}


		/////////////////////////////////////////////////////
		// Make a GetCryptoTransactionHTML API call
		public GetCryptoTransactionHTMLReply GetCryptoTransactionHTML(GetCryptoTransactionHTMLRequest request, int timeout = 60)
        {
            var reply = new GetCryptoTransactionHTMLReply();
            // The HTML calls are posted to statsURL, not transURL.
            var url = statsURL + GetCryptoTransactionHTMLBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            // HttpPostText returns the body as datablock. With no response field to test, the
            // reply is filled in every case.
            var httpreply = Utility.HttpPostText(url, postdata, timeout, Proxy, UsePreconfigProxy);
            reply.html = httpreply.datablock;
            // senddata and recvdata are copied here without checking debug.
            reply.senddata = httpreply.senddata;
            reply.recvdata = httpreply.recvdata;
            return reply;
		}
		// ASYNC version
		public async Task<GetCryptoTransactionHTMLReply> GetCryptoTransactionHTMLAsync(GetCryptoTransactionHTMLRequest request, int timeout = 60) {
			var reply = new GetCryptoTransactionHTMLReply();
			var url = statsURL + GetCryptoTransactionHTMLBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReplyText httpreply = await Utility.HttpPostTextAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			// Only html is copied, so senddata and recvdata stay empty in the asynchronous reply.
			reply.html = httpreply.datablock;
			return reply;
		}

		/////////////////////////////////////////////////////
		// Make a GetCryptoHTMLPage API call
		public GetCryptoHTMLPageReply GetCryptoHTMLPage(GetCryptoHTMLPageRequest request, int timeout = 60)
        {
            // Follows the same flow as GetCryptoTransactionHTML, posted to the page path.
            var reply = new GetCryptoHTMLPageReply();
            var url = statsURL + GetCryptoHTMLPageBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            var httpreply = Utility.HttpPostText(url, postdata, timeout, Proxy, UsePreconfigProxy);
            reply.html = httpreply.datablock;
            reply.senddata = httpreply.senddata;
            reply.recvdata = httpreply.recvdata;

            return reply;
		}
		// ASYNC version
		public async Task<GetCryptoHTMLPageReply> GetCryptoHTMLPageAsync(GetCryptoHTMLPageRequest request, int timeout = 60) {
			var reply = new GetCryptoHTMLPageReply();
			var url = statsURL + GetCryptoHTMLPageBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReplyText httpreply = await Utility.HttpPostTextAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			// As in the asynchronous transaction HTML call, senddata and recvdata are not copied.
			reply.html = httpreply.datablock;
			return reply;
		}

		/////////////////////////////////////////////////////
		// Make a GetCryptoTransactionStatus API call
		public GetCryptoTransactionStatusReply GetCryptoTransactionStatus(GetCryptoTransactionStatusRequest request, int timeout = 90)
        {
            // Posted to transURL with the status path, even though that path sits under /soft/
            // like the HTML paths.
            var reply = new GetCryptoTransactionStatusReply();
            var url = transURL + GetCryptoTransactionStatusBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            var httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                // Only return these if debug is on
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.postfailed = httpreply.postfailed;
            reply.postexception = httpreply.postexception;
            // A failed post with no gateid sets approved to "E" and skips DeSerialize, leaving
            // every status field empty.
            if ((httpreply.response.Trim().ToUpper() == "ERROR") && (Utility.XMLExtract(httpreply.recvdata, "gateid") == ""))
            {
                // HTTP Error                
                reply.approved = "E";
            }
            else
            {
                // Extract results
                reply.DeSerialize(httpreply.recvdata);
            }

            return reply;
		}
		// ASYNC version
		public async Task<GetCryptoTransactionStatusReply> GetCryptoTransactionStatusAsync(GetCryptoTransactionStatusRequest request, int timeout = 90) {
			// The asynchronous form of GetCryptoTransactionStatus, with the same error test after
			// the await.
			var reply = new GetCryptoTransactionStatusReply();
			var url = transURL + GetCryptoTransactionStatusBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			if (debug) {
				// Only return these if debug is on
				reply.senddata = httpreply.senddata;
				reply.recvdata = httpreply.recvdata;
			}
			reply.response = httpreply.response;
			reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
			reply.description = httpreply.description;
			reply.responseurl = httpreply.responseurl;
			reply.postfailed = httpreply.postfailed;
			reply.postexception = httpreply.postexception;
			if ((httpreply.response.Trim().ToUpper() == "ERROR") && (Utility.XMLExtract(httpreply.recvdata, "gateid") == "")) {
				// HTTP Error                
				reply.approved = "E";
			}
			else {
				// Extract results
				reply.DeSerialize(httpreply.recvdata);
			}

			return reply;
		}


		/////////////////////////////////////////////////////
		/// Make a SendCryptoWallet API call
		public SendCryptoWalletReply SendCryptoWallet(SendCryptoWalletRequest request, int timeout = 90)
        {
            // Follows the same flow as the other XML calls, but the error test below is different.
            var reply = new SendCryptoWalletReply();
            var url = transURL + SendCryptoWalletBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            var httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                // Only return these if debug is on
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.postfailed = httpreply.postfailed;
            reply.postexception = httpreply.postexception;
            // Any ERROR response skips parsing, even when a body is present. The three delivery
            // results then keep the empty status and info from Clear. No approved field marks the
            // error, so callers check response or postfailed instead.
            if (httpreply.response.Trim().ToUpper() != "ERROR" )
            {
                // Extract results
                reply.DeSerialize(httpreply.recvdata);
            }

            return reply;
		}
		// ASYNC version
		public async Task<SendCryptoWalletReply> SendCryptoWalletAsync(SendCryptoWalletRequest request, int timeout = 90) {
			// The asynchronous form of SendCryptoWallet, with the same ERROR-only test.
			var reply = new SendCryptoWalletReply();
			var url = transURL + SendCryptoWalletBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			if (debug) {
				// Only return these if debug is on
				reply.senddata = httpreply.senddata;
				reply.recvdata = httpreply.recvdata;
			}
			reply.response = httpreply.response;
			reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
			reply.description = httpreply.description;
			reply.responseurl = httpreply.responseurl;
			reply.postfailed = httpreply.postfailed;
			reply.postexception = httpreply.postexception;
			if (httpreply.response.Trim().ToUpper() != "ERROR") {
				// Extract results
				reply.DeSerialize(httpreply.recvdata);
			}

			return reply;
		}


		/////////////////////////////////////////////////////
		// Make a GetCryptoCurrencies API call
		public GetCryptoCurrenciesReply GetCryptoCurrencies(GetCryptoCurrenciesRequest request, int timeout = 90)
        {
            // Posted to transURL, unlike the HTML calls.
            var reply = new GetCryptoCurrenciesReply();
            var url = transURL + GetCryptoCurrenciesBaseUrl;
            var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            var httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                // Only return these if debug is on
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.postfailed = httpreply.postfailed;
            reply.postexception = httpreply.postexception;
            // On ERROR the currencies list stays empty. A caller can tell a skipped parse from an
            // empty result only through response.
            if (httpreply.response.Trim().ToUpper() != "ERROR")
            {
                // Extract results
                reply.DeSerialize(httpreply.recvdata);
            }

            return reply;
		}
		// ASYNC version
		public async Task<GetCryptoCurrenciesReply> GetCryptoCurrenciesAsync(GetCryptoCurrenciesRequest request, int timeout = 90) {
			// The asynchronous form of GetCryptoCurrencies, with the same handling after the
			// await.
			var reply = new GetCryptoCurrenciesReply();
			var url = transURL + GetCryptoCurrenciesBaseUrl;
			var postdata = request.Serialize();
            if (timeout == 0) { timeout = 60; }
            HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
			if (debug) {
				// Only return these if debug is on
				reply.senddata = httpreply.senddata;
				reply.recvdata = httpreply.recvdata;
			}
			reply.response = httpreply.response;
			reply.responsecode = Utility.safe_str_to_int(httpreply.responsecode, 0);
			reply.description = httpreply.description;
			reply.responseurl = httpreply.responseurl;
			reply.postfailed = httpreply.postfailed;
			reply.postexception = httpreply.postexception;
			if (httpreply.response.Trim().ToUpper() != "ERROR") {
				// Extract results
				reply.DeSerialize(httpreply.recvdata);
			}

			return reply;
		}


		/////////////////////////////////////////////////////
		/////////////////////////////////////////////////////
	};
};
