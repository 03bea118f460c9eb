/*
 * Sends requests to a remote payment gateway and turns its replies into typed objects. Each public
 * call on Transact serializes one of the nested request classes into a form-encoded body and posts
 * it through Utility.HttpPost or Utility.HttpPostAsync to transURL plus a fixed path. It then
 * fills the matching reply class from the returned XML through that class's internal DeSerialize.
 * Connection settings (URLs, proxy, debug flag) live on a TaldeTo parent that the properties
 * create on demand, so instances holding the same parent share them. Transaction and completion
 * posts are also appended, with their raw bodies and timestamps, to a static log list shared by
 * all Transact instances.
 */
#region Uses

using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;

using System.Linq;
using System.Net;

#endregion

namespace TaldeTo
{
	/// <summary>
	/// Holds no per-call state of its own. Each method creates a new reply object and reads its
	/// settings through Parent at call time. The only other shared state is the static transaction
	/// log near the end of the class.
	/// </summary>
	public class Transact
	{
		//if you aren't using the TaldeTo class as a parent, you an implement these however you see fit
        public TaldeTo Parent;
        /// <summary>
        /// Every settings property lazily creates a default TaldeTo parent on first get or set, so
        /// a Transact built without a parent still has somewhere to keep its URLs, proxy and debug
        /// flag.
        /// </summary>
        public string transURL {	get { if (Parent == null) Parent = new TaldeTo(); return Parent.transURL; }		set { if (Parent == null) Parent = new TaldeTo(); Parent.transURL = value; } }
        /// <summary>
        /// Reads and writes statsURL on the parent, creating a default TaldeTo first when Parent is
        /// null, exactly as transURL does.
        /// </summary>
        public string statsURL {	get { if (Parent == null) Parent = new TaldeTo(); return Parent.statsURL; }		set { if (Parent == null) Parent = new TaldeTo(); Parent.statsURL = value; } }
        /// <summary>
        /// Passed together with UsePreconfigProxy to every Utility.HttpPost and
        /// Utility.HttpPostAsync call below; how the two values combine is decided inside Utility,
        /// not here.
        /// </summary>
        public IWebProxy Proxy {    get { if (Parent == null) Parent = new TaldeTo(); return Parent.Proxy; }        set { if (Parent == null) Parent = new TaldeTo(); Parent.Proxy = value; } }
        /// <summary>
        /// Stored on the parent and forwarded on each post alongside Proxy; reading it on a
        /// parentless instance creates the default parent as a side effect.
        /// </summary>
        public bool UsePreconfigProxy { get { if (Parent == null) Parent = new TaldeTo(); return Parent.UsePreconfigProxy; } set { if (Parent == null) Parent = new TaldeTo(); Parent.UsePreconfigProxy = value; } }
        /// <summary>
        /// When true, every request method copies the raw posted and received bodies into the
        /// reply's senddata and recvdata. Parsing of the reply reads the HTTP reply directly and
        /// does not depend on this flag.
        /// </summary>
        public bool debug { get { if (Parent == null) Parent = new TaldeTo(); return Parent.debug; } set { if (Parent == null) Parent = new TaldeTo(); Parent.debug = value; } }
        
		
		
		//Internal Variables to the Transact Class
        internal string ProcessTransactionBaseUrl = "/wswebservices/transact.asmx/ProcessTransaction";
		/// <summary>
		/// Each of these paths is appended to transURL by plain string concatenation, so transURL
		/// carries the scheme and host part; if transURL ends in a slash, the posted URL gets a
		/// doubled slash before the path.
		/// </summary>
		internal string CloseBatchBaseUrl = "/wswebservices/transact.asmx/CloseBatch";
		/// <summary>
		/// The completion, surcharge, convenience-fee, BIN-count and health-card paths sit in a
		/// different folder from the two transact.asmx paths above, but all share the same transURL
		/// prefix.
		/// </summary>
		internal string ProcessTransactionCompletionBaseUrl = "/soft/ProcessTransactionCompletion.asp";
		/// <summary>
		/// Used by GetSurcharge and GetSurchargeAsync only.
		/// </summary>
		internal string GetSurchargeBaseUrl = "/soft/getsurcharge.asp";
		/// <summary>
		/// Used by GetConvenienceFee and GetConvenienceFeeAsync only.
		/// </summary>
		internal string GetConvenienceFeeBaseUrl = "/soft/getconveniencefee.asp";
		/// <summary>
		/// Used by GetBINCount and GetBINCountAsync only.
		/// </summary>
		internal string GetBINCountBaseUrl = "/soft/getbincount.asp";
		/// <summary>
		/// Used by GetHealthCard and GetHealthCardAsync only.
		/// </summary>
		internal string GetHealthCardBaseUrl = "/soft/gethealthcard.asp";

        #region Constructors

