/*
 * Builds and reads launch URIs in the x-callback-url style, to hand transaction data to an app and
 * to take apart the URIs that come back. The two Transaction builders put a ProcessTransaction URI
 * together from the escaped x-source and x-success values, then the serialized config, then the
 * serialized request. The nested TransactionRequest, TransactionReply and TransactionConfig
 * classes move their string properties to and from query text through Utility.ReflectGet and
 * ReflectSet, and they use ParseQueryString to split an incoming URI. The static string helpers
 * pull out the scheme, the last path segment or an encodedLaunchUri parameter. xCallBackUrl
 * combines them to split an incoming URI into its protocol, action, query pairs, x-source and
 * x-success.
 */
using System;
using System.Collections.Generic;

namespace TaldeTo
{
    public class Launch
    {
        /// <summary>
        /// Pass in the full URI being launched.
        /// </summary>
        public static string GetEncodedLaunchUriValue(string uriString)
        {
            string query = "";
            string[] tokens;

            // Only the text after the first '?' is searched, and a string with no '?' is treated
            // as a bare query.
            if (uriString.Contains("?"))
                query = uriString.Substring(uriString.IndexOf('?') + 1);
            else
                query = uriString;

            tokens = query.Split('&');

            foreach (string token in tokens)
            {
                // Tokens without '=' are skipped, and the key comparison is exact and
                // case-sensitive.
                if (token.Contains("="))
                {
                    string[] pair = token.Split('=');

                    if (pair[0] == "encodedLaunchUri")
                    {
                        if (pair.GetUpperBound(0) > 0)
                            return Uri.UnescapeDataString(pair[1]);
                        else
                            return "";
                    }
                }
            }

            // When no encodedLaunchUri key is found, the query text comes back still escaped. This
            // is not the original string and not an empty one.
            return query;
        }

        public static string GetURIProtocol(string uriString)
        {
            string sProtocol = uriString;
            // Strips the 27-character "/Protocol?encodedLaunchUri=" prefix and unescapes the
            // wrapped URI behind it, as GetEncodedLaunchUriValue does, so its scheme can be read.
            // The test is strictly greater than 27, so a string made of the prefix alone is left
            // as is.
            if (sProtocol.Length > 27)
                if (sProtocol.Substring(0, 27) == "/Protocol?encodedLaunchUri=")
                    sProtocol = Uri.UnescapeDataString(sProtocol.Substring(27));

            if (sProtocol.Contains(":"))
            {
                int iPos = sProtocol.IndexOf(":");
                sProtocol = sProtocol.Substring(0, iPos);
                return sProtocol;
            }
            else
                return "";
        }

        public static string GetURIAction(string uriString)
        {
            // Any string that holds "x-callback-url" anywhere is treated as a callback, and all
            // others give an empty action.
            if (uriString.Contains("x-callback-url"))
            {
                string sAction = string.Empty;
                string[] pathTokens = new string[0];

                //remainder will start after the ://
                int iPos = uriString.IndexOf("://") + 3;

                sAction = uriString.Substring(iPos);
                // The query is cut off first, so a '/' inside it does not split the path.
                iPos = sAction.IndexOf('?');
                if (iPos > 0)
                    sAction = sAction.Substring(0, iPos);

                pathTokens = sAction.Split('/');
                sAction = pathTokens[pathTokens.GetUpperBound(0)];

                return sAction;
            }
            else
                return "";
        }

        private static Dictionary<string, string> ParseQueryString(string uri)
        {
            // With no '?', IndexOf returns -1, so the whole string is taken as the query.
            // xCallBackUrl relies on this when it passes text it has already cut after the '?'.
            int iPos = uri.IndexOf('?') + 1;
            string query = uri.Substring(iPos);
            string[] tokens = query.Split('&');
            // A repeated key keeps its last value. An empty query yields one entry whose key is
            // empty.
            Dictionary<string, string> result = new Dictionary<string, string>(tokens.Length);

            foreach (string s in tokens)
            {
                // Keys and values are both unescaped, and a token with no '=' maps its key to an
                // empty value.
                string[] pair = s.Split('=');
                if (pair.Length == 1)
                    result[Uri.UnescapeDataString(pair[0])] = "";
                else
                    result[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1]);
            }

            return result;
        }

