/*
 * Static helpers for a client that posts form-encoded or XML bodies over HTTP and reads back flat
 * XML or raw replies, plus string, XML and conversion utilities. Each post method sends the body
 * as UTF-8, and on success either pulls the response, responsecode, description and responseurl
 * tags out of the body with XMLExtract, returns the body as text, or decodes it into a Bitmap.
 * Error outcomes go into the same reply object through the FakeReply family, as "Error" with code
 * 2, and postfailed is set when the send itself throws. XMLEncode, xml and optionalxml build tag
 * text that XMLExtract, XMLExtractMulti and XMLExtractAll later read back, and the parameters,
 * and, required, optional and defaulted helpers build name=value query text. The safe_str_to_*
 * converters return a caller default instead of throwing, and ReflectGet, ReflectSet and
 * CopyFieldsTo move values between objects by property or field name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml.XPath;

namespace TaldeTo
{
    #region region_utility

    /// <summary>
    /// Holds no instance state. The only shared state it touches is
    /// ServicePointManager.SecurityProtocol, which every post method overwrites for the whole
    /// process before sending. It is static so that CopyFieldsTo can be an extension method.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// States of the XMLExtractAll scanner: none is between fields, starttag collects a tag
        /// name, body collects a value, probation follows a '&lt;' met inside a body, and endtag
        /// skips a closing tag's name until its '&gt;'.
        /// </summary>
        private enum parse_mode { none, starttag, body, probation, endtag };

        /// <summary>
        /// Returns "" for null and returns "", "na" and "n/a" unchanged; the match is
        /// case-sensitive, so "NA" takes the parse path. Any other text is parsed as a double and
        /// formatted with the current culture's currency pattern, so under a US culture "12.5"
        /// gives "$12.50".
        /// </summary>
        public static string FormatCurrency(string value)
        {
            if (value != null && value != "" && value != "na" && value != "n/a")
            {
                // Preset to formatted zero so that text which fails to parse, such as "abc", still
                // gives a currency string ("$0.00" under a US culture) and not the raw input.
                string result = string.Format("{0:C}", 0);
                double fresult;
                if (Double.TryParse(value, out fresult))
                    result = string.Format("{0:C}", fresult);
                return result;
            }
            else
                return value == null ? "" : value;
        }

        /// <summary>
        /// Sets response, description and responseurl on the given reply and fixes responsecode to
        /// the string "2", leaving senddata and recvdata as they were. Callers assign the returned
        /// reply back to their variable.
        /// </summary>
        public static HttpPostReply FakeReply(HttpPostReply reply, string _response, string _description, string url)
        {
            reply.response = _response;
            reply.responsecode = "2";
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }

        /// <summary>
        /// Same as FakeReply, but the code is a caller-chosen int; this file passes 0 with
        /// "Success" and 2 with "Error".
        /// </summary>
        public static HttpPostReplyText FakeReplyText(HttpPostReplyText reply, string _response, int code, string _description, string url)
        {
            reply.response = _response;
            reply.responsecode = code;
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }

        /// <summary>
        /// Image form of FakeReplyText; it sets the same four fields and leaves datablock alone.
        /// </summary>
        public static HttpPostReplyImage FakeReplyImage(HttpPostReplyImage reply, string _response, int code, string _description, string url)
        {
            reply.response = _response;
            reply.responsecode = code;
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }

        /// <summary>
        /// Synchronous form post. The timeout is in seconds. A 200 response has its XML tags copied
        /// into the reply; other outcomes become an "Error" reply. Only WebException is caught
        /// here, so other exceptions reach the caller.
        /// </summary>
        public static HttpPostReply HttpPost(string url, string postData, int timeout, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            // 0 means 30 seconds; any other value, including the default-less caller values, is
            // used as given.
            int mytimeout = timeout;
            if (mytimeout == 0)
                mytimeout = 30;

            HttpPostReply reply = new HttpPostReply();
            reply.senddata = postData;
            // This is process-wide: it changes the protocols for every later request in the
            // application, and the async methods set Tls12 alone, so whichever method ran last
            // decides.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            try
            {
                // A malformed url throws UriFormatException here, which is not a WebException, so
                // it leaves this method uncaught.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // usepreconfigproxy takes priority over proxy. When it is false, a null proxy
                // leaves the request with no proxy at all.
                if (usepreconfigproxy)
                    request.Proxy = WebRequest.GetSystemWebProxy();
                else
                    request.Proxy = proxy;
                request.Method = "POST";
                // Seconds to milliseconds, as HttpWebRequest.Timeout expects: 30 becomes 30000.
                request.Timeout = 1000 * mytimeout;
                request.ContentType = "application/x-www-form-urlencoded";
                // The length must be the UTF-8 byte count, not the character count, and must be
                // set before the request stream is opened. "a=é" is 3 characters but 4 bytes.
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(postData);

                byte[] bbpostData = System.Text.Encoding.UTF8.GetBytes(postData);
                // The request stream must be closed before GetResponse so the body is complete
                // when the response is requested.
                Stream sout = request.GetRequestStream();
                sout.Write(bbpostData, 0, bbpostData.Length);
                sout.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response != null)
                {
                    try
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream sin = response.GetResponseStream();
                            try
                            {
                                StreamReader sr = new StreamReader(sin);
                                try
                                {
                                    // The whole body is kept in recvdata, and each field below is
                                    // pulled from it separately, so a tag the server leaves out
                                    // becomes "".
                                    reply.recvdata = sr.ReadToEnd();
                                    // XMLExtract looks for the exact text "<RESPONSE>" in upper
                                    // case, so "<responseurl>" is not mistaken for "<response>";
                                    // the '>' must follow the name directly.
                                    reply.response = XMLExtract(reply.recvdata, "response");
                                    reply.responseurl = XMLExtract(reply.recvdata, "responseurl");
                                    reply.responsecode = XMLExtract(reply.recvdata, "responsecode");
                                    reply.description = XMLExtract(reply.recvdata, "description");
                                }
                                finally
                                {
                                    sr.Close();
                                }
                            }
                            finally
                            {
                                sin.Close();
                            }
                        }
                        else
                        {
                            // GetResponse throws WebException for 4xx and 5xx codes, so this
                            // branch only sees other non-200 codes, such as 204 or an unfollowed
                            // redirect.
                            reply = FakeReply(reply, "Error", "Http returned an error code of " + response.StatusCode.ToString(), url);
                        }
                    }
                    finally
                    {
                        response.Close();
                    }
                }
                else
                {
                    reply = FakeReply(reply, "Error", "Http returned a null response", url);
                }
            }
            catch (WebException wex)
            {
                // A WebException carries a response for an HTTP error such as 500, and then the
                // server's body becomes the description. Name resolution failures, refused
                // connections and timeouts carry none.
                if (wex.Response != null)
                {
                    Stream sin = ((HttpWebResponse)wex.Response).GetResponseStream();
                    StreamReader sr = new StreamReader(sin);
                    try
                    {
                        reply.recvdata = sr.ReadToEnd();
                        reply = FakeReply(reply, "Error", reply.recvdata, url);
                    }
                    finally
                    {
                        sr.Close();
                    }
                }
                else
                {
                    // The exception message is used as the description, with a fixed text when it
                    // is empty.
                    string error_message = wex.Message;
                    if (String.IsNullOrEmpty(error_message))
                        error_message = "Exception in Utility.HttpPost()";
                    reply = FakeReply(reply, "Error", error_message, url);
                }
                // postfailed is set only when sending threw. A non-200 reply from the branch above
                // has response "Error" but postfailed unset, so callers should check response as
                // well.
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            return reply;
        }

        /// <summary>
        /// Same flow as HttpPost, with the XML document as the body under the text/xml content type
        /// and "(xml)" in its error texts.
        /// </summary>
        public static HttpPostReply HttpPostXML(string url, string xml, int timeout, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            int mytimeout = timeout;
            if (mytimeout == 0)
                mytimeout = 30;

            HttpPostReply reply = new HttpPostReply();
            reply.senddata = xml;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (usepreconfigproxy)
                    request.Proxy = WebRequest.GetSystemWebProxy();
                else
                    request.Proxy = proxy;
                request.Method = "POST";
                request.Timeout = 1000 * mytimeout;
                // The XML is sent as UTF-8 bytes.
                request.ContentType = "text/xml";
                // Byte count again, for the same reason as in HttpPost.
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(xml);

                byte[] bbpostData = System.Text.Encoding.UTF8.GetBytes(xml);
                Stream sout = request.GetRequestStream();
                sout.Write(bbpostData, 0, bbpostData.Length);
                sout.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response != null)
                {
                    try
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            Stream sin = response.GetResponseStream();
                            try
                            {
                                StreamReader sr = new StreamReader(sin);
                                try
                                {
                                    reply.recvdata = sr.ReadToEnd();
                                    reply.response = XMLExtract(reply.recvdata, "response");
                                    reply.responseurl = XMLExtract(reply.recvdata, "responseurl");
                                    reply.responsecode = XMLExtract(reply.recvdata, "responsecode");
                                    reply.description = XMLExtract(reply.recvdata, "description");
                                }
                                finally
                                {
                                    sr.Close();
                                }
                            }
                            finally
                            {
                                sin.Close();
                            }
                        }
                        else
                        {
                            // As in HttpPost, only non-200 codes that GetResponse does not throw
                            // for reach this branch.
                            reply = FakeReply(reply, "Error", "Http (xml) returned an error code of " + response.StatusCode.ToString(), url);
                        }
                    }
                    finally
                    {
                        response.Close();
                    }
                }
                else
                {
                    reply = FakeReply(reply, "Error", "Http (xml) returned a null response", url);
                }
            }
            catch (WebException wex)
            {
                // An HTTP error response's body becomes the description; without a response the
                // exception message is used.
                if (wex.Response != null)
                {
                    Stream sin = ((HttpWebResponse)wex.Response).GetResponseStream();
                    StreamReader sr = new StreamReader(sin);
                    try
                    {
                        reply.recvdata = sr.ReadToEnd();
                        reply = FakeReply(reply, "Error", reply.recvdata, url);
                    }
                    finally
                    {
                        sr.Close();
                    }
                }
                else
                {
                    string error_message = wex.Message;
                    if (String.IsNullOrEmpty(error_message))
                        error_message = "Exception in Utility.HttpPostXML()";
                    reply = FakeReply(reply, "Error", error_message, url);
                }
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            return reply;
        }

        /// <summary>
        /// xml extractions
        /// </summary>
        public static List<string> XMLExtractMulti(string xml, string tagname)
        {
            // Returns each whole element, tags included, in document order, matching the tag name
            // without regard to case. For "<a>1</a><A>2</A>" and tag "a" it gives "<a>1</a>" and
            // "<A>2</A>". A null xml or tagname throws.
            List<string> s = new List<string>();
            // The open tag must be the bare name followed by '>', so an element with attributes,
            // such as <a x="1">, is not found.
            string open = "<" + tagname.ToUpper() + ">";
            string close = "</" + tagname.ToUpper() + ">";

            // Searching runs on the upper-case copy while the text is cut from the original; this
            // needs ToUpper to keep the string length so the indexes fit both.
            string string2compare = xml.ToUpper();
            string string2search = xml;
            int index1 = string2compare.IndexOf(open);
            while (index1 >= 0)
            {
                // The close is the first one after the open, so for nested same-name elements
                // "<a><a>x</a></a>" the result is "<a><a>x</a>".
                int index2 = string2compare.IndexOf(close, index1);
                // An open tag with no close ends the scan; matches already found are returned.
                if (index2 < 0)
                    break;
                string extraction = string2search.Substring(index1, (index2 + close.Length) - index1);
                s.Add(extraction);
                // The next search starts after the close tag just used, so the pieces never
                // overlap.
                index1 = string2compare.IndexOf(open, index2 + close.Length);
            }
            return s;
        }

        /// <summary>
        /// Reads the whole stream as text, detecting the encoding from a byte order mark and
        /// otherwise reading UTF-8. Any failure, including a null stream, is swallowed and gives
        /// "". Disposing the reader also disposes the stream passed in.
        /// </summary>
        public static string ReadResponseStream(Stream response)
        {
            string s = "";
            try
            {
                StreamReader sr = new StreamReader(response, true);
                s = sr.ReadToEnd();
                sr.Dispose();
            }
            catch { }
            return s;
        }

        /// <summary>
        /// Here a given proxy wins over usePreconfigProxy, which is the reverse of the synchronous
        /// post methods, where usepreconfigproxy is checked first.
        /// </summary>
        private static HttpClient GetHttpClient(IWebProxy proxy, bool usePreconfigProxy)
        {
            if (proxy != null)
                return new HttpClient(new HttpClientHandler() { Proxy = proxy });
            else if (usePreconfigProxy)
                return new HttpClient(new HttpClientHandler() { Proxy = WebRequest.GetSystemWebProxy() });
            else
                return new HttpClient(new HttpClientHandler());
        }

        /// <summary>
        /// Async form post that returns a new reply. Timeouts become "Request timeout", and every
        /// other exception becomes an "Error" reply with postfailed set. responseurl is set only on
        /// success.
        /// </summary>
        public static async Task<HttpPostReply> HttpPostAsync(string url, string postData, int timeout = 60, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            try
            {
                // A new client and handler are made for every call and disposed when it returns.
                using var client = GetHttpClient(proxy, usepreconfigproxy);
                // Process-wide, and TLS 1.2 only, unlike the synchronous methods, which also allow
                // 1.0 and 1.1.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                // The timeout is in seconds. As in the synchronous methods, 0 means 30 seconds.
                client.Timeout = new TimeSpan(0, 0, timeout == 0 ? 30 : timeout);
                // StringContent encodes the body as UTF-8. The content type set next replaces its
                // default header, and the new one carries no charset.
                var content = new StringContent(postData);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                // new Uri throws UriFormatException for a malformed url; it lands in the general
                // handler and its message becomes the description.
                var response = await client.PostAsync(new Uri(url), content);
                // Any 2xx code passes, unlike the synchronous HttpPost, which needs exactly 200.
                // Other codes throw HttpRequestException, which reaches the general handler, so
                // the description is that exception's message and not the server's body.
                response.EnsureSuccessStatusCode();
                var receivedData = await response.Content.ReadAsStringAsync();
                // The body is parsed for the same four tags as in HttpPost, and a missing tag
                // gives "".
                return new HttpPostReply
                {
                    response = XMLExtract(receivedData, "response"),
                    responsecode = XMLExtract(receivedData, "responsecode"),
                    description = XMLExtract(receivedData, "description"),
                    responseurl = XMLExtract(receivedData, "responseurl"),
                    recvdata = receivedData,
                    senddata = postData,
                    postfailed = false,
                    postexception = null
                };
            }
            catch (WebException wex)
            {
                return new HttpPostReply
                {
                    response = "Error",
                    responsecode = "2",
                    description = ReadResponseStream(wex.Response.GetResponseStream()),
                    senddata = postData,
                    postfailed = true,
                    postexception = wex.Message
                };
            }
            catch (TaskCanceledException tex)
            {
                // HttpClient reports an elapsed Timeout as TaskCanceledException, which is why
                // this handler sits before the general one.
                return new HttpPostReply
                {
                    response = "Error",
                    responsecode = "2",
                    description = "Request timeout",
                    senddata = postData,
                    postfailed = true,
                    postexception = tex.Message
                };
            }
            catch (Exception ex)
            {
                // Catches everything else, including HttpRequestException from
                // EnsureSuccessStatusCode.
                string error_message = ex.Message;
                if (String.IsNullOrEmpty(error_message))
                    error_message = "Exception in Utility.HttpPost()";

                return new HttpPostReply
                {
                    response = "Error",
                    responsecode = "2",
                    description = error_message,
                    senddata = postData,
                    postfailed = true,
                    postexception = ex.Message
                };
            }
        }


        /// <summary>
        /// Synchronous form post that returns the body as text instead of parsing XML tags. On 200
        /// the reply is "Success" with code 0 and description "OK", and the body is in both
        /// recvdata and datablock. On other codes the body becomes the description.
        /// </summary>
        public static HttpPostReplyText HttpPostText(string url, string postData, int timeout, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            int mytimeout = timeout;
            if (mytimeout == 0)
                mytimeout = 30;

            HttpPostReplyText reply = new HttpPostReplyText();
            // Clear runs before senddata is set, so it cannot erase the data being sent.
            reply.Clear();
            reply.senddata = postData;
            try
            {
                // Process-wide, as in HttpPost, but set inside the try here.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (usepreconfigproxy)
                    request.Proxy = WebRequest.GetSystemWebProxy();
                else
                    request.Proxy = proxy;
                request.Method = "POST";
                request.Timeout = 1000 * mytimeout;
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(postData);

                byte[] bbpostData = System.Text.Encoding.UTF8.GetBytes(postData);
                Stream sout = request.GetRequestStream();
                sout.Write(bbpostData, 0, bbpostData.Length);
                sout.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response != null)
                {
                    try
                    {
                        // The body is read before the status is checked so that a non-200 body can
                        // become the error description.
                        Stream sin = response.GetResponseStream();
                        try
                        {
                            StreamReader sr = new StreamReader(sin);
                            try
                            {
                                reply.recvdata = sr.ReadToEnd();
                            }
                            finally
                            {
                                sr.Close();
                            }
                        }
                        catch
                        {
                            // Any read failure, not only a WebException, leaves this placeholder,
                            // and the status check below still runs.
                            reply.recvdata = "No Data Received";
                        }
                        // As in HttpPost, GetResponse throws for 4xx and 5xx, so a non-OK code
                        // here is one such as 204.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            reply = FakeReplyText(reply, "Success", 0, "OK", url);
                            reply.datablock = reply.recvdata;
                        }
                        else
                        {
                            reply = FakeReplyText(reply, "Error", 2, reply.recvdata, url);
                        }
                    }
                    finally
                    {
                        response.Close();
                    }
                }
                else
                {
                    reply = FakeReplyText(reply, "Error", 2, "Http returned a null response", url);
                }
            }
            catch (WebException wex)
            {
                // An HTTP error's body goes into both recvdata and description.
                if (wex.Response != null)
                {
                    Stream sin = ((HttpWebResponse)wex.Response).GetResponseStream();
                    StreamReader sr = new StreamReader(sin);
                    try
                    {
                        reply.recvdata = sr.ReadToEnd();
                        reply = FakeReplyText(reply, "Error", 2, reply.recvdata, url);
                    }
                    finally
                    {
                        sr.Close();
                    }
                }
                else
                {
                    // No response: the exception message becomes the description, with a fixed
                    // text if it is empty.
                    string error_message = wex.Message;
                    if (String.IsNullOrEmpty(error_message))
                        error_message = "Exception in Utility.HttpPostText()";
                    reply = FakeReplyText(reply, "Error", 2, error_message, url);
                }
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            return reply;
        }


        /// <summary>
        /// Async form of HttpPostText. The timeout is in seconds and is used as given, without the
        /// 0-to-30 substitution that HttpPostAsync makes. Every exception becomes an "Error" reply
        /// with postfailed set.
        /// </summary>
        public static async Task<HttpPostReplyText> HttpPostTextAsync(string url, string postData, int timeout = 60, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            HttpPostReplyText reply = new HttpPostReplyText();
            reply.senddata = postData;
            try
            {
                using var client = GetHttpClient(proxy, usepreconfigproxy);
                // Process-wide, TLS 1.2 only.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                client.Timeout = new TimeSpan(0, 0, timeout);
                var uri = new Uri(url);
                var content = new StringContent(postData);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                var response = await client.PostAsync(uri, content);
                // Non-2xx codes throw here and reach the general handler. The else branch below is
                // reached only for 2xx codes other than 200, whose body becomes the description.
                response.EnsureSuccessStatusCode();
                reply.recvdata = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    reply = FakeReplyText(reply, "Success", 0, "OK", url);
                    // On success the text is in recvdata and datablock alike.
                    reply.datablock = reply.recvdata;
                }
                else
                {
                    reply = FakeReplyText(reply, "Error", 2, reply.recvdata, url);
                }
            }
            catch (WebException wex)
            {
                reply.response = "Error";
                reply.responsecode = 2;
                reply.description = ReadResponseStream(wex.Response.GetResponseStream());
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            catch (Exception rex)
            {
                // A timeout lands here, so its description is the TaskCanceledException message
                // and not the "Request timeout" text that HttpPostAsync gives.
                string error_message = rex.Message;
                if (String.IsNullOrEmpty(error_message))
                    error_message = "Exception in Utility.HttpPostTextAsync()";

                reply.response = "Error";
                reply.responsecode = 2;
                reply.description = error_message;
                reply.postfailed = true;
                reply.postexception = rex.Message;
            }

            return reply;
        }

        // data block contains an image
        public static HttpPostReplyImage HttpPostImage(string url, string postData, int depth = 32, int timeout = 60, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            // Posts a form and expects an image. A 200 response whose content type names an image
            // is decoded into a Bitmap in datablock. depth 1, 4 or 16 converts it to that many
            // bits per pixel, and any other depth keeps the decoded pixel format. Any other
            // response gives an "Error" reply with the body as description. 0 seconds again means
            // 30.
            int mytimeout = timeout;
            if (mytimeout == 0)
                mytimeout = 30;

            HttpPostReplyImage reply = new HttpPostReplyImage();
            reply.Clear();
            reply.senddata = postData;
            try
            {
                // Process-wide, as in HttpPost.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (usepreconfigproxy)
                    request.Proxy = WebRequest.GetSystemWebProxy();
                else
                    request.Proxy = proxy;
                request.Method = "POST";
                request.Timeout = 1000 * mytimeout;
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(postData);

                byte[] bbpostData = System.Text.Encoding.UTF8.GetBytes(postData);
                Stream sout = request.GetRequestStream();
                sout.Write(bbpostData, 0, bbpostData.Length);
                sout.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response != null)
                {
                    try
                    {
                        Stream sin = response.GetResponseStream();
                        try
                        {
                            // The content type is matched without regard to case, so "image/png"
                            // passes. A 200 reply carrying HTML or XML takes the text branch and
                            // is reported as an error.
                            if (response.ContentType.ToUpper().Contains("IMAGE") && response.StatusCode == HttpStatusCode.OK)
                            {
                                try
                                {
                                    // Success is set before decoding, so a decode failure below
                                    // overwrites it through the catch with the exception message.
                                    reply = FakeReplyImage(reply, "Success", 0, "OK", url);
                                    // The body is buffered first so the image is decoded from a
                                    // seekable stream that stays open after the response closes.
                                    // This cast assumes a raster image. A metafile fails the
                                    // Bitmap cast and is reported as an error.
                                    MemoryStream memstr = new MemoryStream();
                                    sin.CopyTo(memstr);
                                    Image netimage = Image.FromStream(memstr);
                                    Bitmap bitmap = (Bitmap)netimage;
                                    // For example, depth 1 clones into a 1-bit indexed bitmap of
                                    // the same size, while the default 32 skips all three
                                    // branches.
                                    if (depth == 1)
                                        bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format1bppIndexed);
                                    else if (depth == 4)
                                        bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format4bppIndexed);
                                    else if (depth == 16)
                                        bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format16bppRgb555);
                                    // After a conversion the decoded original is disposed. Without
                                    // one, bitmap and netimage are the same object, which becomes
                                    // datablock and must stay alive.
                                    if (bitmap != netimage)
                                        netimage.Dispose();
                                    reply.datablock = bitmap;
                                }
                                catch (Exception ex)
                                {
                                    reply = FakeReplyImage(reply, "Error", 2, ex.Message, url);
                                }
                            }
                            else
                            {
                                // Not an image, or not 200: the body is read as text and becomes
                                // the error description.
                                StreamReader sr = new StreamReader(sin);
                                try
                                {
                                    reply.recvdata = sr.ReadToEnd();
                                    reply = FakeReplyImage(reply, "Error", 2, reply.recvdata, url);
                                }
                                finally
                                {
                                    sr.Close();
                                }
                            }
                        }
                        catch
                        {
                            // Catches failures outside the decode, such as a failed text read;
                            // decode errors were already caught by the inner handler.
                            reply.recvdata = "No Data Received";
                            reply = FakeReplyImage(reply, "Error", 2, reply.recvdata, url);
                        }
                    }
                    finally
                    {
                        response.Close();
                    }
                }
                else
                {
                    reply = FakeReplyImage(reply, "Error", 2, "Http returned a null response", url);
                }
            }
            catch (WebException wex)
            {
                // An HTTP error's body becomes the description, as in the other synchronous
                // methods.
                if (wex.Response != null)
                {
                    Stream sin = ((HttpWebResponse)wex.Response).GetResponseStream();
                    StreamReader sr = new StreamReader(sin);
                    try
                    {
                        reply.recvdata = sr.ReadToEnd();
                        reply = FakeReplyImage(reply, "Error", 2, reply.recvdata, url);
                    }
                    finally
                    {
                        sr.Close();
                    }
                }
                else
                {
                    string error_message = wex.Message;
                    if (String.IsNullOrEmpty(error_message))
                        error_message = "Exception in Utility.HttpPostText()";
                    reply = FakeReplyImage(reply, "Error", 2, error_message, url);
                }
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            return reply;
        }

        // data block contains an image
        public static async Task<HttpPostReplyImage> HttpPostImageAsync(string url, string postData, int depth = 32, int timeout = 60, IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            // Async form of HttpPostImage. It does not check the content type, so a non-image 200
            // body fails in Image.FromStream and the exception message becomes the description.
            // The timeout is used as given, in seconds.
            HttpPostReplyImage reply = new HttpPostReplyImage();
            try
            {
                using var client = GetHttpClient(proxy, usepreconfigproxy);
                // Process-wide, TLS 1.2 only.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                client.Timeout = new TimeSpan(0, 0, timeout);
                var uri = new Uri(url);
                var content = new StringContent(postData);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");

                var response = await client.PostAsync(uri, content);
                // Non-2xx codes throw here and reach the general handler. The else branch below
                // therefore sees only 2xx codes other than 200.
                response.EnsureSuccessStatusCode();
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    try
                    {
                        reply = FakeReplyImage(reply, "Success", 0, "OK", url);
                        // The whole body is buffered into an array, and the MemoryStream over it
                        // stays open with the image.
                        var data = await response.Content.ReadAsByteArrayAsync();
                        MemoryStream memstr = new MemoryStream(data);
                        Image netimage = Image.FromStream(memstr);
                        Bitmap bitmap = (Bitmap)netimage;
                        // Same depth rule as HttpPostImage: only 1, 4 and 16 convert.
                        if (depth == 1)
                            bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format1bppIndexed);
                        else if (depth == 4)
                            bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format4bppIndexed);
                        else if (depth == 16)
                            bitmap = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format16bppRgb555);
                        // The decoded original is disposed only when a clone replaced it.
                        if (bitmap != netimage)
                            netimage.Dispose();
                        reply.datablock = bitmap;
                    }
                    catch (Exception e)
                    {
                        reply = FakeReplyImage(reply, "Error", 2, e.Message, url);
                    }
                }
                else
                {
                    // A 2xx body other than 200 is read as text and becomes the error description.
                    var description = await response.Content.ReadAsStringAsync();
                    reply = FakeReplyImage(reply, "Error", 2, description, url);
                }
            }
            catch (WebException wex)
            {
                reply.response = "Error";
                reply.responsecode = 2;
                reply.description = ReadResponseStream(wex.Response.GetResponseStream());
                reply.postfailed = true;
                reply.postexception = wex.Message;
            }
            catch (Exception rex)
            {
                // A timeout or any other failure ends here with its exception message as the
                // description.
                string error_message = rex.Message;
                if (String.IsNullOrEmpty(error_message))
                    error_message = "Exception in Utility.HttpPostTextAsync()";

                reply.response = "Error";
                reply.responsecode = 2;
                reply.description = error_message;
                reply.postfailed = true;
                reply.postexception = rex.Message;
            }

            return reply;
        }



        /// <summary>
        /// replace ampersand, quote,&lt; &gt; with xml escaped version
        /// </summary>
        public static string XMLEncode(string s)
        {
            // Null becomes "". '&' is replaced first so that the ampersands added by the later
            // replacements are not encoded again: "<" becomes "&lt;", not "&amp;lt;".
            string mys = s;
            if (mys == null)
                mys = "";
            mys = mys.Replace("&", "&amp;");
            mys = mys.Replace("<", "&lt;");
            mys = mys.Replace(">", "&gt;");
            mys = mys.Replace("'", "&apos;");
            mys = mys.Replace("\"", "&quot;");
            return mys;
        }

        /// <summary>
        /// reverses operation of xmlencode, and removes /r and /n
        /// </summary>
        public static string XMLDecode(string s)
        {
            string mys = s == null ? "" : s;
            // Line breaks are removed everywhere, inside values too, so "a\r\nb" becomes "ab", and
            // decoding an encoded string restores it only when it had no line breaks. Numeric
            // references such as "&#38;" are left as they are.
            mys = mys.Replace("\r", "");
            mys = mys.Replace("\n", "");
            mys = mys.Replace("&lt;", "<");
            mys = mys.Replace("&gt;", ">");
            mys = mys.Replace("&quot;", "\"");
            mys = mys.Replace("&apos;", "'");
            // &amp; is decoded last so that "&amp;lt;" becomes "&lt;" and not "<". This mirrors
            // XMLEncode, which encodes '&' first.
            mys = mys.Replace("&amp;", "&");
            return mys;
        }


        public static string UrlEncode(string s)
        {
            // HttpUtility.UrlEncode encodes as UTF-8 and writes a space as '+'. A null input
            // returns null.
            return HttpUtility.UrlEncode(s);
        }

        public static string UrlDecode(string s)
        {
            // '+' decodes to a space, matching UrlEncode.
            return HttpUtility.UrlDecode(s);
        }

        /// <summary>
        /// Returns the trimmed, XML-decoded text of the first element with this name, matched
        /// without regard to case, or "" when it is absent or empty. A null raw_xml gives "", but a
        /// null token throws. Nested markup is returned as it stands, so for
        /// "&lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;/a&gt;" and "a" the result is "&lt;b&gt;1&lt;/b&gt;".
        /// </summary>
        public static string XMLExtract(string raw_xml, string token)
        {
            if (raw_xml == null) return String.Empty;

            // The upper-case copy is only for finding the tags. The value is cut from raw_xml so
            // it keeps its own case, which relies on ToUpper keeping the length.
            string str = raw_xml.ToUpper();

            string stag = "<" + token.ToUpper() + ">";
            string etag = "</" + token.ToUpper() + ">";

            // must be at least one character between the tags for this implementation
            if (str.Contains(stag) && str.Contains(etag))
            {
                // get location of start tag, end tag, and the length, but trim extra amounts
                int beg = str.IndexOf(stag);
                // Example: for "<Reply><Code> 7 </Code></Reply>" and token "code", beg is 7, st is
                // 13, end is 16, len is 3, and " 7 " trims to "7".
                int st = beg + stag.Length;
                // The end tag is searched from the start of the text, not from st, so a closing
                // tag that appears before the opening one gives a negative len and "".
                int end = str.IndexOf(etag);
                int len = end - st;
                // retrieve body
                if (len > 0)
                {
                    // Trimming comes before decoding, so entity-encoded spaces at the edges
                    // survive.
                    return Utility.XMLDecode(raw_xml.Substring(st, len).Trim());
                }
                else
                {
                    return String.Empty;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// always returns a numeric, no error occurs: 0 if all else fails
        /// </summary>
        public static int XMLExtractI(string raw_xml, string token)
        {
            // A missing tag and a non-integer such as "12.5" both give 0, so 0 cannot be told
            // apart from an absent value.
            string s = Utility.XMLExtract(raw_xml, token);
            int n = 0;
            if (!Int32.TryParse(s, out n))
                n = 0;
            return n;
        }

        /// <summary>
        /// always returns a boolean, no error occurs: false if all else fails
        /// </summary>
        public static bool XMLExtractBool(string raw_xml, string token)
        {
            // bool.TryParse accepts only "true" and "false" in any case, so "1" or "yes" gives
            // false.
            string s = Utility.XMLExtract(raw_xml, token);
            bool b = false;
            if (!bool.TryParse(s, out b))
                b = false;
            return b;
        }

        /// <summary>
        /// if tag cannot be located or does not hold a valid datetime, a null is returned.
        /// otherwise, a datetime is returned
        /// </summary>
        public static DateTime? XMLExtractNullableDate(string raw_xml, string token)
        {
            // An absent or empty tag gives null without parsing. The parse follows the current
            // culture's date formats.
            string s = Utility.XMLExtract(raw_xml, token);
            DateTime? result = null;
            if (!String.IsNullOrEmpty(s))
            {
                DateTime d;
                if (DateTime.TryParse(s, out d))
                    result = d;
            }
            return result;
        }


        /// <summary>
        /// conversions and utilities
        /// </summary>
        public static Dictionary<string, string> PipeDelimitedMatchedPairs2Dictionary(string src)
        {
            // Splits on '|' and then each item at its first '=', so the value may itself hold '='.
            // Items without '=' are skipped, and keys are not trimmed. "a=1|b=x=y|junk" gives
            // a→"1" and b→"x=y". A repeated key makes Add throw ArgumentException, and a null src
            // throws.
            Dictionary<string, string> result = new Dictionary<string, string>();
            string[] parse_array = src.Split('|');
            foreach (string item in parse_array)
            {
                if (item.Contains("="))
                {
                    string _key = item.Substring(0, item.IndexOf('='));
                    string _value = item.Substring(item.IndexOf('=') + 1);
                    result.Add(_key, _value);
                }
            }
            return result;
        }

        public static string Dictionary2PipeDelimitedMatchedPairs(Dictionary<string, string> src)
        {
            // Inverse of the method above, in the dictionary's enumeration order: a→1 and b→2 give
            // "a=1|b=2", and an empty dictionary gives "". Nothing is escaped, so a value holding
            // '|' does not split back the same way.
            string result = "";
            foreach (KeyValuePair<string, string>  item in src)
            {
                if (result.Length > 0) 
                    result += "|";
                result += item.Key + "=" + item.Value;
            }
            return result;
        }


        public static void XMLExtractAll(string raw_xml, Dictionary<string, string> userfields, List<string> fields2skip)
        {

            // Character-by-character scanner that adds each element's name and text to userfields
            // unless its upper-case name is in fields2skip, so that list must hold upper-case
            // names. Values are not XML-decoded. It reads flat runs of elements:
            // "<a>1</a><b>2</b>" gives a→"1" and b→"2", while "<r><a>1</a></r>" gives a single
            // entry, r with an empty value.
            parse_mode state = parse_mode.none;
            string tag = "";
            string data = "";
            // A null raw_xml throws here, and so do null userfields or fields2skip once a field is
            // reached.
            foreach (char c in raw_xml.ToCharArray())
            {
                if (c == '<')
                {
                    // A '<' in none starts a new tag and resets both buffers. In body it may open
                    // a closing tag, so the state waits in probation. In the other states it is
                    // ignored.
                    switch (state)
                    {
                        case parse_mode.none:
                            state = parse_mode.starttag;
                            tag = "";
                            data = "";
                            break;
                        case parse_mode.body:
                            state = parse_mode.probation;
                            break;
                    }
                    continue;
                }
                // A '/' ends a field only in probation, right after the '<' of a closing tag. In a
                // body it is kept as part of the value, so in <a>x/y</a> the body is "x/y";
                // elsewhere, as in a self-closing tag, it is ignored.
                if (c == '/')
                {
                    switch (state)
                    {
                        case parse_mode.body:
                            data = data + c.ToString();
                            break;
                        case parse_mode.probation:
                            state = parse_mode.endtag;
                            // The skip check uses the untrimmed upper-case name while the stored
                            // key is trimmed. A tag with attributes keeps them in its name, so <a
                            // x="1"> is stored under the key a x="1".
                            if (!fields2skip.Contains(tag.ToUpper()))
                            {
                                // A tag name seen twice makes Add throw ArgumentException, and
                                // entries added before it stay in userfields.
                                userfields.Add(tag.Trim(), data.Trim());
                                tag = "";
                                data = "";
                            }
                            break;
                    }
                    continue;
                }
                // In body a '>' matches no case and is dropped, so a value written as x>y is read
                // as xy.
                if (c == '>')
                {
                    switch (state)
                    {
                        case parse_mode.starttag:
                            state = parse_mode.body;
                            break;
                        case parse_mode.endtag:
                            state = parse_mode.none;
                            break;
                    }
                    continue;
                }
                // Ordinary characters are kept only while collecting a tag name or a body. In
                // probation and endtag they are skipped, which is how the closing tag's name is
                // passed over.
                switch (state)
                {
                    case parse_mode.starttag:
                        tag = tag + c.ToString();
                        break;
                    case parse_mode.body:
                        data = data + c.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// Starts a query string: returns the text unchanged unless it is null or whitespace, which
        /// gives "". parameters("a=1") + and("b=2") + and("") gives "a=1&amp;b=2". Nothing is
        /// URL-encoded here.
        /// </summary>
        public static string parameters(string parameter)
        {
            return String.IsNullOrEmpty(parameter) ? "" :
                   parameter.Trim().Length == 0 ? "" :
                   parameter;
        }

        /// <summary>
        /// Same blank rule, with '&amp;' put in front of non-blank text.
        /// </summary>
        public static string and(string nextparameter)
        {
            return String.IsNullOrEmpty(nextparameter) ? "" :
                   nextparameter.Trim().Length == 0 ? "" :
                  "&" + nextparameter;
        }

        /// <summary>
        /// Always writes the field: a blank value gives "id=" for field id. A non-blank value is
        /// used untrimmed.
        /// </summary>
        public static string required(string fieldname, string fieldvalue)
        {
            return String.IsNullOrEmpty(fieldvalue) ? fieldname + "=" :
                   fieldvalue.Trim().Length == 0 ? fieldname + "=" :
                   fieldname + "=" + fieldvalue;
        }

        /// <summary>
        /// Writes nothing for a blank value, otherwise name=value.
        /// </summary>
        public static string optional(string fieldname, string fieldvalue)
        {
            return String.IsNullOrEmpty(fieldvalue) ? "" :
                   fieldvalue.Trim().Length == 0 ? "" :
                   fieldname + "=" + fieldvalue;
        }

        /// <summary>
        /// A blank value is replaced by defaultvalue, so defaulted("n","","5") gives "n=5".
        /// </summary>
        public static string defaulted(string fieldname, string fieldvalue, string defaultvalue)
        {
            return String.IsNullOrEmpty(fieldvalue) ? fieldname + "=" + defaultvalue :
                   fieldvalue.Trim().Length == 0 ? fieldname + "=" + defaultvalue :
                   fieldname + "=" + fieldvalue;
        }

        /// <summary>
        /// With encode on, the value goes through XMLEncode, so a null value gives an empty element
        /// and xml("n","a&amp;b") gives "&lt;n&gt;a&amp;amp;b&lt;/n&gt;". The field name is never
        /// encoded.
        /// </summary>
        public static string xml(string fieldname, string fieldvalue, bool encode = true)
        {
            if (encode)
                return "<" + fieldname + ">" + Utility.XMLEncode(fieldvalue) + "</" + fieldname + ">";
            else
                return "<" + fieldname + ">" + fieldvalue + "</" + fieldname + ">";
        }

        /// <summary>
        /// A blank value gives "" instead of an empty element; otherwise the value is always
        /// encoded.
        /// </summary>
        public static string optionalxml(string fieldname, string fieldvalue)
        {
            return String.IsNullOrEmpty(fieldvalue) ? "" :
                   fieldvalue.Trim().Length == 0 ? "" :
                   Utility.xml(fieldname, fieldvalue, true);
        }

        /// <summary>
        /// Matches substrings without regard to case, so "10" and "yesterday" give "yes", while "0"
        /// and "maybe" give "no". A null s throws.
        /// </summary>
        public static string yesno(string s)
        {
            return s.ToUpper().Contains("YES") || s.ToUpper().Contains("TRUE") || s.ToUpper().Contains("1") ? "yes" : "no";
        }

        /// <summary>
        /// Also matches substrings, and yes wins when both sides match: "not yes" contains NO and
        /// YES and gives "yes". Text matching neither side, such as "maybe", gives "".
        /// </summary>
        public static string optionalyesno(string s)
        {
            bool yes = s.ToUpper().Contains("YES") || s.ToUpper().Contains("TRUE") || s.ToUpper().Contains("1");
            bool no = s.ToUpper().Contains("NO") || s.ToUpper().Contains("FALSE") || s.ToUpper().Contains("0");
            if (yes || no)
                return yes ? "yes" : "no";
            return "";
        }

        /// <summary>
        /// Blank or unparsable text gives dflt. int.TryParse allows surrounding spaces and a sign,
        /// but "12.0" or a value past Int32 range gives dflt.
        /// </summary>
        public static int safe_str_to_int(string s, int dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                var y = 0;
                if (int.TryParse(s,out y))
                    return y;  // valid number
                else
                    return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }

        /// <summary>
        /// Parses with the current culture's formats; blank or unparsable text gives dflt.
        /// </summary>
        public static DateTime safe_str_to_date(string s, DateTime dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                DateTime y = dflt;
                if (DateTime.TryParse(s, out y))
                    return y;  // valid date
                else
                    return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }

        /// <summary>
        /// Works exactly as safe_str_to_date.
        /// </summary>
        public static DateTime safe_str_to_datetime(string s, DateTime dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                DateTime y = dflt;
                if (DateTime.TryParse(s, out y))
                    return y;  // valid date
                else
                    return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }
        /// <summary>
        /// Blank text gives null whatever dflt is, while unparsable text gives dflt.
        /// </summary>
        public static DateTime? safe_str_to_nullable_datetime(string s, DateTime? dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                DateTime y;
                if (DateTime.TryParse(s, out y))
                    return y;
                else
                    return dflt; // not valid, use default
            }
            return null;    // not defined
        }


        /// <summary>
        /// Matches whole tokens only: the trimmed, upper-case text is framed with pipes and looked
        /// up in each list, so " t " becomes "|T|" and gives true, but "YE" becomes "|YE|" and
        /// falls back to dflt.
        /// </summary>
        public static bool safe_str_to_bool(string s, bool dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                var y = dflt;
                string ss = "|" + s.Trim().ToUpper() + "|";
                string pt = "|Y|YES|T|TRUE|1|";
                string pf = "|N|NO|F|FALSE|0|";
                if (pt.Contains(ss)) return true;
                if (pf.Contains(ss)) return false;
                return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }

        /// <summary>
        /// Parses with the current culture; blank or unparsable text gives dflt.
        /// </summary>
        public static double safe_str_to_double(string s, double dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                var y = 0.0;
                if (double.TryParse(s, out y))
                    return y;  // valid number
                else
                    return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }

        private static string DecimalPlaceNoRounding(double d, int decimalPlaces=2)
        {
            // Truncates toward zero rather than rounding. Example: 12.349 becomes 1234.9, then
            // 1234, then 12.34, and prints as "12.34". A negative value is cut toward zero the
            // same way, so -1.239 becomes -1.23. The cut runs on a decimal, so an amount with no
            // more digits than asked, such as 0.29, is kept as it is.
            decimal m = (decimal)Math.Pow(10, decimalPlaces);
            d = (double)(Math.Truncate((decimal)d * m) / m);

            // The N format adds group separators in the current culture, so 1234.5 prints as
            // "1,234.50" under a US culture. Math.Abs keeps the digit count in the format string
            // non-negative.
            return String.Format("{0:N" + Math.Abs(decimalPlaces).ToString() + "}", d);
        }

        /// <summary>
        /// A parsable value is cut, not rounded, to two decimals and formatted with group
        /// separators: "1234.567" gives "1,234.56" under a US culture. dflt is returned as given,
        /// without formatting.
        /// </summary>
        public static string safe_str_to_amount(string s, string dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                double v = 0.0;
                if (double.TryParse(s, out v))
                    return DecimalPlaceNoRounding(v, 2);  // valid number
                else
                    return dflt; // not valid, use default
            }
            return dflt;    // not defined, use default
        }

        /// <summary>
        /// Enum.Parse ignores case and also accepts numeric text, even a number no member defines,
        /// and comma-separated names for flags. Any parse failure, including an enumtype that is
        /// not an enum, gives dflt.
        /// </summary>
        public static Enum safe_str_to_enum(string s, Type enumtype, Enum dflt)
        {
            if (!String.IsNullOrWhiteSpace(s))
            {
                // ignore case
                Enum y;
                try
                {
                    y = (Enum)Enum.Parse(enumtype, s, true);
                }
                catch
                {
                    y = dflt;
                }
                return y;
            }
            return dflt;    // not defined, use default
        }

        /// <summary>
        /// Builds a query string from the object's public properties in the order reflection
        /// returns them. Values are escaped with Uri.EscapeDataString, so a space becomes %20,
        /// while names are written as they are. An object with Name "a b" and Id 5 gives
        /// "Name=a%20b&amp;Id=5".
        /// </summary>
        public static string ReflectGet(object obj)
        {
            var concatString = "";
            var queryString = "";
            foreach (var property in obj.GetType().GetProperties())
            {
                // A null or empty value leaves the parameter out entirely, and no "name=" is
                // written.
                var val = property.GetValue(obj, null)?.ToString() ?? String.Empty;
                if (val != String.Empty)
                {
                    queryString += concatString + property.Name + "=" + Uri.EscapeDataString(val);
                    // The separator turns to '&' only after the first written pair, so the string
                    // never starts with '&'.
                    concatString = "&";
                }
            }
            return queryString;
        }

        /// <summary>
        /// Sets public properties from string pairs: keys are trimmed and matched without regard to
        /// case, and keys with no matching property are ignored. Each value goes through
        /// Convert.ChangeType, so {"id":"5"} sets an int Id to 5, while a failed conversion, such
        /// as "x" for an int, leaves that property unchanged.
        /// </summary>
        public static void ReflectSet(object obj, IDictionary<string, string> queryString)
        {
            var properties = obj.GetType().GetProperties();
            var uppprops = new List<string>();
            foreach (var property in properties)
                uppprops.Add(property.Name.Trim().ToUpper());

            foreach (var kvp in queryString)
            {
                try
                {
                    // Both the name check and the lookup ignore case, so a key that differs from
                    // the property only in case still sets it.
                    if (uppprops.Contains(kvp.Key.Trim().ToUpper()))
                    {
                        // If two properties differ only in case, GetProperty throws
                        // AmbiguousMatchException, and the catch below skips the key.
                        var property = obj.GetType().GetProperty(kvp.Key.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        property.SetValue(obj, Convert.ChangeType(kvp.Value, property.PropertyType), null);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The field list comes from the compile-time type T, so public fields declared only on a
        /// derived runtime type are not copied. Only public fields are copied, not properties.
        /// </summary>
        public static void CopyFieldsTo<T>(this T source, T target)
                   where T : class
        {
            CopyFields(typeof(T), source, target);
        }
        /// <summary>
        /// Walks the public fields of the given type. Nested objects are recursed into using the
        /// declared field type, not the runtime type of the value.
        /// </summary>
        private static void CopyFields(Type type, object source, object target)
        {
            foreach (var fld in type.GetFields())
            {
                Type ft = fld.FieldType;
                var srcval = fld.GetValue(source);

                // Value types and strings are copied as they are, and so is a null source value.
                // For any other reference type the copy goes into the target's existing object
                // field by field, so the target keeps its own instances and shares none with the
                // source, except as noted below.
                if (ft.IsValueType || ft == typeof(string) || srcval == null)
                {
                    // A struct is copied as a whole, and a null source value sets the target field
                    // to null.
                    fld.SetValue(target, srcval);
                }
                else
                {
                    var targetval = fld.GetValue(target);
                    // A collection has no public fields to copy, and a null target field has no
                    // instance to recurse into, so both take the source's own object.
                    if (targetval == null || srcval is IEnumerable)
                    {
                        fld.SetValue(target, srcval);
                        continue;
                    }
                    // The source's nested values are copied into the target's existing nested
                    // object, following the same rules one level down.
                    CopyFields(ft, srcval, targetval);
                }

            }
        }


    }

    #endregion
}