        /// <summary>
        /// Leaves Parent null; the first settings property read or written will create a default
        /// TaldeTo.
        /// </summary>
        public Transact()
        {
        }
        /// <summary>
        /// Assigning debug through the property creates the default parent immediately, so this
        /// instance owns its own TaldeTo from the start.
        /// </summary>
        public Transact(bool Debug)
        {
            // Goes through the lazy property, which creates Parent before storing the flag on it.
            debug = Debug;
        }
        /// <summary>
        /// Both URLs land on a newly created default parent; the first assignment creates it and
        /// the second reuses it.
        /// </summary>
        public Transact(string transurl, string statsurl)
        {
            // The assignment runs through the property setter, which creates Parent first when it
            // is null.
            transURL = transurl;
            statsURL = statsurl;
        }
        /// <summary>
        /// Same as the two-URL constructor, with the debug flag stored on the same newly created
        /// parent.
        /// </summary>
        public Transact(string transurl, string statsurl, bool Debug)
        {
            transURL = transurl;
            statsURL = statsurl;
            debug = Debug;
        }
        /// <summary>
        /// Adopts an existing parent, so settings changed through this instance are visible to
        /// every other holder of the same TaldeTo, and the other way round. Passing null only
        /// defers creation to the first property access.
        /// </summary>
        public Transact(TaldeTo parent)
        {
            Parent = parent;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Posts a transaction synchronously and returns the parsed reply. postfailed and
        /// postexception from the HTTP reply are copied onto the result so callers can see a failed
        /// post there. The result is also recorded in the static log.
        /// </summary>
        public ProcessTransactionReply ProcessTransaction(ProcessTransactionRequest request, int timeout = 90)
        {
            // A new reply per call; its constructor has already run Clear, so every string starts
            // as "" and additionalfields is empty.
            ProcessTransactionReply reply = new ProcessTransactionReply();
            // The URL is rebuilt on every call from the current transURL, so a change to the
            // parent's URL takes effect on the next post.
            string url = transURL + ProcessTransactionBaseUrl;
            // Serialize produces the complete form body, including the URL-encoded XMLData block;
            // nothing is added to it after this point.
            string postdata = request.Serialize();
            // Only exactly 0 is replaced: 0 becomes 60, while negative values and the default of
            // 90 pass to Utility.HttpPost unchanged.
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Taken before the post so that the log entry spans the wait for the gateway;
            // AddTransactionLog stamps the response time itself once the post returns.
            DateTime requestTime = DateTime.Now;
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            // Logged before the reply is inspected, so ERROR replies and failed posts are recorded
            // too, with whatever bodies the HTTP layer captured.
            AddTransactionLog(TransactionLogType.Transaction, httpReply, requestTime);
            // Raw bodies reach the reply only in debug mode. The DeSerialize call further down
            // reads httpReply.recvdata directly, so parsing works the same with the flag off.
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Transport-level status is copied without condition. DeSerialize never writes
            // response, responsecode, description or responseurl, so on this reply these always
            // show the HTTP layer's view.
            reply.response = httpReply.response;
            reply.responsecode = httpReply.responsecode;
            reply.description = httpReply.description;
            reply.responseurl = httpReply.responseurl;
            // Lets the caller tell a post that failed at the HTTP layer from a gateway decline
            // without catching anything.
            reply.postfailed = httpReply.postfailed;
            reply.postexception = httpReply.postexception;
            // An ERROR response whose body has no gateid gets approved = "E" and nothing else is
            // parsed. An ERROR that does carry a gateid is still deserialized normally. The
            // comparison trims and upper-cases, so " error " also counts as ERROR.
            if (httpReply.response.Trim().ToUpper() == "ERROR" && Utility.XMLExtract(httpReply.recvdata, "gateid") == "")
                reply.approved = "E";
            else
                reply.DeSerialize(httpReply.recvdata, request);
            // The same object whose status fields were filled above; DeSerialize has added the
            // gateway fields in place.
            return reply;
        }

        /// <summary>
        /// Same steps as ProcessTransaction, but awaits Utility.HttpPostAsync. The log entry, the
        /// zero-timeout substitution and the reply mapping are identical, so a change to one
        /// version needs the same change in the other.
        /// </summary>
        public async Task<ProcessTransactionReply> ProcessTransactionAsync(ProcessTransactionRequest request, int timeout = 90)
        {
            ProcessTransactionReply reply = new ProcessTransactionReply();
            string url = transURL + ProcessTransactionBaseUrl;
            string postdata = request.Serialize();
            // Same zero-only substitution as the synchronous version: 0 becomes 60, and any other
            // value passes through.
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Captured before the await so the logged request time is the moment the post started,
            // not the moment the continuation resumed.
            DateTime requestTime = DateTime.Now;
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            // Runs after the await, possibly on another thread; AddTransactionLog guards the
            // shared list for this case.
            AddTransactionLog(TransactionLogType.Transaction, httpReply, requestTime);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            reply.response = httpReply.response;
            reply.responsecode = httpReply.responsecode;
            reply.description = httpReply.description;
            reply.responseurl = httpReply.responseurl;
            reply.postfailed = httpReply.postfailed;
            reply.postexception = httpReply.postexception;
            // Same ERROR-without-gateid rule as the synchronous version: approved becomes "E" and
            // no parsing happens.
            if (httpReply.response.Trim().ToUpper() == "ERROR" && Utility.XMLExtract(httpReply.recvdata, "gateid") == "")
                reply.approved = "E";
            else
                reply.DeSerialize(httpReply.recvdata, request);
            return reply;
        }

        /// <summary>
        /// Closes a batch, with a default timeout of 600 instead of the 90 used for transactions.
        /// Unlike the transaction and completion calls, it writes no log entry.
        /// </summary>
        public CloseBatchReply CloseBatch(CloseBatchRequest request, int timeout = 600)
        {
            CloseBatchReply reply = new CloseBatchReply();
            string url = transURL + CloseBatchBaseUrl;
            string postdata = request.Serialize();
            // As elsewhere, only 0 is replaced with 60; with the 600 default this only matters
            // when a caller passes 0 explicitly.
            if (timeout == 0)
            {
                timeout = 60;
            }
            // The reply class here has no postfailed or postexception fields, so a failed post
            // shows only through the status fields copied below.
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Anything but SUCCESS (case and surrounding spaces ignored) returns the HTTP layer's
            // status fields and skips parsing, leaving datablock as the empty string set by Clear.
            // On SUCCESS these four fields are instead overwritten from the body by DeSerialize.
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return reply;
            }
            // Only reached on SUCCESS; fills datablock and replaces the status fields with the
            // values the gateway put in the body.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of CloseBatch with the same SUCCESS check and the same absence of
        /// logging.
        /// </summary>
        public async Task<CloseBatchReply> CloseBatchAsync(CloseBatchRequest request, int timeout = 600)
        {
            CloseBatchReply reply = new CloseBatchReply();
            string url = transURL + CloseBatchBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // The only difference from the synchronous path is the awaited post; the reply
            // handling after it is the same.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // A non-SUCCESS response returns the transport status unparsed, exactly as in
            // CloseBatch.
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return reply;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Sends completion data for an earlier transaction, identified by the request's gateid and
        /// carrying its emvtags, and logs it as a Completion entry.
        /// </summary>
        public ProcessTransactionCompletionReply ProcessTransactionCompletion(ProcessTransactionCompletionRequest request, int timeout = 600)
        {
            ProcessTransactionCompletionReply reply = new ProcessTransactionCompletionReply();
            string url = transURL + ProcessTransactionCompletionBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Taken before the post, as in ProcessTransaction, so the Completion log entry covers
            // the full round trip.
            DateTime requestTime = DateTime.Now;
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            // Logged with type Completion so entries in the shared log can be told apart from
            // ProcessTransaction posts.
            AddTransactionLog(TransactionLogType.Completion, httpReply, requestTime);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Same SUCCESS gate as CloseBatch: any other response copies the transport status and
            // returns without parsing the body.
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return reply;
            }
            // On SUCCESS the four status fields come from the body, replacing nothing else since
            // this reply has no further fields.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of ProcessTransactionCompletion; it logs a Completion entry after the
        /// awaited post, just as the synchronous version does.
        /// </summary>
        public async Task<ProcessTransactionCompletionReply> ProcessTransactionCompletionAsync(ProcessTransactionCompletionRequest request, int timeout = 600)
        {
            ProcessTransactionCompletionReply reply = new ProcessTransactionCompletionReply();
            string url = transURL + ProcessTransactionCompletionBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            DateTime requestTime = DateTime.Now;
            // The awaited post may finish on another thread; the log append that follows is locked
            // inside AddTransactionLog.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            AddTransactionLog(TransactionLogType.Completion, httpReply, requestTime);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Non-SUCCESS responses skip DeSerialize here as well.
            if (httpReply.response.Trim().ToUpper() != "SUCCESS")
            {
                reply.response = httpReply.response;
                reply.responsecode = httpReply.responsecode;
                reply.description = httpReply.description;
                reply.responseurl = httpReply.responseurl;
                return reply;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Looks up a surcharge. There is no SUCCESS check and no log entry, so DeSerialize always
        /// runs on whatever body came back, and the status fields reflect what XMLExtract finds in
        /// that body rather than the HTTP layer's own status.
        /// </summary>
        public GetSurchargeReply GetSurcharge(GetSurchargeRequest request, int timeout = 600)
        {
            GetSurchargeReply reply = new GetSurchargeReply();
            string url = transURL + GetSurchargeBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // The HTTP reply's status fields are not copied onto this reply; only the parsed body
            // and, in debug mode, the raw bodies reach the caller.
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Unconditional: a failed or error post still goes through DeSerialize, with recvdata
            // as the HTTP layer left it.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of GetSurcharge with the same unconditional parsing.
        /// </summary>
        public async Task<GetSurchargeReply> GetSurchargeAsync(GetSurchargeRequest request, int timeout = 600)
        {
            GetSurchargeReply reply = new GetSurchargeReply();
            string url = transURL + GetSurchargeBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Only the post is awaited; the debug copy and DeSerialize run afterward as in the
            // synchronous version.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asks the gateway for a convenience fee; like GetSurcharge it neither checks for SUCCESS
        /// nor logs.
        /// </summary>
        public GetConvenienceFeeReply GetConvenienceFee(GetConvenienceFeeRequest request, int timeout = 600)
        {
            GetConvenienceFeeReply reply = new GetConvenienceFeeReply();
            string url = transURL + GetConvenienceFeeBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // The reply's status fields come only from the parsed body, not from the HTTP reply.
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // DeSerialize also overwrites conveniencefee_receiptlabel, so the default label set by
            // Clear is replaced by the extracted value even when the body has no such tag.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of GetConvenienceFee.
        /// </summary>
        public async Task<GetConvenienceFeeReply> GetConvenienceFeeAsync(GetConvenienceFeeRequest request, int timeout = 600)
        {
            GetConvenienceFeeReply reply = new GetConvenienceFeeReply();
            string url = transURL + GetConvenienceFeeBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Same argument list as the synchronous post, including the proxy settings read from
            // Parent at this moment.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Requests BIN-based counts for a card; the reply's integer counts are parsed with a
        /// fallback of 0.
        /// </summary>
        public GetBINCountReply GetBINCount(GetBINCountRequest request, int timeout = 600)
        {
            GetBINCountReply reply = new GetBINCountReply();
            string url = transURL + GetBINCountBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // No SUCCESS gate: whatever body returns is parsed, so a failed post yields status
            // strings from that body and counts from the 0 fallback.
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Every count in the reply is set here; none keeps a value from before the call.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of GetBINCount.
        /// </summary>
        public async Task<GetBINCountReply> GetBINCountAsync(GetBINCountRequest request, int timeout = 600)
        {
            GetBINCountReply reply = new GetBINCountReply();
            string url = transURL + GetBINCountBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // The awaited post is the only difference; timeout handling and parsing match the
            // synchronous version.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Queries whether a card is a health card; the answer lands in
        /// GetHealthCardReply.HealthCard.
        /// </summary>
        public GetHealthCardReply GetHealthCard(GetHealthCardRequest request, int timeout = 600)
        {
            GetHealthCardReply reply = new GetHealthCardReply();
            string url = transURL + GetHealthCardBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // As with the other lookups, the HTTP reply's status fields are not copied; the reply
            // relies on DeSerialize alone.
            HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            // Parsed without condition; HealthCard falls back to false when the body gives no
            // usable value.
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        /// <summary>
        /// Asynchronous twin of GetHealthCard.
        /// </summary>
        public async Task<GetHealthCardReply> GetHealthCardAsync(GetHealthCardRequest request, int timeout = 600)
        {
            GetHealthCardReply reply = new GetHealthCardReply();
            string url = transURL + GetHealthCardBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
            {
                timeout = 60;
            }
            // Same post arguments as the synchronous version, awaited.
            HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug)
            {
                reply.senddata = httpReply.senddata;
                reply.recvdata = httpReply.recvdata;
            }
            reply.DeSerialize(httpReply.recvdata);
            return reply;
        }

        #endregion


        //classes

        #region ProcessTransactionRequest

        public class ProcessTransactionRequest
        {
            /// <summary>
            /// Sent as its own top-level form parameter by Serialize, outside the XMLData block;
            /// password is handled the same way.
            /// </summary>
            public string username { get; set; }
            /// <summary>
            /// Posted through Utility.defaulted with "" as its third argument, whereas username
            /// goes through Utility.required.
            /// </summary>
            public string password { get; set; }
            /// <summary>
            /// clientid, siteid, priceid and gateid are ints, so Clear sets them to 0 and Serialize
            /// always passes their ToString form, "0" when unset, to optionalxml.
            /// </summary>
            public int clientid { get; set; }
            public int siteid { get; set; }
            public int priceid { get; set; }
            public string key { get; set; }
            /// <summary>
            /// product and key are emitted inside the request XML under their own names.
            /// </summary>
            public string product { get; set; }
            /// <summary>
            /// Sent under the tag "ver" by Serialize but stored as "version" by ToXML and FromXML.
            /// </summary>
            public string version { get; set; }
            public string postype { get; set; }
            /// <summary>
            /// kiosk, readerpresent, pinpadpresent and chipreaderpresent go through
            /// Utility.optionalyesno before being written in Serialize; contactlessreader does not.
            /// </summary>
            public string kiosk { get; set; }
            public string readerpresent { get; set; }
            public string pinpadpresent { get; set; }
            /// <summary>
            /// Unlike the other reader flags, this value is written as given, without
            /// optionalyesno.
            /// </summary>
            public string contactlessreader { get; set; }
            public string chipreaderpresent { get; set; }

            /// <summary>
            /// The three encryption values are written as plain optional elements in the request
            /// XML.
            /// </summary>
            public string encryption_device { get; set; }
            public string encryption_type { get; set; }
            public string encryption_key { get; set; }

            /// <summary>
            /// deviceid sits with the encryption fields in the XML order, while devicemake,
            /// devicemodel and deviceserialno come much later.
            /// </summary>
            public string deviceid { get; set; }
            public string devicemake { get; set; }
            public string devicemodel { get; set; }
            public string deviceserialno { get; set; }
            

            /// <summary>
            /// Sent as first_name and last_name in the gateway request, but as firstname and
            /// lastname by ToXML and FromXML.
            /// </summary>
            public string firstname { get; set; }
            public string lastname { get; set; }
            public string address { get; set; }
            public string city { get; set; }
            public string state { get; set; }
            public string zip { get; set; }
            public string country { get; set; }
            public string phone { get; set; }
            public string email { get; set; }
            public string birthdate { get; set; }
            public string driverlic { get; set; }
            public string ssn { get; set; }
            public string customerid { get; set; }

            /// <summary>
            /// Integer, so an unset gateid is 0 and is still written as "0" by Serialize and ToXML.
            /// </summary>
            public int gateid { get; set; }
            /// <summary>
            /// The property name differs from its tag: Serialize, ToXML and FromXML all use
            /// use_pooled.
            /// </summary>
            public string usepooled { get; set; }
            public string processor_token { get; set; }
            public string temporary_token { get; set; }			
            public string cardtype { get; set; }
            public string corporatecard { get; set; }
            public string trackdata { get; set; }
            public string cardnumber { get; set; }
            public string expmonth { get; set; }
            public string expyear { get; set; }
            public string cvv2 { get; set; }

            public string pinblockdata { get; set; }
            public string pinblock { get; set; }
            public string ksn { get; set; }
            public string checks { get; set; }
            public string micrreader { get; set; }
            public string accttype { get; set; }
            public string checktype { get; set; }
            public string routeno { get; set; }
            public string accountno { get; set; }
            public string checkno { get; set; }
            public string micr { get; set; }
            public string serialno { get; set; }
            public string statecode { get; set; }
            public string achcode { get; set; }
            public string transtype { get; set; }
            public string amount { get; set; }
            /// <summary>
            /// Sent as client_transref in the gateway request, but stored as clienttransref by
            /// ToXML and FromXML.
            /// </summary>
            public string clienttransref { get; set; }
            public string po { get; set; }
            public string salestax { get; set; }
            public string salestaxtype { get; set; }
            public string authcode { get; set; }
            /// <summary>
            /// Copied onto ProcessTransactionReply.cashback after parsing; the reply does not read
            /// cashback from the gateway's body.
            /// </summary>
            public string cashback { get; set; }
            public string surcharge { get; set; }
            public string conveniencefee { get; set; }
            /// <summary>
            /// Becomes ProcessTransactionReply.tip after parsing, taken from here rather than from
            /// the server's reply.
            /// </summary>
            public string gratuity { get; set; }
            public string allow_partial { get; set; }
            public string allow_duplicates { get; set; }

            public string blind_credit { get; set; }
            public string extra_credit { get; set; }
            public string recurring { get; set; }
            public string installmentcount { get; set; }
            public string installmentseqno { get; set; }

            public string billpayment { get; set; }
            public string debtindicator { get; set; }

            /// <summary>
            /// In Serialize each entry becomes its own XML element named by its key, placed after
            /// all the fixed fields; ToXML instead flattens the whole map into one pipe-delimited
            /// value. Keys are used as tag names exactly as they are.
            /// </summary>
            public Dictionary<string, string> industry_specifics { get; set; }
            /// <summary>
            /// Filled by Clear with this machine's first IPv4 address, or its first IPv6 address
            /// when there is no IPv4 one, so each construction and each Clear performs a host-name
            /// lookup.
            /// </summary>
            public string clientip { get; set; }
            public string clerkname { get; set; }
            public string cardpresent { get; set; }
            public string contactless { get; set; }
            public string deferred_authorization { get; set; }
           
            /// <summary>
            /// send_email, send_cc and send_sms pass through optionalyesno in Serialize; cc_email
            /// is written as given.
            /// </summary>
            public string send_email { get; set; }
            public string send_cc { get; set; }
            public string send_sms { get; set; }
            public string cc_email { get; set; }

            /// <summary>
            /// The three EMV values are written as plain optional elements near the end of the
            /// request XML.
            /// </summary>
            public string emvkernel { get; set; }
            public string emvtags { get; set; }
            public string emvmode { get; set; }

            public string company { get; set; }
            public string comment { get; set; }
            public string dllversion { get; set; }

            #region Constructor and Serialization Methods

            /// <summary>
            /// The dictionary has to exist before Clear runs, because Clear calls
            /// industry_specifics.Clear() on it.
            /// </summary>
            public ProcessTransactionRequest()
            {
                industry_specifics = new Dictionary<string, string>();
                Clear();
            }
            /// <summary>
            /// Same dictionary-then-Clear order as the parameterless constructor, with the
            /// credentials assigned last so Clear does not wipe them.
            /// </summary>
            public ProcessTransactionRequest(string Username, string Password)
            {
                industry_specifics = new Dictionary<string, string>();
                Clear();
                username = Username;
                password = Password;
            }
            /// <summary>
            /// Resets every property to an empty string or 0, except clientip, which is recomputed
            /// from the local host. The dictionary is emptied in place rather than replaced.
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                priceid = 0;
                key = "";
                product = "";
                version = "";
                postype = "";
                kiosk = "";
                readerpresent = "";
                pinpadpresent = "";
                contactlessreader = "";
                chipreaderpresent = "";
                encryption_device = "";
                encryption_type = "";
                encryption_key = "";
                deviceid = "";

                firstname = "";
                lastname = "";
                address = "";
                city = "";
                state = "";
                zip = "";
                country = "";
                phone = "";
                email = "";
                birthdate = "";
                driverlic = "";
                ssn = "";
                customerid = "";

                // gateid resets to 0, which Serialize still sends as "0".
                gateid = 0;
                usepooled = "";
                processor_token = "";
                temporary_token = "";

                cardtype = "";
                corporatecard = "";
                trackdata = "";
                cardnumber = "";
                expmonth = "";
                expyear = "";
                cvv2 = "";

                pinblockdata = "";
                pinblock = "";
                ksn = "";
                checks = "";
                micrreader = "";
                accttype = "";
                checktype = "";
                routeno = "";
                accountno = "";
                checkno = "";
                micr = "";
                serialno = "";
                statecode = "";
                achcode = "";
                transtype = "";
                amount = "";
                clienttransref = "";
                po = "";
                salestax = "";
                salestaxtype = "";
                authcode = "";
                cashback = "";
                surcharge = "";
                conveniencefee = "";
                gratuity = "";
                allow_partial = "";
                allow_duplicates = "";

                blind_credit = "";
                extra_credit = "";
                recurring = "";
                installmentcount = "";
                installmentseqno = "";

                billpayment = "";
                debtindicator = "";

                // The only non-empty default set by Clear; it costs a DNS lookup each time Clear
                // runs.
                clientip = GetClientIp();
                clerkname = "";
                cardpresent = "";
                contactless = "";

                send_email = "";
                send_cc = "";
                send_sms = "";
                cc_email = "";

                devicemake = "";
                devicemodel = "";
                deviceserialno = "";

                emvkernel = "";
                emvtags = "";
                emvmode = "";

                dllversion = "";
                deferred_authorization = "";

                company = "";
                comment = "";

                // Empties the existing dictionary, so any other reference a caller holds to it
                // sees the change.
                industry_specifics.Clear();
            }

            private static string GetClientIp()
            {
                try
                {
                    var IPs = Dns.GetHostAddresses(Dns.GetHostName());
                    // An empty address list returns early instead of falling through both
                    // searches.
                    if (IPs.Length == 0) return "";
                    // IPv4 is searched first across the whole list, so an IPv4 address later in
                    // the list still beats an IPv6 address that comes before it.
                    var ip = IPs.FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork) ??
                         IPs.FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetworkV6);

                    // Both searches can come back null when only other address families exist; the
                    // null checks turn that into "".
                    return ip?.ToString() ?? "";
                }
                catch
                {
                    // Any exception from the host-name lookup is swallowed, so construction and
                    // Clear never fail on name resolution.
                    return "";
                }            
            }

            /// <summary>
            /// Produces a local XML snapshot of the request for round-tripping through FromXML: one
            /// element per property under a ProcessTransactionRequest root. It is not the body
            /// posted to the gateway, which Serialize builds with partly different tag names.
            /// </summary>
            public string ToXML()
            {
                var xml = Utility.xml("username", username, true)
                    + Utility.xml("password", password, true)
                    + Utility.xml("clientid", this.clientid.ToString(), true)
                    + Utility.xml("siteid", this.siteid.ToString(), true)
                    + Utility.xml("priceid", this.priceid.ToString(), true)
                    + Utility.xml("key", key, true)
                    + Utility.xml("product", product, true)
                    + Utility.xml("version", version, true)
                    + Utility.xml("postype", postype, true)
                    + Utility.xml("kiosk", kiosk, true)
                    + Utility.xml("readerpresent", readerpresent, true)
                    + Utility.xml("pinpadpresent", pinpadpresent, true)
                    + Utility.xml("contactlessreader", contactlessreader, true)
                    + Utility.xml("chipreaderpresent", chipreaderpresent, true)
                    + Utility.xml("encryption_device", encryption_device, true)
                    + Utility.xml("encryption_type", encryption_type, true)
                    + Utility.xml("encryption_key", encryption_key, true)
                    + Utility.xml("deviceid", deviceid, true)

                    + Utility.xml("firstname", firstname, true)
                    + Utility.xml("lastname", lastname, true)
                    + Utility.xml("address", address, true)
                    + Utility.xml("city", city, true)
                    + Utility.xml("state", state, true)
                    + Utility.xml("zip", zip, true)
                    + Utility.xml("country", country, true)
                    + Utility.xml("phone", phone, true)
                    + Utility.xml("email", email, true)
                    + Utility.xml("birthdate", birthdate, true)
                    + Utility.xml("driverlic", driverlic, true)
                    + Utility.xml("ssn", ssn, true)
                    + Utility.xml("customerid", customerid, true)

                    + Utility.xml("gateid", gateid.ToString(), true)
                    + Utility.xml("use_pooled", usepooled, true)
                    + Utility.xml("processor_token", processor_token, true)
                    + Utility.xml("temporary_token", temporary_token, true)

                    + Utility.xml("cardtype", cardtype, true)
                    + Utility.xml("corporatecard", corporatecard, true)
                    + Utility.xml("trackdata", trackdata, true)
                    + Utility.xml("cardnumber", cardnumber, true)
                    + Utility.xml("expmonth", expmonth, true)
                    + Utility.xml("expyear", expyear, true)                    
                    + Utility.xml("cvv2", cvv2, true)

                    + Utility.xml("pinblockdata", pinblockdata, true)
                    + Utility.xml("pinblock", pinblock, true)
                    + Utility.xml("ksn", ksn, true)
                    + Utility.xml("checks", checks, true)
                    + Utility.xml("micrreader", micrreader, true)
                    + Utility.xml("accttype", accttype, true)
                    + Utility.xml("checktype", checktype, true)
                    + Utility.xml("routeno", routeno, true)
                    + Utility.xml("accountno", accountno, true)
                    + Utility.xml("checkno", checkno, true)
                    + Utility.xml("micr", micr, true)
                    + Utility.xml("serialno", serialno, true)
                    + Utility.xml("statecode", statecode, true)
                    + Utility.xml("achcode", achcode, true)

                    + Utility.xml("transtype", transtype, true)
                    + Utility.xml("amount", amount, true)
                    + Utility.xml("clienttransref", clienttransref, true)
                    + Utility.xml("po", po, true)
                    + Utility.xml("salestax", salestax, true)
                    + Utility.xml("salestaxtype", salestaxtype, true)
                    + Utility.xml("authcode", authcode, true)
                    + Utility.xml("cashback", cashback, true)
                    + Utility.xml("surcharge", surcharge, true)
                    + Utility.xml("conveniencefee", conveniencefee, true)
                    + Utility.xml("gratuity", gratuity, true)
                    + Utility.xml("allow_partial", allow_partial, true)
                    + Utility.xml("allow_duplicates", allow_duplicates, true)

                    + Utility.xml("blind_credit", blind_credit, true)
                    + Utility.xml("extra_credit", extra_credit, true)
                    + Utility.xml("recurring", recurring, true)
                    + Utility.xml("installmentcount", installmentcount, true)
                    + Utility.xml("installmentseqno", installmentseqno, true)

                    + Utility.xml("billpayment", billpayment, true)
                    + Utility.xml("debtindicator", debtindicator, true)

                    + Utility.xml("clientip", clientip, true)
                    + Utility.xml("clerkname", clerkname, true)
                    + Utility.xml("cardpresent", cardpresent, true)
                    + Utility.xml("contactless", contactless, true)

                    + Utility.xml("send_email", send_email, true)
                    + Utility.xml("send_cc", send_cc, true)
                    + Utility.xml("send_sms", send_sms, true)
                    + Utility.xml("cc_email", cc_email, true)

                    + Utility.xml("devicemake", devicemake, true)
                    + Utility.xml("devicemodel", devicemodel, true)
                    + Utility.xml("deviceserialno", deviceserialno, true)

                    + Utility.xml("emvkernel", emvkernel, true)
                    + Utility.xml("emvtags", emvtags, true)
                    + Utility.xml("emvmode", emvmode, true)

                    + Utility.xml("dllversion", dllversion, true)
                    + Utility.xml("deferred_authorization", deferred_authorization, true)
                    + Utility.xml("company", company, true)
                    + Utility.xml("comment", comment, true)

                    + Utility.xml("industry_specifics", Utility.Dictionary2PipeDelimitedMatchedPairs(industry_specifics), true);
                // Wraps all the field elements in a single ProcessTransactionRequest root element,
                // the form FromXML reads back.
                return (Utility.xml("ProcessTransactionRequest", xml, false));
            }
            /// <summary>
            /// Runs Clear first, then reassigns every property from the XML, including clientip, so
            /// the host address Clear computed does not survive. The integer fields are read with
            /// XMLExtractI.
            /// </summary>
            public void FromXML(string xml)
            {
                // Clear also empties industry_specifics, although that dictionary is replaced at
                // the end of this method anyway.
                Clear();
                username = Utility.XMLExtract(xml, "username");
                password = Utility.XMLExtract(xml, "password");
                // XMLExtractI handles the int conversion for clientid, siteid and priceid; its
                // handling of a missing tag decides what these hold afterward.
                clientid = Utility.XMLExtractI(xml, "clientid");
                siteid = Utility.XMLExtractI(xml, "siteid");
                priceid = Utility.XMLExtractI(xml, "priceid");
                key = Utility.XMLExtract(xml, "key");
                product = Utility.XMLExtract(xml, "product");
                version = Utility.XMLExtract(xml, "version");
                postype = Utility.XMLExtract(xml, "postype");
                kiosk = Utility.XMLExtract(xml, "kiosk");
                readerpresent = Utility.XMLExtract(xml, "readerpresent");
                pinpadpresent = Utility.XMLExtract(xml, "pinpadpresent");
                contactlessreader = Utility.XMLExtract(xml, "contactlessreader");
                chipreaderpresent = Utility.XMLExtract(xml, "chipreaderpresent");

                encryption_device = Utility.XMLExtract(xml, "encryption_device");
                encryption_type = Utility.XMLExtract(xml, "encryption_type");
                encryption_key = Utility.XMLExtract(xml, "encryption_key");
                deviceid = Utility.XMLExtract(xml, "deviceid");

                firstname = Utility.XMLExtract(xml, "firstname");
                lastname = Utility.XMLExtract(xml, "lastname");
                address = Utility.XMLExtract(xml, "address");
                city = Utility.XMLExtract(xml, "city");
                state = Utility.XMLExtract(xml, "state");
                zip = Utility.XMLExtract(xml, "zip");
                country = Utility.XMLExtract(xml, "country");
                phone = Utility.XMLExtract(xml, "phone");
                email = Utility.XMLExtract(xml, "email");
                birthdate = Utility.XMLExtract(xml, "birthdate");
                driverlic = Utility.XMLExtract(xml, "driverlic");
                ssn = Utility.XMLExtract(xml, "ssn");
                customerid = Utility.XMLExtract(xml, "customerid");

                gateid = Utility.XMLExtractI(xml, "gateid");
                // Reads the use_pooled tag written by ToXML, not a tag named usepooled.
                usepooled = Utility.XMLExtract(xml, "use_pooled");
                processor_token = Utility.XMLExtract(xml, "processor_token");
                temporary_token = Utility.XMLExtract(xml, "temporary_token");

                cardtype = Utility.XMLExtract(xml, "cardtype");
                corporatecard = Utility.XMLExtract(xml, "corporatecard");
                trackdata = Utility.XMLExtract(xml, "trackdata");
                cardnumber = Utility.XMLExtract(xml, "cardnumber");
                expmonth = Utility.XMLExtract(xml, "expmonth");
                expyear = Utility.XMLExtract(xml, "expyear");
                cvv2 = Utility.XMLExtract(xml, "cvv2");

                pinblockdata = Utility.XMLExtract(xml, "pinblockdata");
                pinblock = Utility.XMLExtract(xml, "pinblock");
                ksn = Utility.XMLExtract(xml, "ksn");

                checks = Utility.XMLExtract(xml, "checks");
                micrreader = Utility.XMLExtract(xml, "micrreader");
                accttype = Utility.XMLExtract(xml, "accttype");
                checktype = Utility.XMLExtract(xml, "checktype");
                routeno = Utility.XMLExtract(xml, "routeno");
                accountno = Utility.XMLExtract(xml, "accountno");
                checkno = Utility.XMLExtract(xml, "checkno");
                micr = Utility.XMLExtract(xml, "micr");
                serialno = Utility.XMLExtract(xml, "serialno");
                statecode = Utility.XMLExtract(xml, "statecode");
                achcode = Utility.XMLExtract(xml, "achcode");

                transtype = Utility.XMLExtract(xml, "transtype");
                amount = Utility.XMLExtract(xml, "amount");
                clienttransref = Utility.XMLExtract(xml, "clienttransref");
                po = Utility.XMLExtract(xml, "po");
                salestax = Utility.XMLExtract(xml, "salestax");
                salestaxtype = Utility.XMLExtract(xml, "salestaxtype");
                authcode = Utility.XMLExtract(xml, "authcode");
                cashback = Utility.XMLExtract(xml, "cashback");
                surcharge = Utility.XMLExtract(xml, "surcharge");
                conveniencefee = Utility.XMLExtract(xml, "conveniencefee");
                gratuity = Utility.XMLExtract(xml, "gratuity");
                allow_partial = Utility.XMLExtract(xml, "allow_partial");
                allow_duplicates = Utility.XMLExtract(xml, "allow_duplicates");

                blind_credit = Utility.XMLExtract(xml, "blind_credit");
                extra_credit = Utility.XMLExtract(xml, "extra_credit");
                recurring = Utility.XMLExtract(xml, "recurring");
                installmentcount = Utility.XMLExtract(xml, "installmentcount");
                installmentseqno = Utility.XMLExtract(xml, "installmentseqno");

                billpayment = Utility.XMLExtract(xml, "billpayment");
                debtindicator = Utility.XMLExtract(xml, "debtindicator");

                // Overwrites the address computed by Clear with the one stored in the XML.
                clientip = Utility.XMLExtract(xml, "clientip");
                clerkname = Utility.XMLExtract(xml, "clerkname");
                cardpresent = Utility.XMLExtract(xml, "cardpresent");
                contactless = Utility.XMLExtract(xml, "contactless");

                send_email = Utility.XMLExtract(xml, "send_email");
                send_cc = Utility.XMLExtract(xml, "send_cc");
                send_sms = Utility.XMLExtract(xml, "send_sms");
                cc_email = Utility.XMLExtract(xml, "cc_email");

                devicemake = Utility.XMLExtract(xml, "devicemake");
                devicemodel = Utility.XMLExtract(xml, "devicemodel");
                deviceserialno = Utility.XMLExtract(xml, "deviceserialno");

                emvkernel = Utility.XMLExtract(xml, "emvkernel");
                emvtags = Utility.XMLExtract(xml, "emvtags");
                emvmode = Utility.XMLExtract(xml, "emvmode");

                dllversion = Utility.XMLExtract(xml, "dllversion");
                deferred_authorization = Utility.XMLExtract(xml, "deferred_authorization");
                company = Utility.XMLExtract(xml, "company");
                comment = Utility.XMLExtract(xml, "comment");

                // The pipe-delimited string that ToXML wrote for the dictionary.
                string industrySpecifics = Utility.XMLExtract(xml, "industry_specifics");
                // Parsed into a new dictionary that replaces the instance Clear just emptied, so
                // earlier references to the old dictionary no longer track this request.
                industry_specifics = Utility.PipeDelimitedMatchedPairs2Dictionary(industrySpecifics);
            }
            /// <summary>
            /// Builds the form-encoded body for the transaction post: username and password as
            /// top-level parameters, and everything else inside an XMLData parameter holding a
            /// URL-encoded &lt;request&gt; document. Null strings are coalesced to "" before use.
            /// </summary>
            public string Serialize()
            {
                // Built first so the extra elements can be appended after all the fixed fields
                // inside <request>.
                string industryXml = "";
                // Inside this loop, key is the loop variable and hides the key property; the later
                // key ?? "" in the request XML reads the property again.
                foreach (string key in industry_specifics.Keys)
                {
                    string value = industry_specifics[key];
                    // A null dictionary value is sent as "", and the key itself becomes the
                    // element name.
                    industryXml += Utility.optionalxml(key, value ?? "");
                }
                // The whole <request> string is passed through UrlEncode once as the XMLData
                // value, after all the elements have been joined.
                string post = Utility.parameters(Utility.@required("username", Utility.UrlEncode(username ?? ""))
                    + Utility.@and(Utility.defaulted("password", Utility.UrlEncode(password ?? ""), ""))
                    + Utility.@and(
                    Utility.@required("XMLData",
                    Utility.UrlEncode(
                        "<request>"
                        + Utility.optionalxml("clientid", this.clientid.ToString())
                        + Utility.optionalxml("siteid", this.siteid.ToString())
                        + Utility.optionalxml("priceid", this.priceid.ToString())
                        + Utility.optionalxml("ver", version ?? "")
                        + Utility.optionalxml("product", product ?? "")
                        + Utility.optionalxml("key", key ?? "")
                        + Utility.optionalxml("postype", postype ?? "")
                        + Utility.optionalxml("kiosk", Utility.optionalyesno(kiosk ?? ""))
                        + Utility.optionalxml("readerpresent", Utility.optionalyesno(readerpresent ?? ""))
                        + Utility.optionalxml("pinpadpresent", Utility.optionalyesno(pinpadpresent ?? ""))
                        + Utility.optionalxml("contactlessreader", contactlessreader ?? "")
                        + Utility.optionalxml("chipreaderpresent", Utility.optionalyesno(chipreaderpresent ?? ""))
                        + Utility.optionalxml("encryption_device", encryption_device ?? "")
                        + Utility.optionalxml("encryption_type", encryption_type ?? "")
                        + Utility.optionalxml("encryption_key", encryption_key ?? "")
                        + Utility.optionalxml("deviceid", deviceid ?? "")
                        + Utility.optionalxml("first_name", firstname ?? "")
                        + Utility.optionalxml("last_name", lastname ?? "")
                        + Utility.optionalxml("address", address ?? "")
                        + Utility.optionalxml("city", city ?? "")
                        + Utility.optionalxml("state", state ?? "")
                        + Utility.optionalxml("zip", zip ?? "")
                        + Utility.optionalxml("country", country ?? "")
                        + Utility.optionalxml("phone", phone ?? "")
                        + Utility.optionalxml("email", email ?? "")
                        + Utility.optionalxml("birthdate", birthdate ?? "")
                        + Utility.optionalxml("driverlic", driverlic ?? "")
                        + Utility.optionalxml("ssn", ssn ?? "")
                        + Utility.optionalxml("customerid", customerid ?? "")
                        + Utility.optionalxml("gateid", this.gateid.ToString())
                        + Utility.optionalxml("use_pooled", usepooled ?? "")
                        + Utility.optionalxml("processor_token", processor_token ?? "")
                        + Utility.optionalxml("temporary_token", temporary_token ?? "")
                        + Utility.optionalxml("cardtype", cardtype ?? "")
                        + Utility.optionalxml("corporatecard", corporatecard ?? "")
                        + Utility.optionalxml("trackdata", trackdata ?? "")
                        + Utility.optionalxml("cardnumber", cardnumber ?? "")
                        + Utility.optionalxml("expmonth", expmonth ?? "")
                        + Utility.optionalxml("expyear", expyear ?? "")
                        + Utility.optionalxml("cvv2", cvv2 ?? "")
                        + Utility.optionalxml("pinblockdata", pinblockdata ?? "")
                        + Utility.optionalxml("pinblock", pinblock ?? "")
                        + Utility.optionalxml("ksn", ksn ?? "")
                        + Utility.optionalxml("checks", checks ?? "")
                        + Utility.optionalxml("micrreader", micrreader ?? "")
                        + Utility.optionalxml("accttype", accttype ?? "")
                        + Utility.optionalxml("checktype", checktype ?? "")
                        + Utility.optionalxml("routeno", routeno ?? "")
                        + Utility.optionalxml("accountno", accountno ?? "")
                        + Utility.optionalxml("checkno", checkno ?? "")
                        + Utility.optionalxml("micr", micr ?? "")
                        + Utility.optionalxml("serialno", serialno ?? "")
                        + Utility.optionalxml("statecode", statecode ?? "")
                        + Utility.optionalxml("achcode", achcode ?? "")
                        + Utility.optionalxml("transtype", transtype ?? "")
                        + Utility.optionalxml("amount", amount ?? "")
                        + Utility.optionalxml("client_transref", clienttransref ?? "")
                        + Utility.optionalxml("po", po ?? "")
                        + Utility.optionalxml("salestax", salestax ?? "")
                        + Utility.optionalxml("salestaxtype", salestaxtype ?? "")
                        + Utility.optionalxml("authcode", authcode ?? "")
                        + Utility.optionalxml("cashback", cashback ?? "")
                        + Utility.optionalxml("surcharge", surcharge ?? "")
                        + Utility.optionalxml("conveniencefee", conveniencefee ?? "")
                        + Utility.optionalxml("gratuity", gratuity ?? "")
                        + Utility.optionalxml("allow_partial", allow_partial ?? "")
                        + Utility.optionalxml("allow_duplicates", allow_duplicates ?? "")
                        + Utility.optionalxml("blind_credit", blind_credit ?? "")
                        + Utility.optionalxml("extra_credit", extra_credit ?? "")
                        + Utility.optionalxml("recurring", recurring ?? "")
                        + Utility.optionalxml("installmentcount", installmentcount ?? "")
                        + Utility.optionalxml("installmentseqno", installmentseqno ?? "")
                        + Utility.optionalxml("billpayment", billpayment ?? "")
                        + Utility.optionalxml("debtindicator", debtindicator ?? "")
                        + Utility.optionalxml("clientip", clientip ?? "")
                        + Utility.optionalxml("clerkname", clerkname ?? "")
                        + Utility.optionalxml("cardpresent", cardpresent ?? "")
                        + Utility.optionalxml("contactless", contactless ?? "")
                        + Utility.optionalxml("send_email", Utility.optionalyesno(send_email ?? ""))
                        + Utility.optionalxml("send_cc", Utility.optionalyesno(send_cc ?? ""))
                        + Utility.optionalxml("send_sms", Utility.optionalyesno(send_sms ?? ""))
                        + Utility.optionalxml("cc_email", cc_email ?? "")
                        + Utility.optionalxml("devicemake", devicemake ?? "")
                        + Utility.optionalxml("devicemodel", devicemodel ?? "")
                        + Utility.optionalxml("deviceserialno", deviceserialno ?? "")
                        + Utility.optionalxml("emvkernel", emvkernel ?? "")
                        + Utility.optionalxml("emvtags", emvtags ?? "")
                        + Utility.optionalxml("emvmode", emvmode ?? "")
                        + Utility.optionalxml("dllversion", dllversion ?? "")
                        + Utility.optionalxml("company", company ?? "")
                        + Utility.optionalxml("comment", comment ?? "")
                        + Utility.optionalxml("deferred_authorization", deferred_authorization ?? "")
                        + industryXml
                        + "</request>"))));
                // The returned string is used unchanged as the post body by ProcessTransaction and
                // ProcessTransactionAsync.
                return post;
            }
            #endregion
        }//ProcessTransactionRequest

        #endregion

        #region CloseBatchRequest

        /// <summary>
        /// Uses public fields rather than properties, unlike the other request classes.
        /// </summary>
        public class CloseBatchRequest
		{
			/// <summary>
			/// username, password and batchnumber are fed to UrlEncode without null-coalescing;
			/// Clear sets them to "", so they reach it non-null unless a caller assigns null.
			/// </summary>
			public string username;
			public string password;
			/// <summary>
			/// An int, so Serialize always sends its ToString form, "0" when unset.
			/// </summary>
			public int siteid;
			public string batchnumber;

			/// <summary>
			/// Clear gives all four fields empty or zero values.
			/// </summary>
			public CloseBatchRequest()
			{
				Clear();
			}
			/// <summary>
			/// Clear runs first, then all four values are assigned, so the order of the two steps
			/// keeps the supplied values.
			/// </summary>
			public CloseBatchRequest(string Username, string Password, int SiteId, string BatchNumber)
			{
				Clear();
				username = Username;
				password = Password;
				siteid = SiteId;
				batchnumber = BatchNumber;
			}
			/// <summary>
			/// Only four fields, reset to "" or 0.
			/// </summary>
			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				batchnumber = "";			
			}

			/// <summary>
			/// Four parameters: username and siteid go through required, password and batchnumber
			/// through defaulted with "" as the third argument.
			/// </summary>
			public string Serialize()
			{
				string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
					+ Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
					+ Utility.and(Utility.required("siteid", Utility.UrlEncode(siteid.ToString())))
					+ Utility.and(Utility.defaulted("batchnumber", Utility.UrlEncode(batchnumber), "")));	
				return post;
			}
		}//CloseBatchRequest

		#endregion

        #region ProcessTransactionCompletionRequest

        /// <summary>
        /// Identifies the earlier transaction by gateid and carries emvtags to the completion
        /// endpoint.
        /// </summary>
        public class ProcessTransactionCompletionRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            /// <summary>
            /// Passed to required as its ToString form, so an unset 0 is sent as "0".
            /// </summary>
            public int gateid { get; set; }
            public string emvtags { get; set; }

            /// <summary>
            /// Clear sets the strings to "" and gateid to 0.
            /// </summary>
            public ProcessTransactionCompletionRequest()
            {
                Clear();
            }
            public void Clear()
            {
                username = "";
                password = "";
                gateid = 0;
                emvtags = "";
            }

            /// <summary>
            /// username and gateid go through required, password and emvtags through defaulted with
            /// an empty third argument.
            /// </summary>
            public string Serialize()
            {
                string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
                    + Utility.and(Utility.required("gateid", Utility.UrlEncode(gateid.ToString())))
                    + Utility.and(Utility.defaulted("emvtags", Utility.UrlEncode(emvtags), "")));
                return post;
            }
        }//ProcessTransactionCompletionRequest

        #endregion

        #region GetSurchargeRequest

        /// <summary>
        /// Input for the surcharge lookup; the card can be given by number, track data or EMV tags,
        /// each sent only through defaulted.
        /// </summary>
        public class GetSurchargeRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            public int clientid { get; set; }
            public int siteid { get; set; }
            public string cardnumber { get; set; }
            public string trackdata { get; set; }
            public string emvtags { get; set; }
            public int gateid { get; set; }
            public string encryption_type { get; set; }
            public string transtype { get; set; }
            public string amount { get; set; }
            public string cardpresent { get; set; }
            public string state { get; set; }
            public string country { get; set; }
            /// <summary>
            /// Sent last in the parameter list, after country and state.
            /// </summary>
            public string b2b { get; set; }

            public GetSurchargeRequest()
            {
                Clear();
            }

            /// <summary>
            /// Resets every field; transtype and amount get non-empty defaults rather than "".
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                cardnumber = "";
                trackdata = "";
                emvtags = "";
                gateid = 0;
                encryption_type = "";
                // An untouched request still sends transtype SALE and amount 0.00.
                transtype = "SALE";
                amount = "0.00";
                cardpresent = "";
                state = "";
                country = "";
                b2b = "";
            }

            public string Serialize()
            {
                // gateid 0 is turned into "" before defaulted, so an unset gateid is handled like
                // an empty string field. clientid and siteid instead pass "0" with "0" as the
                // third argument. Note that country is written before state.
                string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
                    + Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("cardnumber", Utility.UrlEncode(cardnumber), ""))
                    + Utility.and(Utility.defaulted("trackdata", Utility.UrlEncode(trackdata), ""))
                    + Utility.and(Utility.defaulted("gateid", (gateid == 0) ? "" : Utility.UrlEncode(gateid.ToString()), ""))
                    + Utility.and(Utility.defaulted("emvtags", Utility.UrlEncode(emvtags), ""))
                    + Utility.and(Utility.defaulted("encryption_type", Utility.UrlEncode(encryption_type), ""))
                    + Utility.and(Utility.defaulted("transtype", Utility.UrlEncode(transtype), ""))
                    + Utility.and(Utility.defaulted("amount", Utility.UrlEncode(amount), ""))
                    + Utility.and(Utility.defaulted("cardpresent", Utility.UrlEncode(cardpresent), ""))
                    + Utility.and(Utility.defaulted("country", Utility.UrlEncode(country), ""))
                    + Utility.and(Utility.defaulted("state", Utility.UrlEncode(state), ""))
                    + Utility.and(Utility.defaulted("b2b", Utility.UrlEncode(b2b), "")));
                return post;
            }
        }//GetSurchargeRequest

