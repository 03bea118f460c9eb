/*
 * Sends one HTTP POST and turns every outcome into an IResponse value instead of letting
 * exceptions escape. PostAsync builds a new HttpClientHandler and HttpClient for each call from
 * the KeepAlive and UserAgent properties and sends the body. It reads the reply as a string and
 * copies status, reason phrase and headers into the private Response class through GetHeaders and
 * JoinStrings. Post blocks on PostAsync through AsyncTask.RunSync. Failures come back as the
 * negative StatusCode values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading;

namespace TaldeTo
{
    public class Http
    {
        /// <summary>
        /// The values are negative so they cannot be confused with real HTTP status codes, which
        /// are all positive; callers read them from IResponse.Code.
        /// </summary>
        public enum StatusCode
        {
            Error = -1,
            Cancelled = -2,
            Timeout = -3
        }
        public bool KeepAlive { get; set; } = true;
        public string UserAgent { get; set; } = "Mozilla/4.0 (compatible; MSIE 5.01; Windows NT 5.0)";

        const string DEFAULT_CONTENT_TYPE = "application/x-www-form-urlencoded";

        //
        // Post
        //
        public IResponse Post(string url, string postBody, string contentType = DEFAULT_CONTENT_TYPE, string accept = null, int timeout = 0)
        {
            // No cancellation token is passed, so a synchronous call ends only by completing,
            // failing or reaching the timeout.
            return AsyncTask.RunSync(() => PostAsync(url, postBody, contentType, accept, timeout));
        }
        /// <summary>
        /// timeout is in seconds; zero or less keeps HttpClient's own default. A non-success status
        /// is not an exception here: a 404 comes back with Code 404, its reason phrase and its
        /// body.
        /// </summary>
        public async System.Threading.Tasks.Task<IResponse> PostAsync(
                      string url
                    , string postData
                    , string contentType = DEFAULT_CONTENT_TYPE
                    , string accept = null
                    , int timeout = 0
                    , CancellationToken ctx = default(CancellationToken)
                    )
        {
            try
            {
                using (var clientHandler = new HttpClientHandler { AllowAutoRedirect = true, PreAuthenticate = true })
                using (var httpClient = new HttpClient(clientHandler))
                {
                    if (timeout > 0) httpClient.Timeout = TimeSpan.FromSeconds(timeout);
                    httpClient.DefaultRequestHeaders
                              .ProxyAuthorization = null;
                    if (!string.IsNullOrEmpty(UserAgent))
                        httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgent);
                    httpClient.DefaultRequestHeaders.ConnectionClose = !KeepAlive;
                    if (accept != null)
                        httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue(accept));
                    var request = new HttpRequestMessage(HttpMethod.Post, url);
                    request.Content = new StringContent(postData, Encoding.UTF8, contentType);
                    // Redirects are followed, so the status and headers returned belong to the
                    // final response.
                    var response = await httpClient.SendAsync(request, ctx);
                    string content;
                    try
                    {
                        // A cancellation during the read is rethrown so the outer handler can
                        // label it Cancelled or Timeout; any other read failure returns Code -1
                        // with no headers or content.
                        content = await response.Content.ReadAsStringAsync();
                    }
                    catch (OperationCanceledException) { throw; }
                    catch (Exception ex) { return new Response { Code = (int)StatusCode.Error, Message = "Read error: " + ex.Message }; }
                    return new Response
                    {
                        Code = (int)response.StatusCode,
                        Message = response.ReasonPhrase ?? "",
                        Headers = GetHeaders(response),
                        Content = content
                    };
                }
            }
            catch (OperationCanceledException)
            {
                // HttpClient reports its own timeout as a cancellation too, so the token decides:
                // if ctx was cancelled the result is -2 Cancelled, otherwise -3 Timeout.
                return new Response { Code = (int)(ctx.IsCancellationRequested ? StatusCode.Cancelled : StatusCode.Timeout), Message = ctx.IsCancellationRequested ? "Cancelled" : "Timeout" };
            }
            catch (Exception ex) { return new Response { Code = (int)StatusCode.Error, Message = "Unexpected exception: " + ex.Message }; }
        }
        //
        // Response
        // 
        private class Response : IResponse
        {
            public int Code { get; set; }
            public string Message { get; set; }
            public IReadOnlyCollection<KeyValuePair<string, string>> Headers { get; set; }
            public string Content { get; set; }
        }
        // 
        // Response Helpers
        // 
        private static IReadOnlyCollection<KeyValuePair<string, string>> GetHeaders(HttpResponseMessage response)
        {
            // Returns null when there is no response, and Response.Headers then holds that null.
            if (response == null || response.Headers == null)
                return null;
            var headers = new List<KeyValuePair<string, string>>();
            // Each header name becomes one entry, with its values joined: values "a" and "b"
            // become "a; b".
            foreach (var header in response.Headers)
                headers.Add(new KeyValuePair<string, string>(header.Key, JoinStrings(header.Value, "; ")));
            // Content-Type, Content-Length and the other body headers live on the content.
            if (response.Content != null)
                foreach (var header in response.Content.Headers)
                    headers.Add(new KeyValuePair<string, string>(header.Key, JoinStrings(header.Value, "; ")));
            return headers;
        }
        /// <summary>
        /// Puts the separator only between parts: ["a","b"] gives "a; b" and an empty sequence
        /// gives "". The test looks at the text built so far, so an empty first part adds no
        /// separator: ["","b"] gives "b".
        /// </summary>
        private static string JoinStrings(IEnumerable<string> stringCollection, string separator)
        {
            var ret = new StringBuilder();
            foreach (var str in stringCollection)
            {
                if (ret.Length > 0) ret.Append(separator);
                ret.Append(str);
            }
            return ret.ToString();
        }
        // 
        // Response Interface
        //
        public interface IResponse
        {
            int Code { get; }
            string Message { get; }
            IReadOnlyCollection<KeyValuePair<string, string>> Headers { get; }
            string Content { get; }
        }
    }
}