        public static Uri TransactionWithTaldeToApp(string xsource, string xsuccess, TransactionConfig config, TransactionRequest request)
        {
            string Q = "";
            // Only x-source and x-success are escaped here. The serialized config and request text
            // is appended just as Serialize returns it, so that text has to be valid query text
            // already for the Uri constructor to accept it.
            Q = "app.taldeto.com://x-callback-url/ProcessTransaction";

            Q += "?";
            Q += "x-source=" + Uri.EscapeDataString(xsource);
            Q += "&x-success=" + Uri.EscapeDataString(xsuccess);

            string serialized;
            // Config parameters go before request parameters. A null object or an empty
            // serialization adds nothing, so no stray '&' is left behind.
            if (config != null)
            {
                serialized = config.Serialize();
                if (serialized != "")
                    Q += "&" + serialized;
            }
            if (request != null)
            {
                serialized = request.Serialize();
                if (serialized != "")
                    Q += "&" + serialized;
            }

            return new Uri(Q);
        }


        /// <summary>
        /// Same layout as TransactionWithTaldeToApp, but it uses the hyphenated scheme
        /// "app-taldeto-com".
        /// </summary>
        public static Uri TransactionWithTaldeToAppWin8(string xsource, string xsuccess, TransactionConfig config, TransactionRequest request)
        {
            string Q = "";
            Q = "app-taldeto-com://x-callback-url/ProcessTransaction";

            Q += "?";
            Q += "x-source=" + Uri.EscapeDataString(xsource);
            Q += "&x-success=" + Uri.EscapeDataString(xsuccess);

            // Parameters are appended in the same order and under the same empty checks as in
            // TransactionWithTaldeToApp, so only the scheme differs between the two results.
            string serialized;
            if (config != null)
            {
                serialized = config.Serialize();
                if (serialized != "")
                    Q += "&" + serialized;
            }
            if (request != null)
            {
                serialized = request.Serialize();
                if (serialized != "")
                    Q += "&" + serialized;
            }

            return new Uri(Q);
        }

        /// <summary>
        /// Carries the request values that the Transaction builders append after the config
        /// parameters, and Deserialize can fill it from an incoming URI.
        /// </summary>
        public class TransactionRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            public int clientid { get; set; }
            public int siteid { get; set; }
            public int priceid { get; set; }
            public string key { get; set; }
            public string transtype { get; set; }
            public string clienttransref { get; set; } // use this to pass in an invoice number
            public string amount { get; set; }
            public string gratuity { get; set; }
            public string cashback { get; set; }
            public string surcharge { get; set; }
            public string firstname { get; set; }
            public string lastname { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string country { get; set; }
            public string phone { get; set; }
            public string email { get; set; }
            public string corporatecard { get; set; }
            public string po { get; set; }
            public string salestax { get; set; }
            public string salestaxtype { get; set; }
            public string clerkname { get; set; }
            public string allow_partial { get; set; }
            public string allow_duplicates { get; set; }
            public string kiosk { get; set; }
            public string send_email { get; set; }
            public string send_cc { get; set; }
            public string send_sms { get; set; }
            public string cc_email { get; set; }

            /// <summary>
            /// Every string starts empty and every int starts at zero, so no property is null right
            /// after construction.
            /// </summary>
            public TransactionRequest()
            {
                username = "";
                clientid = 0;
                password = "";
                siteid = 0;
                priceid = 0;
                key = "";
                kiosk = "";
                firstname = "";
                lastname = "";
                address = "";
                city = "";
                state = "";
                zip = "";
                country = "";
                phone = "";
                email = "";
                corporatecard = "";

                transtype = "";
                amount = "";
                clienttransref = ""; // set this to an invoice number
                po = "";
                salestax = "";
                salestaxtype = "";
                cashback = "";
                surcharge = "";
                gratuity = "";
                allow_partial = "";
                allow_duplicates = "";
                clerkname = "";
                send_email = "";
                send_cc = "";
                send_sms = "";
                cc_email = "";
            }

            public void Deserialize(string uri)
            {
                // Deserialize takes a whole URI. ParseQueryString drops everything up to the first
                // '?' before the pairs reach Utility.ReflectSet.
                Utility.ReflectSet(this, ParseQueryString(uri));
            }

            public string Serialize()
            {
                return Utility.ReflectGet(this);
            }
        }