        #endregion

        #region GetConvenienceFeeRequest

        /// <summary>
        /// Input for the convenience-fee lookup; it extends the surcharge fields with paymenttype,
        /// recurring and pin.
        /// </summary>
        public class GetConvenienceFeeRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            public int clientid { get; set; }
            public int siteid { get; set; }
            public string cardnumber { get; set; }
            public string trackdata { get; set; }
            public string emvtags { get; set; }
            public int gateid { get; set; }
            public string encryption_type { get; set; }
            public string paymenttype { get; set; }
            public string transtype { get; set; }
            public string amount { get; set; }
            public string cardpresent { get; set; }
            public string recurring { get; set; }
            /// <summary>
            /// Sent as the last parameter through defaulted with an empty third argument.
            /// </summary>
            public string pin { get; set; }


            public GetConvenienceFeeRequest()
            {
                Clear();
            }

            /// <summary>
            /// Resets every field to its default.
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                cardnumber = "";
                trackdata = "";
                emvtags = "";
                gateid = 0;
                encryption_type = "";
                paymenttype = "";
                // Unlike GetSurchargeRequest, transtype starts empty; only amount gets the 0.00
                // default.
                transtype = "";
                amount = "0.00";
                cardpresent = "";
                recurring = "";
                pin = "";
            }

            public string Serialize()
            {
                // Same gateid rule as the surcharge request: 0 becomes "" before defaulted, while
                // clientid and siteid are sent as ToString with "0" as the default.
                string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
                    + Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("cardnumber", Utility.UrlEncode(cardnumber), ""))
                    + Utility.and(Utility.defaulted("trackdata", Utility.UrlEncode(trackdata), ""))
                    + Utility.and(Utility.defaulted("gateid", (gateid == 0) ? "" : Utility.UrlEncode(gateid.ToString()), ""))
                    + Utility.and(Utility.defaulted("emvtags", Utility.UrlEncode(emvtags), ""))
                    + Utility.and(Utility.defaulted("encryption_type", Utility.UrlEncode(encryption_type), ""))
                    + Utility.and(Utility.defaulted("paymenttype", Utility.UrlEncode(paymenttype), ""))
                    + Utility.and(Utility.defaulted("transtype", Utility.UrlEncode(transtype), ""))
                    + Utility.and(Utility.defaulted("amount", Utility.UrlEncode(amount), ""))
                    + Utility.and(Utility.defaulted("cardpresent", Utility.UrlEncode(cardpresent), ""))
                    + Utility.and(Utility.defaulted("recurring", Utility.UrlEncode(recurring), ""))
                    + Utility.and(Utility.defaulted("pin", Utility.UrlEncode(pin), "")));
                return post;
            }
        }//GetConvenienceFeeRequest
      
        #endregion

        #region GetBINCountRequest

        /// <summary>
        /// Input for the BIN-count lookup: credentials, ids, the card identifiers and transtype.
        /// </summary>
        public class GetBINCountRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            public int clientid { get; set; }
            public int siteid { get; set; }
            public string cardnumber { get; set; }
            public string trackdata { get; set; }
            public string emvtags { get; set; }
            public int gateid { get; set; }
            public string encryption_type { get; set; }
            public string transtype { get; set; }


            public GetBINCountRequest()
            {
                Clear();
            }

            /// <summary>
            /// Every field starts empty or 0; unlike the surcharge request, transtype has no
            /// non-empty default.
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                cardnumber = "";
                trackdata = "";
                emvtags = "";
                gateid = 0;
                encryption_type = "";
                transtype = "";
            }

            public string Serialize()
            {
                // Follows the same parameter order and gateid-to-empty rule as the surcharge
                // request, ending with transtype.
                string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
                    + Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("cardnumber", Utility.UrlEncode(cardnumber), ""))
                    + Utility.and(Utility.defaulted("trackdata", Utility.UrlEncode(trackdata), ""))
                    + Utility.and(Utility.defaulted("gateid", (gateid == 0) ? "" : Utility.UrlEncode(gateid.ToString()), ""))
                    + Utility.and(Utility.defaulted("emvtags", Utility.UrlEncode(emvtags), ""))
                    + Utility.and(Utility.defaulted("encryption_type", Utility.UrlEncode(encryption_type), ""))
                    + Utility.and(Utility.defaulted("transtype", Utility.UrlEncode(transtype), "")));
                return post;
            }
        }//GetBINCountRequest

        #endregion

        #region GetHealthCardRequest

        /// <summary>
        /// Input for the health-card check: credentials, ids and the card identifiers only.
        /// </summary>
        public class GetHealthCardRequest
        {
            public string username { get; set; }
            public string password { get; set; }
            public int clientid { get; set; }
            public int siteid { get; set; }
            public string cardnumber { get; set; }
            public string trackdata { get; set; }
            public string emvtags { get; set; }
            public int gateid { get; set; }
            public string encryption_type { get; set; }


            public GetHealthCardRequest()
            {
                Clear();
            }

            /// <summary>
            /// Resets all fields to "" or 0.
            /// </summary>
            public void Clear()
            {
                username = "";
                password = "";
                clientid = 0;
                siteid = 0;
                cardnumber = "";
                trackdata = "";
                emvtags = "";
                gateid = 0;
                encryption_type = "";
            }

            public string Serialize()
            {
                // Here gateid is not mapped to "" when 0; it is passed as its ToString with "0" as
                // the third argument, like clientid and siteid. It is also placed before
                // cardnumber, unlike in the other lookup requests.
                string post = Utility.parameters(Utility.required("username", Utility.UrlEncode(username))
                    + Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), ""))
                    + Utility.and(Utility.defaulted("clientid", Utility.UrlEncode(clientid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("siteid", Utility.UrlEncode(siteid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("gateid", Utility.UrlEncode(gateid.ToString()), "0"))
                    + Utility.and(Utility.defaulted("cardnumber", Utility.UrlEncode(cardnumber), ""))
                    + Utility.and(Utility.defaulted("trackdata", Utility.UrlEncode(trackdata), ""))
                    + Utility.and(Utility.defaulted("emvtags", Utility.UrlEncode(emvtags), ""))
                    + Utility.and(Utility.defaulted("encryption_type", Utility.UrlEncode(encryption_type), "")));
                return post;
            }
        }//GetHealthCardRequest

        #endregion

        #region ProcessTransactionReply

        /// <summary>
        /// Result of ProcessTransaction. The transport status fields are copied in by Transact, the
        /// gateway fields are parsed by DeSerialize, and ECC extras go into additionalfields. All
        /// strings start as "" after construction.
        /// </summary>
        public class ProcessTransactionReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string authcode;
			/// <summary>
			/// Set to "E" by Transact when the gateway answered ERROR without a gateid; otherwise
			/// taken from the approved tag.
			/// </summary>
			public string approved;
			public string cvv2reply;
			public string avsreply;
			public string gateid;		
			public string bankid;
			public string corporatecardindicator;
			public string invoiceno;
			public string firstname;
			public string lastname;
			public string cardtype;
			public string last4;
			public string expmonth;
			public string expyear;
			public string processor_token;
			public string approvedhsaamt;
			public string approvedamt;
			/// <summary>
			/// Read from the bal tag, or from balance when bal comes back blank.
			/// </summary>
			public string bal;
			/// <summary>
			/// Not parsed from the reply: DeSerialize copies the request's gratuity here and the
			/// request's cashback into cashback.
			/// </summary>
			public string tip;
			public string cashback;		
			public string returncheckservicecharge;
			//Intended for debugging use only
			public string senddata;
			/// <summary>
			/// Filled only when debug is on; otherwise it stays "" even though the body was parsed.
			/// </summary>
			public string recvdata;
			public string emvreplytags;
			/// <summary>
			/// Keys are upper-cased tag names from the ECCresponse block; GetAdditionalField
			/// applies the same upper-casing on lookup.
			/// </summary>
			public Dictionary<string, string> additionalfields;
			/// <summary>
			/// Copied from the HTTP reply by Transact regardless of the gateway's answer; Clear
			/// resets it to false.
			/// </summary>
			public bool postfailed = false;
			public string postexception = "";

			/// <summary>
			/// The dictionary is created before Clear, because Clear calls
			/// additionalfields.Clear().
			/// </summary>
			public ProcessTransactionReply()
			{
				additionalfields = new Dictionary<string, string>();
				Clear();
			}

			/// <summary>
			/// Resets every field, including the transport and debug fields, and empties
			/// additionalfields in place.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				authcode = "";
				approved = "";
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
				tip = "";
				cashback = "";				
				returncheckservicecharge = "";
				senddata = "";
				recvdata = "";
				emvreplytags = "";
				postfailed = false;
				postexception = "";
				additionalfields.Clear();
			}

			/// <summary>
			/// Searches source for tag and stores any non-blank result under the upper-cased tag,
			/// replacing an earlier value for that key. Blank or whitespace-only content is
			/// dropped, so a tag sent empty never appears. Example: lanenumber with content 3
			/// stores LANENUMBER = 3.
			/// </summary>
			public void AddAdditionalField(string source, string tag)
			{
				var content = Utility.XMLExtract(source, tag);
				// Returning here leaves any value already stored under this key untouched.
				if (string.IsNullOrWhiteSpace(content))
					return;
				// Add on a new key and overwrite on an existing one, so a repeated tag keeps the
				// last value instead of throwing.
				if (!additionalfields.ContainsKey(tag.ToUpper()))
					additionalfields.Add(tag.ToUpper(), content);
				else
					additionalfields[tag.ToUpper()] = content;
			}

			/// <summary>
			/// The tag is upper-cased before the lookup, so "message1" and "MESSAGE1" find the same
			/// entry; an absent key gives "" rather than throwing.
			/// </summary>
			public string GetAdditionalField(string tag)
			{
				return additionalfields.ContainsKey(tag.ToUpper()) ? additionalfields[tag.ToUpper()] : "";
			}

            /// <summary>
            /// Fills the gateway fields from the body. It does not touch response, responsecode,
            /// description, responseurl, senddata, recvdata, postfailed or postexception, which
            /// Transact sets from the HTTP reply. The request is needed because tip and cashback
            /// echo what was sent.
            /// </summary>
            internal void DeSerialize(string xml, ProcessTransactionRequest request)
            {
                authcode = Utility.XMLExtract(xml, "authcode");
                approved = Utility.XMLExtract(xml, "approved");
                cvv2reply = Utility.XMLExtract(xml, "cvv2reply");
                avsreply = Utility.XMLExtract(xml, "avsreply");
                // Kept as a string here, although the request's gateid is an int.
                gateid = Utility.XMLExtract(xml, "gateid");
                bankid = Utility.XMLExtract(xml, "bankid");
                corporatecardindicator = Utility.XMLExtract(xml, "corporatecardindicator");
                invoiceno = Utility.XMLExtract(xml, "invoiceno");
                firstname = Utility.XMLExtract(xml, "firstname");
                lastname = Utility.XMLExtract(xml, "lastname");
                cardtype = Utility.XMLExtract(xml, "cardtype");
                last4 = Utility.XMLExtract(xml, "last4");
                expmonth = Utility.XMLExtract(xml, "expmonth");
                expyear = Utility.XMLExtract(xml, "expyear");
                processor_token = Utility.XMLExtract(xml, "processor_token");
                approvedhsaamt = Utility.XMLExtract(xml, "approvedhsaamt");
                approvedamt = Utility.XMLExtract(xml, "approvedamt");
                bal = Utility.XMLExtract(xml, "bal");
                // Falls back only when bal is null, empty or whitespace; when both tags are
                // present, bal wins.
                if (string.IsNullOrWhiteSpace(bal))
                {
                    //handle gifts that come back with "balance"
                    bal = Utility.XMLExtract(xml, "balance");
                }
                emvreplytags = Utility.XMLExtract(xml, "emvreplytags");
                returncheckservicecharge = Utility.XMLExtract(xml, "returncheckservicecharge");
                // Taken from the request because the gateway body is never searched for gratuity
                // or cashback.
                tip = request.gratuity;
                cashback = request.cashback;

                //handle ECC stuff if available
                string ecc = Utility.XMLExtract(xml, "ECCresponse");
                // The ECCresponse content is itself searched for sub-tags. When the block is blank
                // nothing is added and additionalfields stays empty.
                if (!string.IsNullOrWhiteSpace(ecc))
                {
                    AddAdditionalField(ecc, "financialinstitution");
                    AddAdditionalField(ecc, "referencenumber");
                    AddAdditionalField(ecc, "addlreceiptinfo");
                    AddAdditionalField(ecc, "transactiondatetime");
                    AddAdditionalField(ecc, "lanenumber");
                    AddAdditionalField(ecc, "message1");
                    AddAdditionalField(ecc, "message2");
                    AddAdditionalField(ecc, "message3");
                    AddAdditionalField(ecc, "printreceipt");
                    // returncheckservicecharge is also read at the top level above; this stores
                    // the ECC copy in additionalfields and leaves the top-level field as it was.
                    AddAdditionalField(ecc, "returncheckservicecharge");
                    AddAdditionalField(ecc, "authorizationcode");
                    // This responsecode goes only into additionalfields under RESPONSECODE; the
                    // reply's own responsecode field still holds the transport value.
                    AddAdditionalField(ecc, "responsecode");
                    AddAdditionalField(ecc, "thirdpartyref");
                }
            }
        }//ProcessTransactionReply

		#endregion

        #region CloseBatchReply

        /// <summary>
        /// Result of CloseBatch: status fields and the returned datablock, plus the debug copies of
        /// the raw bodies.
        /// </summary>
        public class CloseBatchReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			/// <summary>
			/// Filled only when the post answered SUCCESS; otherwise it stays "".
			/// </summary>
			public string datablock;

			//Intended for debugging use only
			public string senddata;
			public string recvdata;

			/// <summary>
			/// Clear sets every field to "" so an unparsed reply has no null strings.
			/// </summary>
			public CloseBatchReply()
			{
				Clear();
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				datablock = "";

				senddata = "";
				recvdata = "";
			}

			/// <summary>
			/// Called only after a SUCCESS post; it overwrites all four status fields with the
			/// values in the body and reads datablock.
			/// </summary>
			internal void DeSerialize(string xml)
			{
				response = Utility.XMLExtract(xml, "response");
				responsecode = Utility.XMLExtract(xml, "responsecode");
				description = Utility.XMLExtract(xml, "description");
				responseurl = Utility.XMLExtract(xml, "responseurl");
				datablock = Utility.XMLExtract(xml, "datablock");
			}
		}//CloseBatchReply

		#endregion

        #region ProcessTransactionCompletionReply

        /// <summary>
        /// Result of ProcessTransactionCompletion: the four status strings from the completion
        /// endpoint plus the debug copies of the raw bodies.
        /// </summary>
        public class ProcessTransactionCompletionReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;

            //Intended for debugging use only
            public string senddata;
            public string recvdata;

            /// <summary>
            /// Resets the status and debug fields to "".
            /// </summary>
            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";

                senddata = "";
                recvdata = "";
            }

            /// <summary>
            /// Called only on SUCCESS and replaces the status fields that Transact would otherwise
            /// copy from the HTTP reply.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");
            }
        }//ProcessTransactionCompletionReply

        #endregion

        #region GetSurchargeReply

        /// <summary>
        /// Result of GetSurcharge: status fields, the amount and surcharge returned by the gateway,
        /// and a message, all strings.
        /// </summary>
        public class GetSurchargeReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;

            public string senddata;
            public string recvdata;
            /// <summary>
            /// Taken from the reply body, not from the request's amount.
            /// </summary>
            public string amount;
            public string surcharge;
            public string surcharge_message;


            /// <summary>
            /// Clear sets every string to "".
            /// </summary>
            public GetSurchargeReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                senddata = "";
                recvdata = "";
                amount = "";
                surcharge = "";
                surcharge_message = "";
            }

            /// <summary>
            /// Each field is set from the body on every call, so status fields reflect only what
            /// the body contains.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                amount = Utility.XMLExtract(xml, "amount");
                surcharge = Utility.XMLExtract(xml, "surcharge");
                surcharge_message = Utility.XMLExtract(xml, "surcharge_message");
            }
        }//GetSurchargeReply

        #endregion

        #region GetConvenienceFeeReply


        /// <summary>
        /// Result of GetConvenienceFee: status fields, the fee, its message, a receipt label and
        /// the ruleid.
        /// </summary>
        public class GetConvenienceFeeReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;

            public string senddata;
            public string recvdata;
            public string amount;
            public string conveniencefee;
            public string conveniencefee_message;
            public string conveniencefee_receiptlabel;
            /// <summary>
            /// Read as a string from the ruleid tag, with no conversion.
            /// </summary>
            public string ruleid;
            

            /// <summary>
            /// Clear sets all fields to "" except the receipt label.
            /// </summary>
            public GetConvenienceFeeReply()
            {
                Clear();
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                senddata = "";
                recvdata = "";
                amount = "";
                conveniencefee = "";
                conveniencefee_message = "";
                // The default label holds only until DeSerialize, which always replaces it with
                // the extracted value.
                conveniencefee_receiptlabel = "Convenience Fee:";
                ruleid = "";
            }

            /// <summary>
            /// All fields, the receipt label included, are reassigned from the body.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                amount = Utility.XMLExtract(xml, "amount");
                conveniencefee = Utility.XMLExtract(xml, "conveniencefee");
                conveniencefee_message = Utility.XMLExtract(xml, "conveniencefee_message");
                conveniencefee_receiptlabel = Utility.XMLExtract(xml, "conveniencefee_receiptlabel");
                ruleid = Utility.XMLExtract(xml, "ruleid");
            }
        }//GetConvenienceFeeReply

        #endregion

        #region GetBINCountReply


        /// <summary>
        /// Result of GetBINCount: status strings, a message, and integer counts per card category.
        /// </summary>
        public class GetBINCountReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;

            public string senddata;
            public string recvdata;
            public string message;
            /// <summary>
            /// NRecords and the category counts are ints; missing or unreadable values come back as
            /// the 0 fallback passed to safe_str_to_int.
            /// </summary>
            public int NRecords;
            public int DebitCount;
            public int CheckCount;
            public int CreditCount;
            public int PrepaidCount;
            public int BusinessCount;
            public int InternationalCount;
            public int GiftCount;
            public int EBTCount;
            public int HealthCount;
            public int WICCount;

            /// <summary>
            /// Resets the strings to "" and every count to 0.
            /// </summary>
            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                senddata = "";
                recvdata = "";

                message = "";
                NRecords = 0;
                DebitCount = 0;
                CheckCount = 0;
                CreditCount = 0;
                PrepaidCount = 0;
                BusinessCount = 0;
                InternationalCount = 0;
                GiftCount = 0;
                EBTCount = 0;
                HealthCount = 0;
                WICCount = 0;
            }

            /// <summary>
            /// The status strings and message are copied as extracted; each count goes through
            /// safe_str_to_int.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                message = Utility.XMLExtract(xml, "message");
                // 0 is passed as the fallback for every count, so a tag that cannot be read shows
                // the same 0 as a real zero.
                NRecords = Utility.safe_str_to_int(Utility.XMLExtract(xml, "NRecords"), 0);
                DebitCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "DebitCount"), 0);
                CheckCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "CheckCount"), 0);
                CreditCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "CreditCount"), 0);
                PrepaidCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "PrepaidCount"), 0);
                BusinessCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "BusinessCount"), 0);
                InternationalCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "InternationalCount"), 0);
                GiftCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "GiftCount"), 0);
                EBTCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "EBTCount"), 0);
                HealthCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "HealthCount"), 0);
                WICCount = Utility.safe_str_to_int(Utility.XMLExtract(xml, "WICCount"), 0);
            }
        }//GetBINCountReply

        #endregion

        #region GetHealthCardReply


        /// <summary>
        /// Result of GetHealthCard: status strings, a message, a record count and the HealthCard
        /// flag.
        /// </summary>
        public class GetHealthCardReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;

            public string senddata;
            public string recvdata;
            public string message;
            public int NRecords;
            /// <summary>
            /// Parsed with safe_str_to_bool and false as the fallback.
            /// </summary>
            public bool HealthCard;

            /// <summary>
            /// Resets the strings to "", NRecords to 0 and HealthCard to false.
            /// </summary>
            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                senddata = "";
                recvdata = "";

                message = "";
                NRecords = 0;
                HealthCard = false;
            }

            /// <summary>
            /// Same status parsing as the other lookup replies, plus NRecords and HealthCard.
            /// </summary>
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");

                message = Utility.XMLExtract(xml, "message");
                NRecords = Utility.safe_str_to_int(Utility.XMLExtract(xml, "NRecords"), 0);
                // A missing or unreadable HealthCard tag yields the false fallback, the same as an
                // explicit negative answer.
                HealthCard = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "HealthCard"), false);
            }
        }//GetHealthCardReply

        #endregion

		#region TransactionLog

		/// <summary>
		/// Tells log entries apart: ProcessTransaction and its async twin write Transaction,
		/// ProcessTransactionCompletion and its async twin write Completion, and the other calls do
		/// not log.
		/// </summary>
		public enum TransactionLogType
        {
            Transaction,
            Completion
        }

        /// <summary>
        /// Read-only record of one logged post; the setters are private, so values are fixed by the
        /// constructor.
        /// </summary>
        public class TransactionLog
		{
			public DateTime RequestTime { get; private set; }
			public DateTime ResponseTime { get; private set; }
			public TransactionLogType TransactionType { get; private set; }
			public string Request { get; private set; }
			public string Response { get; private set; }

			/// <summary>
			/// Stores the values as given; Request and Response are the HTTP reply's senddata and
			/// recvdata, not the debug-gated copies on the reply objects.
			/// </summary>
			public TransactionLog(TransactionLogType transactionType, string request, string response, DateTime requestTime, DateTime responseTime)
			{
				RequestTime = requestTime;
				ResponseTime = responseTime;
				TransactionType = transactionType;
				Request = request;
				Response = response;
			}
		}

		/// <summary>
		/// Exposes the live static list itself, shared by all Transact instances in the process.
		/// Entries accumulate, and nothing in this class removes them.
		/// </summary>
		public static List<TransactionLog> TransactionLogs { get { return _transactionLogs; } }
		/// <summary>
		/// Readonly only fixes which list object is held; its contents still grow with each logged
		/// post.
		/// </summary>
		private static readonly List<TransactionLog> _transactionLogs = new List<TransactionLog>();

		/// <summary>
		/// Logs one transaction or completion post, with the posted and received bodies; writers
		/// lock the list, since async calls can finish at the same time.
		/// </summary>
		private static void AddTransactionLog(TransactionLogType transactionType, HttpPostReply httpReply, DateTime requestTime)
		{
			// The lock object is the list itself. DateTime.Now here becomes ResponseTime, so
			// ResponseTime minus RequestTime covers the post and the reply's status copy
			// beforehand.
			lock (_transactionLogs)
				_transactionLogs.Add(new TransactionLog(transactionType, httpReply.senddata, httpReply.recvdata, requestTime, DateTime.Now));
		}

		#endregion

	}//Transact
}//TaldeTo