        /// <summary>
        /// Holds the values read back from a reply URI through Deserialize, all kept as strings.
        /// </summary>
        public class TransactionReply
        {
            public string response { get; set; }
            public string responsecode { get; set; }
            public string description { get; set; }
            public string responseurl { get; set; }
            public string authcode { get; set; }
            public string approved { get; set; }
            public string cvv2reply { get; set; }
            public string avsreply { get; set; }
            public string gateid { get; set; }
            public string bankid { get; set; }
            public string corporatecardindicator { get; set; }
            public string invoiceno { get; set; }
            public string firstname { get; set; }
            public string lastname { get; set; }
            public string cardtype { get; set; }
            public string last4 { get; set; }
            public string expmonth { get; set; }
            public string expyear { get; set; }
            public string processor_token { get; set; }
            public string approvedhsaamt { get; set; }
            public string approvedamt { get; set; }

            public string bal { get; set; }
            public string returncheckservicecharge { get; set; }
            public string keyed { get; set; }
            public string tip { get; set; }
            public string salestax { get; set; }
            public string cashback { get; set; }
            public string surcharge { get; set; }

            /// <summary>
            /// Unlike the other properties, response starts as "Unknown" and approved as "U". This
            /// lets these two be told apart from a value that was set to empty.
            /// </summary>
            public TransactionReply()
            {
                response = "Unknown";
                description = "";
                responseurl = "";
                responsecode = "";
                authcode = "";
                approved = "U"; //unknown
                cvv2reply = "";
                avsreply = "";
                gateid = "";
                bankid = "";
                corporatecardindicator = "";
                invoiceno = "";
                firstname = "";
                lastname = "";
                cardtype = "";
                last4 = "";
                expmonth = "";
                expyear = "";
                processor_token = "";
                approvedhsaamt = "";
                approvedamt = "";

                bal = "";
                returncheckservicecharge = "";
                keyed = "";
                tip = "";
                salestax = "";
                cashback = "";
                surcharge = "";
            }

            public string Serialize()
            {
                return Utility.ReflectGet(this);

            }
            public void Deserialize(string uri)
            {
                Utility.ReflectSet(this, ParseQueryString(uri));
            }
        }

        /// <summary>
        /// Carries the cfg_ settings, which the builders place ahead of the request values.
        /// </summary>
        public class TransactionConfig
        {
            public string cfg_debug { get; set; }
            public string cfg_minimumversion { get; set; }
            public string cfg_amounteditable { get; set; }
            public string cfg_invoiceeditable { get; set; }
            public string cfg_salestax { get; set; }
            public string cfg_tip { get; set; }
            public string cfg_signature { get; set; }
            public string cfg_receipt { get; set; }

            /// <summary>
            /// Defaults: cfg_debug and both editable flags are "0", the sales tax, tip, signature
            /// and receipt flags are "1", and the minimum version is "4.0".
            /// </summary>
            public TransactionConfig()
            {
                cfg_debug = "0";
                cfg_minimumversion = "4.0";
                cfg_amounteditable = "0";
                cfg_invoiceeditable = "0";
                cfg_salestax = "1";
                cfg_tip = "1";
                cfg_signature = "1";
                cfg_receipt = "1";
            }

            public void Deserialize(string uri)
            {
                Utility.ReflectSet(this, ParseQueryString(uri));
            }

            public string Serialize()
            {
                return Utility.ReflectGet(this);
            }
        }

        /// <summary>
        /// Splits an incoming callback URI into public fields at construction, and nothing updates
        /// them afterwards.
        /// </summary>
        public class xCallBackUrl
        {
            public string protocol;
            public string action;
            public string xSource;
            public string xSuccess;
            public Dictionary<string, string> queryString;

            public xCallBackUrl(string uriString)
            {
                // Protocol and action are read from the whole string, so the
                // "/Protocol?encodedLaunchUri=" unwrapping in GetURIProtocol affects only
                // protocol.
                protocol = GetURIProtocol(uriString);
                action = GetURIAction(uriString);

                xSource = "";
                xSuccess = "";
                // Without a '?', xSource and xSuccess stay empty and queryString stays an empty
                // dictionary rather than null.
                queryString = new Dictionary<string, string>();

                if (uriString.Contains("?"))
                {
                    uriString = uriString.Substring(uriString.IndexOf('?') + 1);

                    queryString = ParseQueryString(uriString);
                    // The lookups use the dictionary's default comparer, so they are exact and
                    // case-sensitive and match the key names the builders write.
                    if (queryString.ContainsKey("x-success"))
                        xSuccess = queryString["x-success"];

                    if (queryString.ContainsKey("x-source"))
                        xSource = queryString["x-source"];
                }
            }
        }
    }
}
