/*
 * Wraps a set of reporting endpoints of a web service. Each report has a request class that turns
 * itself into URL-encoded form data, a reply class that parses the XML answer, and a synchronous
 * and an asynchronous method that post the request to statsURL plus a fixed path and fill the
 * reply. Connection settings (URLs, proxy, debug flag) are not stored here but forwarded to a
 * TaldeTo parent, which is created on first access if none was supplied. Every call runs in the
 * same order: serialize, post, copy raw traffic when debug is on, then either copy the transport
 * status on failure or deserialize the body on success. List-valued replies are built inside
 * string property setters that scan the XML for closing tags case-insensitively and turn each
 * segment into a record object, swallowing any exception and keeping whatever was parsed before
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Security;


namespace TaldeTo
{
	/// <summary>
	/// Holds no connection settings of its own. Every setting property reads and writes through
	/// Parent, so two Reports objects built on the same TaldeTo share URLs, proxy and debug flag,
	/// and a change made through one is seen by the other. Each report method creates a fresh reply
	/// object per call, so apart from Parent and the path fields nothing is kept between calls.
	/// </summary>
	public class Reports
	{
    /// <summary>
    /// Forwards to Parent.transURL. Both accessors create a default TaldeTo when Parent is null, so
    /// even reading a setting attaches a new parent. A parent assigned afterwards replaces that
    /// one, and values already set on the replaced parent are no longer seen.
    /// </summary>
    public string transURL
    {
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
    /// <summary>
    /// Base address that every report method in this class puts in front of its path field by plain
    /// concatenation. With a statsURL of "X", GetDailySummary posts to
    /// "X/wswebservices/reports.asmx/GetDailySummary". No separator is added, so a value ending in
    /// a slash produces a double slash in the result.
    /// </summary>
    public string statsURL
    {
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
    /// <summary>
    /// Forwarded to Parent and passed, together with UsePreconfigProxy, to every Utility.HttpPost
    /// and Utility.HttpPostAsync call made by the report methods.
    /// </summary>
    public IWebProxy Proxy
    {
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
    /// <summary>
    /// Forwarded to Parent like the other settings and handed to each post call next to Proxy; how
    /// the two are combined is left to Utility.
    /// </summary>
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
    /// <summary>
    /// When true, each report method copies the raw posted and received text into the reply's
    /// senddata and recvdata; when false those fields stay empty strings. The async methods read
    /// this flag only after the post has completed, so a change made while a call is pending
    /// affects that call.
    /// </summary>
    public bool debug
    {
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
    /// Public and null until set or until one of the properties above creates a default TaldeTo on
    /// first use. Assigning null later only means a fresh default parent is created on the next
    /// settings access.
    /// </summary>
    public TaldeTo Parent = null;

    /// <summary>
    /// Paths appended to statsURL, one per report. They are internal instance fields rather than
    /// constants, so code in the same assembly can point one Reports object at a different endpoint
    /// without changing any other instance.
    /// </summary>
    internal string GetBatchHistoryBaseUrl = "/wswebservices/reports.asmx/GetBatchHistory2";
    internal string GetSettledBatchHistoryBaseUrl = "/wswebservices/reports.asmx/GetSettledBatchHistory";
    internal string GetDailySummaryBaseUrl = "/wswebservices/reports.asmx/GetDailySummary";
    internal string GetBatchSummaryBaseUrl = "/wswebservices/reports.asmx/GetBatchSummary2";
    internal string SearchTransactionsBaseUrl = "/wswebservices/reports.asmx/SearchTransactions5";
    internal string GetTransactionDetailsBaseUrl = "/wswebservices/reports.asmx/GetTransactionDetails4";
    internal string GetOpenAuthsBaseUrl = "/wswebservices/reports.asmx/GetOpenAuths2";
    internal string GetClosedBatchTransactionsBaseUrl = "/wswebservices/reports.asmx/GetClosedBatchTransactions2";
    internal string GetOpenBatchBaseUrl = "/wswebservices/reports.asmx/GetOpenBatch2";

    /// <summary>
    /// Leaves Parent null; it is created lazily by the first settings access.
    /// </summary>
    public Reports()
    {
    }
    /// <summary>
    /// Assigning debug through the forwarding property creates a default Parent at once and stores
    /// the flag there.
    /// </summary>
    public Reports(bool Debug)
    {
      debug = Debug;
    }
    /// <summary>
    /// Both assignments go through the forwarding properties, so the first one creates the default
    /// Parent and the second writes into that same instance.
    /// </summary>
    public Reports(string transurl, string statsurl)
    {
      transURL = transurl;
      statsURL = statsurl;
    }
    /// <summary>
    /// Same as the two-URL constructor; the debug flag ends up on the Parent created by the first
    /// assignment.
    /// </summary>
    public Reports(string transurl, string statsurl, bool Debug)
    {
      transURL = transurl;
      statsURL = statsurl;
      debug = Debug;
    }
    /// <summary>
    /// Shares the given parent's settings instead of creating new ones. Passing null is accepted
    /// and leads to the same lazy creation as the parameterless constructor.
    /// </summary>
    public Reports(TaldeTo parent)
    {
      Parent = parent;
    }

    /// <summary>
    /// One entry of a batch history reply. Every value, counts and amounts included, is kept as the
    /// raw text of its XML tag; nothing is converted, so callers parse numbers themselves.
    /// </summary>
    public class BatchRecord  //get batch history
    {
      public string id;
      public string batchdate;
      public string merchantid;
      public string batchnumber;
      public string recordcount;
      public string amount;
      public string salescount;
      public string salesamount;
      public string refundcount;
      public string refundamount;
      public string responsecode;
      public string responsetext;
      public string errorcodes;
      public string errordata;

      /// <summary>
      /// Runs Clear so every field starts as an empty string rather than null.
      /// </summary>
      public BatchRecord()
      {
        Clear();
      }
      /// <summary>
      /// Resets every field to an empty string; the constructor relies on it and a caller can use
      /// it to reuse an instance.
      /// </summary>
      public void Clear()
      {
        id = "";
        batchdate = "";
        merchantid = "";
        batchnumber = "";
        recordcount = "";
        amount = "";
        salescount = "";
        salesamount = "";
        refundcount = "";
        refundamount = "";
        responsecode = "";
        responsetext = "";
        errorcodes = "";
        errordata = "";
      }
    }
    /// <summary>
    /// Holds the same text-only fields as the first six of BatchRecord and is filled from
    /// SettledBatchRecord elements by GetSettledBatchHistoryReply.
    /// </summary>
    public class SettledBatchRecord //get "settled" batch history which does not show the amounts of the sales and credits
    {
      public string id;
      public string batchdate;
      public string merchantid;
      public string batchnumber;
      public string recordcount;
      public string amount;

      public SettledBatchRecord()
      {
        Clear();
      }
      /// <summary>
      /// Resets all six fields to empty strings.
      /// </summary>
      public void Clear()
      {
        id = "";
        batchdate = "";
        merchantid = "";
        batchnumber = "";
        recordcount = "";
        amount = "";
      }
    }
    /// <summary>
    /// One transaction inside a batch, used by the open authorization, closed batch and open batch
    /// replies. gateid and siteid are the only integer fields; the parsers convert them from text,
    /// while everything else stays as the raw tag text.
    /// </summary>
    public class BatchTransaction  //get batch transactions
    {
      public int gateid;
      public string transactiondate;
      public string transtype;
      public string processor;
      public int siteid;
      public string approved;
      public string cardtype;
      public string cardid;
      public string cardnumber;
      public string amount;
      public string authcode;
      public string cvv2reply;
      public string avsreply;
      public string trackindicator;
      public string requestingip;
      public string firstname;
      public string lastname;
      public string address;
      public string city;
      public string state;
      public string zip;
      public string country;
      public string phone;
      public string email;
      public string clerkname;
      public string clienttransref;
      public string batchno;
      public string voided;
      public string po;
      public string salestax;
      public string salestaxtype;
      public string tip;
      public string giftbalance;
      public string cashback;
      public string surcharge;
      public string conveniencefee;
      public string company;

      /// <summary>
      /// Runs Clear so the integers start at 0 and every string is empty.
      /// </summary>
      public BatchTransaction()
      {
        Clear();
      }
      /// <summary>
      /// gateid and siteid go back to 0 and every string to empty, so a record whose parse stops
      /// early still has no null fields.
      /// </summary>
      public void Clear()
      {
        gateid = 0;
        transactiondate = "";
        transtype = "";
        processor = "";
        siteid = 0;
        approved = "";
        cardtype = "";
        cardid = "";
        cardnumber = "";
        amount = "";
        authcode = "";
        cvv2reply = "";
        avsreply = "";
        trackindicator = "";
        requestingip = "";
        firstname = "";
        lastname = "";
        address = "";
        city = "";
        state = "";
        zip = "";
        country = "";
        phone = "";
        email = "";
        clerkname = "";
        clienttransref = "";
        batchno = "";
        voided = "";
        po = "";
        salestax = "";
        salestaxtype = "";
        tip = "";
        giftbalance = "";
        cashback = "";
        surcharge = "";
        conveniencefee = "";
        company = "";
      }
    }
    /// <summary>
    /// Full transaction record shared by search results and the single-transaction details reply.
    /// Unlike the other record types it uses auto-properties; besides the two integers it has one
    /// bool, fraudactive, and the rest are text.
    /// </summary>
    public class Transaction    //get single transaction details and search results
    {
      public int gateid { get; set; }
      public string transactiondate { get; set; }
      public string transtype { get; set; }
      public string processor { get; set; }
      public int siteid { get; set; }
      public string approved { get; set; }
      public string cardtype { get; set; }
      public string cardpresent { get; set; }
      public string proc_code { get; set; }
      public string cardid { get; set; }
      public string cardnumber { get; set; }
      public string amount { get; set; }
      public string authcode { get; set; }
      public string cvv2reply { get; set; }
      public string avsreply { get; set; }
      public string checkid { get; set; }
      public string checkno { get; set; }
      public string routeno { get; set; }
      public string accountnumber { get; set; }
      public string trackindicator { get; set; }
      public string voided { get; set; }
      public string requestingip { get; set; }
      public string remoteip { get; set; }
      public string firstname { get; set; }
      public string lastname { get; set; }
      public string address { get; set; }
      public string city { get; set; }
      public string state { get; set; }
      public string zip { get; set; }
      public string country { get; set; }
      public string phone { get; set; }
      public string email { get; set; }
      public string proc_response { get; set; }
      public string clerkname { get; set; }
      public string po { get; set; }
      public string salestax { get; set; }
      public string salestaxtype { get; set; }
      public string tip { get; set; }
      public string clienttransref { get; set; }
      public string giftbalance { get; set; }
      public string cashback { get; set; }
      public string surcharge { get; set; }
      public string conveniencefee { get; set; }
      public string checktype { get; set; }
      public string statecode { get; set; }
      public string company { get; set; }
      public string comment { get; set; }
      public string merchantdescriptor { get; set; }
      public string merchantdescriptorcity { get; set; }
      public string merchantdescriptorstate { get; set; }
      public bool fraudactive { get; set; }
      public string fraudstatus { get; set; }
      /// <summary>
      /// Clear runs here so every string property starts empty and fraudactive false before a
      /// parser assigns anything.
      /// </summary>
      public Transaction()
      {
        Clear();
      }
      /// <summary>
      /// Resets each property to its empty value; the details reply relies on this so that fields a
      /// failed parse never reached read as empty.
      /// </summary>
      public void Clear()
      {
        gateid = 0;
        transactiondate = "";
        transtype = "";
        processor = "";
        siteid = 0;
        approved = "";
        cardtype = "";
        cardpresent = "";
        proc_code = "";
        cardid = "";
        cardnumber = "";
        amount = "";
        authcode = "";
        cvv2reply = "";
        avsreply = "";
        checkid = "";
        checkno = "";
        routeno = "";
        accountnumber = "";
        trackindicator = "";
        voided = "";
        requestingip = "";
        remoteip = "";
        firstname = "";
        lastname = "";
        address = "";
        city = "";
        state = "";
        zip = "";
        country = "";
        phone = "";
        email = "";
        proc_response = "";
        clerkname = "";
        po = "";
        salestax = "";
        salestaxtype = "";
        tip = "";
        clienttransref = "";
        giftbalance = "";
        cashback = "";
        surcharge = "";
        conveniencefee = "";
        checktype = "";
        statecode = "";
        company = "";
        comment = "";
        merchantdescriptor = "";
        merchantdescriptorcity = "";
        merchantdescriptorstate = "";
        fraudactive = false;
        fraudstatus = "";
      }

    }

    /******************************  Request/Reply Classes  ************************/
    /******************************      Get Batch History  *******************************/
    public class GetBatchHistoryRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch history.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch history.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway ID associated with the batch/transaction
      /// </summary>
      public int siteid;
      /// <summary>
      /// Query starting date
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date
      /// </summary>
      public string enddate;

      /// <summary>
      /// Resets to empty credentials and dates and siteid 0; both constructors call it first.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
        startdate = "";
        enddate = "";
      }

      public GetBatchHistoryRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear first so the object is in its reset state, then copies the arguments in as
      /// given, null included.
      /// </summary>
      public GetBatchHistoryRequest(string Username, string Password, int SiteId, string StartDate, string EndDate)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
        startdate = StartDate;
        enddate = EndDate;
      }
      /// <summary>
      /// Builds the form body in the fixed order username, password, siteid, startdate, enddate.
      /// Text fields go through Utility.UrlEncode, so characters such as &amp; or = in a password
      /// cannot split the body into extra fields; siteid is sent as its decimal ToString output,
      /// which holds only digits and possibly a minus sign. username and the dates use required,
      /// password and siteid use defaulted with "" and "0", and every field after the first is
      /// wrapped in Utility.and.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate)))
          );
      }
    }
    /// <summary>
    /// Outcome of a batch history call. On a transport failure the calling method sets only
    /// response, responsecode, description and responseurl and batches stays empty; on success
    /// DeSerialize fills the status fields from the body and parses the batch list. senddata and
    /// recvdata are set only in debug mode.
    /// </summary>
    public class GetBatchHistoryReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public List<BatchRecord> batches;
      public string senddata;
      public string recvdata;
      /// <summary>
      /// Raw inner text of the Batches element, kept next to the parsed list; written only by the
      /// Batches setter and by Clear.
      /// </summary>
      internal string _Batches;

      public GetBatchHistoryReply()
      {
        Clear();
      }
      /// <summary>
      /// Replaces batches with a new empty list instead of emptying the old one, so a list
      /// reference a caller took earlier keeps its contents.
      /// </summary>
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        batches = new List<BatchRecord>();
        senddata = "";
        recvdata = "";
        _Batches = "";
      }
      /// <summary>
      /// Assigning this property is what parses: the setter stores the text, replaces batches with
      /// a fresh list and, for non-empty text, splits it into BatchRecord entries. Reading it only
      /// returns the stored text.
      /// </summary>
      internal string Batches
      {
        get { return _Batches;  }
        set
        {
          _Batches = value;
          batches = new List<BatchRecord>();
          // Null or empty text leaves batches as the new empty list and skips the scan.
          if (!String.IsNullOrEmpty(value))
          {
            // Any exception during the scan is swallowed; batches then keeps the records added
            // before the failure and the caller sees no error.
            try
            {
              // s is an upper-cased copy used only to find closing tags regardless of case, and d
              // keeps the original casing for extraction. String.ToUpper maps each UTF-16 char to
              // exactly one char, so an index found in s points at the same place in d.
              string s = (_Batches ?? "").ToUpper();
              string d = (_Batches ?? "");
              // Each pass removes one record from the front of both copies, so the loop ends once
              // no closing tag is left; any text after the last closing tag is ignored.
              while (s.Contains("</BATCHRECORD>"))
              {
                // 14 is the length of "</BATCHRECORD>", so t runs from the current start through
                // the end of that closing tag. For d = "<BatchRecord><ID>7</ID></BatchRecord>..."
                // the closing tag starts at index 23 and t is the first 37 characters. Any text
                // before the opening tag, such as whitespace, sits at the start of t.
                string t = d.Substring(0, s.IndexOf("</BATCHRECORD>") + 14);
                // Both copies drop the same number of characters, which keeps their indices
                // aligned for the next IndexOf on s.
                s = s.Remove(0, t.Length);
                d = d.Remove(0, t.Length);

                // Each field is looked up by tag name inside t only, so values belonging to a
                // later record cannot be picked up for this one.
                BatchRecord entry = new BatchRecord();
                entry.id = Utility.XMLExtract(t, "ID");
                entry.batchdate = Utility.XMLExtract(t, "BatchDate");
                entry.merchantid = Utility.XMLExtract(t, "MerchantID");
                entry.batchnumber = Utility.XMLExtract(t, "BatchNumber");
                entry.recordcount = Utility.XMLExtract(t, "RecordCount");
                entry.amount = Utility.XMLExtract(t, "Amount");
                entry.salescount = Utility.XMLExtract(t, "SalesCount");
                entry.salesamount = Utility.XMLExtract(t, "SalesAmount");
                entry.refundcount = Utility.XMLExtract(t, "RefundCount");
                entry.refundamount = Utility.XMLExtract(t, "RefundAmount");
                entry.responsecode = Utility.XMLExtract(t, "ResponseCode");
                entry.responsetext = Utility.XMLExtract(t, "ResponseText");
                entry.errorcodes = Utility.XMLExtract(t, "ErrorCodes");
                entry.errordata = Utility.XMLExtract(t, "ErrorData");
                batches.Add(entry);
              }
            }
            catch { }
          }
        }
      }
      /// <summary>
      /// Reads the four status fields from the body and then hands the Batches element's inner text
      /// to the parsing setter. The status values come from the XML even though the calling method
      /// has already seen a success status from the transport.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        Batches = Utility.XMLExtract(xml, "Batches");
      }
    }
    /// <summary>
    /// Posts the serialized request to statsURL plus GetBatchHistoryBaseUrl and returns a filled
    /// reply; a non-success transport status is reported through the reply's status fields rather
    /// than as an exception from this method. Serialize is called on the request directly, so it
    /// must not be null.
    /// </summary>
    public async Task<GetBatchHistoryReply> GetBatchHistoryAsync(GetBatchHistoryRequest request, int timeout = 60)
    {
      GetBatchHistoryReply reply = new GetBatchHistoryReply();

      string url = statsURL + GetBatchHistoryBaseUrl;

      string postdata = request.Serialize();
      // A timeout of 0 is turned into the 60 default; any other value, negative ones included, is
      // passed through unchanged.
      if (timeout == 0) timeout = 60;
      // Proxy and UsePreconfigProxy are read from Parent at this moment, so each call uses
      // whatever settings are current when it starts.
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      // Raw traffic is copied before the status check, so it is available for failed calls as well
      // as successful ones.
      if (debug)
      {
        reply.senddata = httpReply.senddata;
        reply.recvdata = httpReply.recvdata;
      }
      // The comparison ignores case and surrounding whitespace, so "success" or " SUCCESS " both
      // count as success. Any other value returns the reply with the four transport status fields
      // copied and the record list left empty.
      if (httpReply.response.Trim().ToUpper() != "SUCCESS")
      {
        reply.response = httpReply.response;
        reply.responsecode = httpReply.responsecode;
        reply.description = httpReply.description;
        reply.responseurl = httpReply.responseurl;
        return reply;      
      }
      // On success the status fields are taken from recvdata by DeSerialize, not from httpReply.
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }
 
    /// <summary>
    /// Blocking counterpart of GetBatchHistoryAsync that runs the same steps through
    /// Utility.HttpPost; the two versions have to be changed together to keep their results the
    /// same.
    /// </summary>
    public GetBatchHistoryReply GetBatchHistory(GetBatchHistoryRequest request, int timeout = 60)
    {
      GetBatchHistoryReply reply = new GetBatchHistoryReply();

      string url = statsURL + GetBatchHistoryBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
      {
        reply.senddata = httpReply.senddata;
        reply.recvdata = httpReply.recvdata;
      }
      // Same case-insensitive, trimmed comparison as the async version; on failure the reply
      // carries only the transport status.
      if (httpReply.response.Trim().ToUpper() != "SUCCESS")
      {
        reply.response = httpReply.response;
        reply.responsecode = httpReply.responsecode;
        reply.description = httpReply.description;
        reply.responseurl = httpReply.responseurl;
        return reply;
      }
      else
      {
        // Parses the body only on the success branch, exactly as the async method does.
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }
    /******************************      Get Settled Batch History  *******************************/
    public class GetSettledBatchHistoryRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch history.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch history.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway ID associated with the batch/transaction
      /// </summary>
      public int siteid;
      /// <summary>
      /// Query starting date
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date
      /// </summary>
      public string enddate;
      /// <summary>
      /// Set to ID field on call to get more records
      /// </summary>
      public int previousbatchid;

      /// <summary>
      /// Resets previousbatchid to 0 together with the other fields, so a new request starts
      /// without a previous ID.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
        startdate = "";
        enddate = "";
        previousbatchid = 0;
      }

      public GetSettledBatchHistoryRequest()
      {
        Clear();
      }
      /// <summary>
      /// PreviousBatchID is an int while SettledBatchRecord.id is text, so an ID taken from a reply
      /// has to be parsed before it can be passed here.
      /// </summary>
      public GetSettledBatchHistoryRequest(string Username, string Password, int SiteId, string StartDate, string EndDate, int PreviousBatchID)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
        startdate = StartDate;
        enddate = EndDate;
        previousbatchid = PreviousBatchID;
      }
      /// <summary>
      /// Same field order and encoding as the batch history request, with previousbatchid appended
      /// last through defaulted with "0", as plain ToString output.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate))) +
          Utility.and(Utility.defaulted("previousbatchid", previousbatchid.ToString(), "0"))
          );
      }
    }
    /// <summary>
    /// Same shape as GetBatchHistoryReply, but the list holds SettledBatchRecord entries taken from
    /// the SettledBatches element.
    /// </summary>
    public class GetSettledBatchHistoryReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public List<SettledBatchRecord> settledbatches;
      public string senddata;
      public string recvdata;
      internal string _SettledBatches;

      public GetSettledBatchHistoryReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        // A new list is assigned here too, leaving any list previously handed to a caller
        // untouched.
        settledbatches = new List<SettledBatchRecord>();
        senddata = "";
        recvdata = "";
        _SettledBatches = "";
      }
      /// <summary>
      /// Parses like GetBatchHistoryReply.Batches: storing the text rebuilds settledbatches, and
      /// reading returns the stored text.
      /// </summary>
      internal string SettledBatches
      {
        get { return _SettledBatches; }
        set
        {
          _SettledBatches = value;
          settledbatches = new List<SettledBatchRecord>();
          if (!String.IsNullOrEmpty(value))
          {
            try
            {
              // Upper-case copy for the tag search and original-case copy for extraction, kept the
              // same length so indices match.
              string s = (_SettledBatches ?? "").ToUpper();
              string d = (_SettledBatches ?? "");
              while (s.Contains("</SETTLEDBATCHRECORD>"))
              {
                // 21 is the length of "</SETTLEDBATCHRECORD>"; if the first closing tag starts at
                // index 40, t is the first 61 characters, closing tag included, and both copies
                // then lose those 61 characters.
                string t = d.Substring(0, s.IndexOf("</SETTLEDBATCHRECORD>") + 21);
                s = s.Remove(0, t.Length);
                d = d.Remove(0, t.Length);

                SettledBatchRecord entry = new SettledBatchRecord();
                entry.id = Utility.XMLExtract(t, "ID");
                entry.batchdate = Utility.XMLExtract(t, "BatchDate");
                entry.merchantid = Utility.XMLExtract(t, "MerchantID");
                entry.batchnumber = Utility.XMLExtract(t, "BatchNumber");
                entry.recordcount = Utility.XMLExtract(t, "RecordCount");
                entry.amount = Utility.XMLExtract(t, "Amount");
                settledbatches.Add(entry);
              }
            }
            catch { }
          }
        }
      }
      /// <summary>
      /// Reads the status fields and then routes the SettledBatches element through the parsing
      /// setter.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        SettledBatches = Utility.XMLExtract(xml, "SettledBatches");
      }
    }
    /// <summary>
    /// Same flow as GetBatchHistoryAsync against GetSettledBatchHistoryBaseUrl: serialize, post,
    /// copy debug traffic, then return the transport status or the parsed body.
    /// </summary>
    public async Task<GetSettledBatchHistoryReply> GetSettledBatchHistoryAsync(GetSettledBatchHistoryRequest request, int timeout = 60)
    {
      GetSettledBatchHistoryReply reply = new GetSettledBatchHistoryReply();

      string url = statsURL + GetSettledBatchHistoryBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
      {
        reply.senddata = httpReply.senddata;
        reply.recvdata = httpReply.recvdata;
      }
      // Only a trimmed, case-insensitive SUCCESS leads to parsing the body.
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
    /// Blocking counterpart of GetSettledBatchHistoryAsync using Utility.HttpPost.
    /// </summary>
    public GetSettledBatchHistoryReply GetSettledBatchHistory(GetSettledBatchHistoryRequest request, int timeout = 60)
    {
      GetSettledBatchHistoryReply reply = new GetSettledBatchHistoryReply();

      string url = statsURL + GetSettledBatchHistoryBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /******************************      Get Daily Summary  *******************************/
    public class GetDailySummaryRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string password;
      /// <summary>
      /// metabankid, bankid, clientid and siteid are numeric filters, all 0 after Clear and each
      /// sent through defaulted with "0" as plain ToString output.
      /// </summary>
      public int metabankid;
      public int bankid;
      public int clientid;
      public int siteid;
      /// <summary>
      /// Query starting date
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date
      /// </summary>
      public string enddate;

      /// <summary>
      /// Resets credentials and dates to empty strings and all four numeric filters to 0.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        metabankid = 0;
        bankid = 0;
        clientid = 0;
        siteid = 0;
        startdate = "";
        enddate = "";
      }

      public GetDailySummaryRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear, then stores the eight arguments as given.
      /// </summary>
      public GetDailySummaryRequest(string Username, string Password, int MetaBankId, int BankId, int ClientId, int SiteId, string StartDate, string EndDate)
      {
        Clear();
        username = Username;
        password = Password;
        metabankid = MetaBankId;
        bankid = BankId;
        clientid = ClientId;
        siteid = SiteId;
        startdate = StartDate;
        enddate = EndDate;
      }
      /// <summary>
      /// Sends the four identifiers between password and the dates, in the order metabankid,
      /// bankid, clientid, siteid; the dates are URL-encoded and go through required.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("metabankid", metabankid.ToString(), "0")) +
          Utility.and(Utility.defaulted("bankid", bankid.ToString(), "0")) +
          Utility.and(Utility.defaulted("clientid", clientid.ToString(), "0")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate)))
          );
      }
    }
    /// <summary>
    /// Flat reply: every total is a single text value read from a lowercase tag of the same name.
    /// There is no record list and no parsing setter, so the values are not converted to numbers.
    /// </summary>
    public class GetDailySummaryReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public string totaltransactions;
      public string salesamount;
      public string creditamount;
      public string netamount;
      public string netvisa;
      public string netmastercard;
      public string netamex;
      public string netdiscover;
      public string netdiners;
      public string netjcb;
      public string netpindebit;
      public string netpaperchecks;
      public string netelectronicchecks;
      public string netgiftcards;
      public string senddata;
      public string recvdata;

      public GetDailySummaryReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        totaltransactions = "";
        salesamount = "";
        creditamount = "";
        netamount = "";
        netvisa = "";
        netmastercard = "";
        netamex = "";
        netdiscover = "";
        netdiners = "";
        netjcb = "";
        netpindebit = "";
        netpaperchecks = "";
        netelectronicchecks = "";
        netgiftcards = "";
        senddata = "";
        recvdata = "";
      }
      /// <summary>
      /// Reads the status fields and then each total from the body directly, with no inner element
      /// to split.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        totaltransactions = Utility.XMLExtract(xml, "totaltransactions");
        salesamount = Utility.XMLExtract(xml, "salesamount");
        creditamount = Utility.XMLExtract(xml, "creditamount");
        netamount = Utility.XMLExtract(xml, "netamount");
        netvisa = Utility.XMLExtract(xml, "netvisa");
        netmastercard = Utility.XMLExtract(xml, "netmastercard");
        netamex = Utility.XMLExtract(xml, "netamex");
        netdiscover = Utility.XMLExtract(xml, "netdiscover");
        netdiners = Utility.XMLExtract(xml, "netdiners");
        netjcb = Utility.XMLExtract(xml, "netjcb");
        netpindebit = Utility.XMLExtract(xml, "netpindebit");
        netpaperchecks = Utility.XMLExtract(xml, "netpaperchecks");
        netelectronicchecks = Utility.XMLExtract(xml, "netelectronicchecks");
        netgiftcards = Utility.XMLExtract(xml, "netgiftcards");
      }
    }
    /// <summary>
    /// Posts to statsURL plus GetDailySummaryBaseUrl; a non-success transport status leaves every
    /// total as an empty string.
    /// </summary>
    public async Task<GetDailySummaryReply> GetDailySummaryAsync(GetDailySummaryRequest request, int timeout = 60)
    {
      GetDailySummaryReply reply = new GetDailySummaryReply();

      string url = statsURL + GetDailySummaryBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetDailySummaryAsync using Utility.HttpPost.
    /// </summary>
    public GetDailySummaryReply GetDailySummary(GetDailySummaryRequest request, int timeout = 60)
    {
      GetDailySummaryReply reply = new GetDailySummaryReply();

      string url = statsURL + GetDailySummaryBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }


    /******************************      Get Batch Summary  *******************************/
    public class GetBatchSummaryRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch summaries.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch summaries.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway Id that the batch is associated with.
      /// </summary>
      public int siteid;
      /// <summary>
      /// Query starting date.
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date. 
      /// </summary>
      public string enddate;

      /// <summary>
      /// Resets credentials and dates to empty strings and siteid to 0.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
        startdate = "";
        enddate = "";
      }

      public GetBatchSummaryRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear, then stores the five arguments unchanged.
      /// </summary>
      public GetBatchSummaryRequest(string Username, string Password, int SiteId, string StartDate, string EndDate)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
        startdate = StartDate;
        enddate = EndDate;
      }
      /// <summary>
      /// Same field order and encoding as GetBatchHistoryRequest: username, password, siteid,
      /// startdate, enddate.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate)))
          );
      }
    }
    /// <summary>
    /// Unlike GetBatchHistoryReply, batches here is one text value read from the lowercase batches
    /// tag, next to the recordcount and amount totals; it is not split into records.
    /// </summary>
    public class GetBatchSummaryReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public string batches;
      public string recordcount;
      public string amount;
      public string senddata;
      public string recvdata;

      public GetBatchSummaryReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        batches = "";
        recordcount = "";
        amount = "";
        senddata = "";
        recvdata = "";
      }
      /// <summary>
      /// Reads the status fields and the three summary values straight from the body.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        batches = Utility.XMLExtract(xml, "batches");
        recordcount = Utility.XMLExtract(xml, "recordcount");
        amount = Utility.XMLExtract(xml, "amount");
      }
    }
    /// <summary>
    /// Posts to statsURL plus GetBatchSummaryBaseUrl and follows the shared order: serialize, post,
    /// debug copy, status check, deserialize.
    /// </summary>
    public async Task<GetBatchSummaryReply> GetBatchSummaryAsync(GetBatchSummaryRequest request, int timeout = 60)
    {
      GetBatchSummaryReply reply = new GetBatchSummaryReply();

      string url = statsURL + GetBatchSummaryBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetBatchSummaryAsync using Utility.HttpPost.
    /// </summary>
    public GetBatchSummaryReply GetBatchSummary(GetBatchSummaryRequest request, int timeout = 60)
    {
      GetBatchSummaryReply reply = new GetBatchSummaryReply();

      string url = statsURL + GetBatchSummaryBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /******************************      Search Transactions *******************************/
    public class SearchTransactionsRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string password;
      public int clientid;
      /// <summary>
      /// Gateway ID associated with the transaction
      /// </summary>
      public int siteid;
      /// <summary>
      /// Query starting date
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date
      /// </summary>
      public string enddate;
      /// <summary>
      /// Set to a customer's first name to return specific transactions -or- leave empty for all
      /// </summary>
      public string firstname;
      /// <summary>
      /// Set to a customer's last name to return specific transactions -or- leave empty for all
      /// </summary>
      public string lastname;
      /// <summary>
      /// Set to a customer's city to return specific transactions -or- leave empty for all
      /// </summary>
      public string city;
      public string state;
      public string zip;
      public string email;
      /// <summary>
      /// Set the amount value to match transactions by amount or leave empty for all
      /// </summary>
      public string amount;
      public string clienttransref;
      public string transtype;
      /// <summary>
      /// Set the card number to search transactions by card number or search by a portion of the card number using the cardpart field.
      /// </summary>
      public string cardnumber;
      /// <summary>
      /// Set the card id to narrow searches to specific credit cards or leave blank for all
      /// </summary>
      public string cardid;
      /// <summary>
      /// Used together with cardnumber as the existing note on that field describes; empty after
      /// Clear and placed in the search fragment.
      /// </summary>
      public string cardpart;
      /// <summary>
      /// Set the server value to limit searches to transactions processed by this terminal or leave empty for all
      /// </summary>
      public string clerkname;
      public int gateid;
      /// <summary>
      /// set to 1 to receive records in most recent order, set to 0 to receive records in oldest order
      /// </summary>
      public string reverseorder;
      /// <summary>
      /// Sent as a form field outside searchxml, as its decimal value; Clear sets it to 0.
      /// </summary>
      public int maxrecords;
      /// <summary>
      /// Set to true to only receive the total count of transactions for this search query
      /// </summary>
      public bool recordcountonly;
      /// <summary>
      /// recurid, paymenttype, approved, hide_voids, company and merchantdescriptor are further
      /// filters that end up inside the search fragment, empty or 0 after Clear.
      /// </summary>
      public int recurid;
      public string paymenttype;
      public string approved;
      public string hide_voids;
      public string company;
      public string merchantdescriptor;

      /// <summary>
      /// Unlike most requests here, Clear fills startdate and enddate with today's date in MM/dd/yy
      /// form, so a freshly built request covers the current day. The slashes in that custom format
      /// are replaced by the current culture's date separator, so the text differs on cultures
      /// using another separator. reverseorder starts as "1"; every other filter starts empty or 0.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        clientid = 0;
        siteid = 0;
        startdate = DateTime.Today.ToString("MM/dd/yy");
        enddate = DateTime.Today.ToString("MM/dd/yy");
        firstname = "";
        lastname = "";
        city = "";
        state = "";
        zip = "";
        email = "";
        amount = "";
        clienttransref = "";
        transtype = "";
        cardnumber = "";
        cardid = "";
        cardpart = "";
        clerkname = "";
        gateid = 0;
        reverseorder = "1";
        maxrecords = 0;
        recordcountonly = false;
        recurid = 0;
        paymenttype = "";
        approved = "";
        hide_voids = "";
        company = "";
        merchantdescriptor = "";
      }

      /// <summary>
      /// There is no parameterised constructor, so callers set the filters on the fields after
      /// construction.
      /// </summary>
      public SearchTransactionsRequest()
      {
        Clear();
      }
      /// <summary>
      /// Only the credentials, the dates, recordcountonly and maxrecords are form fields. Every
      /// other filter is packed into a single searchxml field. clerkname is sent under the name
      /// "server". clientid goes through optionalxml; the other filters use xml with true as their
      /// last argument. Every value is URL-encoded, searchxml as a whole.
      /// </summary>
      public string Serialize()
      {
        // recordcountonly is written as the literal text true or false and maxrecords as its
        // decimal value, both outside the search fragment; username and the dates are URL-encoded
        // on their own.
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate))) +
          Utility.and(Utility.required("recordcountonly", recordcountonly ? "true" : "false")) +
          Utility.and(Utility.required("maxrecords", maxrecords.ToString())) +
          Utility.and(Utility.required("searchxml", Utility.UrlEncode(
              "<search>" +
                Utility.optionalxml("clientid", clientid.ToString()) +
                Utility.xml("siteid", siteid.ToString(), true) +
                Utility.xml("firstname", firstname, true) +
                Utility.xml("lastname", lastname, true) +
                Utility.xml("city", city, true) +
                Utility.xml("state", state, true) +
                Utility.xml("zip", zip, true) +
                Utility.xml("email", email, true) +
                Utility.xml("amount", amount, true) +
                Utility.xml("clienttransref", clienttransref, true) +
                Utility.xml("transtype", transtype, true) +
                Utility.xml("cardnumber", cardnumber, true) +
                Utility.xml("cardid", cardid, true) +
                Utility.xml("cardpart", cardpart, true) +
                Utility.xml("server", clerkname, true) +
                Utility.xml("gateid", gateid.ToString(), true) +
                Utility.xml("reverseorder", reverseorder, true) +
                Utility.xml("recurid", recurid.ToString(), true) +
                Utility.xml("paymenttype", paymenttype, true) +
                Utility.xml("approved", approved, true) +
                Utility.xml("hide_voids", hide_voids, true) +
                Utility.xml("company", company, true) +
                Utility.xml("merchantdescriptor", merchantdescriptor, true) +
              "</search>"
          )))
          );
      }

    }

    /// <summary>
    /// recordcount is an auto-property while the other status fields are plain fields; DeSerialize
    /// sets it first and the Transactions setter may then overwrite it.
    /// </summary>
    public class SearchTransactionsReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public string recordcount { get; set; }
      public List<Transaction> transactions;
      public string senddata;
      public string recvdata;
      internal string _Transactions;

      public SearchTransactionsReply()
      {
        Clear();
      }
      /// <summary>
      /// Resets the raw fragment and recordcount to empty and assigns a new empty list, leaving any
      /// list held by a caller untouched.
      /// </summary>
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        _Transactions = "";
        transactions = new List<Transaction>();
        senddata = "";
        recvdata = "";
        recordcount = "";
      }
      /// <summary>
      /// Public, so a caller can also parse a saved Transactions fragment by assigning it. The
      /// setter first looks for a recordcount tag inside the fragment; if it holds non-blank text
      /// the reply is treated as a count-only answer, the list stays empty and recordcount keeps
      /// that text. Otherwise each Transaction element is parsed and recordcount becomes the number
      /// of records parsed.
      /// </summary>
      public string Transactions
      {
        get { return _Transactions;  }
        set
        {
          _Transactions = value;
          transactions = new List<Transaction>();
          if (!String.IsNullOrEmpty(value))
          {
            try
            {
              // Whenever the fragment is non-empty this overwrites the recordcount DeSerialize
              // read from the outer body, possibly with blank text that the parse below then
              // replaces.
              recordcount = Utility.XMLExtract(_Transactions, "recordcount");
              if (String.IsNullOrWhiteSpace(recordcount))
              {
                // Upper-case copy for finding closing tags regardless of case, original-case copy
                // for extraction; both have the same length so indices match.
                string s = (_Transactions ?? "").ToUpper();
                string d = (_Transactions ?? "");
                while (s.Contains("</TRANSACTION>"))
                {
                  // 14 is the length of "</TRANSACTION>", so t ends right after the closing tag of
                  // the current record; if that tag starts at index 500, t holds the first 514
                  // characters.
                  string t = d.Substring(0, s.IndexOf("</TRANSACTION>") + 14);
                  s = s.Remove(0, t.Length);
                  d = d.Remove(0, t.Length);

                  Transaction entry = new Transaction();
                  // Integer fields go through XMLExtractI and the fraud flag through
                  // XMLExtractBool; the fraud tags are looked up as FraudActive and FraudStatus,
                  // with that capitalisation.
                  entry.gateid = Utility.XMLExtractI(t, "gateid");
                  entry.transactiondate = Utility.XMLExtract(t, "transactiondate");
                  entry.transtype = Utility.XMLExtract(t, "transtype");
                  entry.processor = Utility.XMLExtract(t, "processor");
                  entry.siteid = Utility.XMLExtractI(t, "siteid");
                  entry.approved = Utility.XMLExtract(t, "approved");
                  entry.cardtype = Utility.XMLExtract(t, "cardtype");
                  entry.cardpresent = Utility.XMLExtract(t, "cardpresent");
                  entry.proc_code = Utility.XMLExtract(t, "proc_code");
                  entry.cardid = Utility.XMLExtract(t, "cardid");
                  entry.cardnumber = Utility.XMLExtract(t, "cardnumber");
                  entry.amount = Utility.XMLExtract(t, "amount");
                  entry.authcode = Utility.XMLExtract(t, "authcode");
                  entry.cvv2reply = Utility.XMLExtract(t, "cvv2reply");
                  entry.avsreply = Utility.XMLExtract(t, "avsreply");
                  entry.checkid = Utility.XMLExtract(t, "checkid");
                  entry.checkno = Utility.XMLExtract(t, "checkno");
                  entry.routeno = Utility.XMLExtract(t, "routeno");
                  entry.accountnumber = Utility.XMLExtract(t, "accountnumber");
                  entry.trackindicator = Utility.XMLExtract(t, "trackindicator");
                  entry.voided = Utility.XMLExtract(t, "voided");
                  entry.requestingip = Utility.XMLExtract(t, "requestingip");
                  entry.remoteip = Utility.XMLExtract(t, "remoteip");
                  entry.firstname = Utility.XMLExtract(t, "firstname");
                  entry.lastname = Utility.XMLExtract(t, "lastname");
                  entry.address = Utility.XMLExtract(t, "address");
                  entry.city = Utility.XMLExtract(t, "city");
                  entry.state = Utility.XMLExtract(t, "state");
                  entry.zip = Utility.XMLExtract(t, "zip");
                  entry.country = Utility.XMLExtract(t, "country");
                  entry.phone = Utility.XMLExtract(t, "phone");
                  entry.email = Utility.XMLExtract(t, "email");
                  entry.proc_response = Utility.XMLExtract(t, "proc_response");
                  // Read from a clerkname tag, while the request sends the same filter under the
                  // name server.
                  entry.clerkname = Utility.XMLExtract(t, "clerkname");
                  entry.po = Utility.XMLExtract(t, "po");
                  entry.salestax = Utility.XMLExtract(t, "salestax");
                  entry.salestaxtype = Utility.XMLExtract(t, "salestaxtype");
                  entry.tip = Utility.XMLExtract(t, "tip");
                  entry.clienttransref = Utility.XMLExtract(t, "clienttransref");
                  entry.giftbalance = Utility.XMLExtract(t, "giftbalance");
                  entry.cashback = Utility.XMLExtract(t, "cashback");
                  entry.surcharge = Utility.XMLExtract(t, "surcharge");
                  entry.conveniencefee = Utility.XMLExtract(t, "conveniencefee");
                  entry.checktype = Utility.XMLExtract(t, "checktype");
                  entry.statecode = Utility.XMLExtract(t, "statecode");
                  entry.company = Utility.XMLExtract(t, "company");
                  entry.comment = Utility.XMLExtract(t, "comment");
                  entry.merchantdescriptor = Utility.XMLExtract(t, "merchantdescriptor");
                  entry.merchantdescriptorcity = Utility.XMLExtract(t, "merchantdescriptorcity");
                  entry.merchantdescriptorstate = Utility.XMLExtract(t, "merchantdescriptorstate");
                  entry.fraudactive = Utility.XMLExtractBool(t, "FraudActive");
                  entry.fraudstatus = Utility.XMLExtract(t, "FraudStatus");
                  transactions.Add(entry);
                }
                // recordcount becomes the parsed count, e.g. "3" after three records. If an
                // exception interrupts the loop this line is skipped and recordcount keeps the
                // blank value read above, while the list keeps the records added before the
                // failure.
                recordcount = transactions.Count.ToString();
              }
            }
            catch { }
          }
        }
      }
      /// <summary>
      /// Reading recordcount from the outer body before assigning Transactions means that when the
      /// Transactions element is empty the setter leaves recordcount alone and the outer count
      /// stays.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        recordcount = Utility.XMLExtract(xml, "recordcount");
        Transactions = Utility.XMLExtract(xml, "Transactions");
      }
    }
    /// <summary>
    /// Posts to statsURL plus SearchTransactionsBaseUrl. Whether the reply holds records or only a
    /// count depends on the body the server returns, as the Transactions setter decides.
    /// </summary>
    public async Task<SearchTransactionsReply> SearchTransactionsAsync(SearchTransactionsRequest request, int timeout = 60)
    {
      SearchTransactionsReply reply = new SearchTransactionsReply();

      string url = statsURL + SearchTransactionsBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of SearchTransactionsAsync using Utility.HttpPost.
    /// </summary>
    public SearchTransactionsReply SearchTransactions(SearchTransactionsRequest request, int timeout = 60)
    {
      SearchTransactionsReply reply = new SearchTransactionsReply();

      string url = statsURL + SearchTransactionsBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /******************************      Get Transaction Details  *******************************/
    public class GetTransactionDetailsRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permission to view transactions.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway ID associated with the transaction
      /// </summary>
      public int gateid;

      /// <summary>
      /// Resets credentials to empty strings and gateid to 0.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        gateid = 0;
      }

      public GetTransactionDetailsRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear, then stores the three arguments unchanged.
      /// </summary>
      public GetTransactionDetailsRequest(string Username, string Password, int GateId)
      {
        Clear();
        username = Username;
        password = Password;
        gateid = GateId;
      }
      /// <summary>
      /// gateid goes through required rather than defaulted, unlike the numeric fields of most
      /// other requests here; it is sent as its decimal ToString output and is the only filter.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.required("gateid", gateid.ToString()))
          );
      }

    }
    /// <summary>
    /// Holds exactly one Transaction object, never null after construction or Clear; a failed or
    /// empty reply leaves it with the cleared defaults.
    /// </summary>
    public class GetTransactionDetailsReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      public Transaction transaction;
      public string senddata;
      public string recvdata;
      internal string _Transaction;

      public GetTransactionDetailsReply()
      {
        Clear();
      }
      /// <summary>
      /// Assigns a new Transaction, so an object a caller took from an earlier reply is not reset.
      /// </summary>
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        _Transaction = "";
        transaction = new Transaction();
        senddata = "";
        recvdata = "";
      }
      /// <summary>
      /// This string property shares its name with the nested Transaction type; inside the class
      /// new Transaction() still constructs the record type, while this.Transaction in DeSerialize
      /// names the property. Setting it replaces transaction with a new object and fills it from
      /// the whole fragment, with no record loop.
      /// </summary>
      public string Transaction
      {
        get { return _Transaction;  }
        set
        {
          _Transaction = value;
          transaction = new Transaction();
          if (!String.IsNullOrEmpty(value))
          {
            // Fields are assigned in order, so if one extraction throws, those before it keep
            // their values and the rest keep the defaults of the new object; the exception is
            // swallowed.
            try
            {
              transaction.gateid = Utility.XMLExtractI(_Transaction, "gateid");
              transaction.transactiondate = Utility.XMLExtract(_Transaction, "transactiondate");
              transaction.transtype = Utility.XMLExtract(_Transaction, "transtype");
              transaction.processor = Utility.XMLExtract(_Transaction, "processor");
              transaction.siteid = Utility.XMLExtractI(_Transaction, "siteid");
              transaction.approved = Utility.XMLExtract(_Transaction, "approved");
              transaction.cardtype = Utility.XMLExtract(_Transaction, "cardtype");
              transaction.cardpresent = Utility.XMLExtract(_Transaction, "cardpresent");
              transaction.proc_code = Utility.XMLExtract(_Transaction, "proc_code");
              transaction.cardid = Utility.XMLExtract(_Transaction, "cardid");
              transaction.cardnumber = Utility.XMLExtract(_Transaction, "cardnumber");
              transaction.amount = Utility.XMLExtract(_Transaction, "amount");
              transaction.authcode = Utility.XMLExtract(_Transaction, "authcode");
              transaction.cvv2reply = Utility.XMLExtract(_Transaction, "cvv2reply");
              transaction.avsreply = Utility.XMLExtract(_Transaction, "avsreply");
              transaction.checkid = Utility.XMLExtract(_Transaction, "checkid");
              transaction.checkno = Utility.XMLExtract(_Transaction, "checkno");
              transaction.routeno = Utility.XMLExtract(_Transaction, "routeno");
              transaction.accountnumber = Utility.XMLExtract(_Transaction, "accountnumber");
              transaction.trackindicator = Utility.XMLExtract(_Transaction, "trackindicator");
              transaction.voided = Utility.XMLExtract(_Transaction, "voided");
              transaction.requestingip = Utility.XMLExtract(_Transaction, "requestingip");
              transaction.remoteip = Utility.XMLExtract(_Transaction, "remoteip");
              transaction.firstname = Utility.XMLExtract(_Transaction, "firstname");
              transaction.lastname = Utility.XMLExtract(_Transaction, "lastname");
              transaction.address = Utility.XMLExtract(_Transaction, "address");
              transaction.city = Utility.XMLExtract(_Transaction, "city");
              transaction.state = Utility.XMLExtract(_Transaction, "state");
              transaction.zip = Utility.XMLExtract(_Transaction, "zip");
              transaction.country = Utility.XMLExtract(_Transaction, "country");
              transaction.phone = Utility.XMLExtract(_Transaction, "phone");
              transaction.email = Utility.XMLExtract(_Transaction, "email");
              transaction.proc_response = Utility.XMLExtract(_Transaction, "proc_response");
              transaction.clerkname = Utility.XMLExtract(_Transaction, "clerkname");
              transaction.po = Utility.XMLExtract(_Transaction, "po");
              transaction.salestax = Utility.XMLExtract(_Transaction, "salestax");
              transaction.salestaxtype = Utility.XMLExtract(_Transaction, "salestaxtype");
              transaction.tip = Utility.XMLExtract(_Transaction, "tip");
              transaction.clienttransref = Utility.XMLExtract(_Transaction, "clienttransref");
              transaction.giftbalance = Utility.XMLExtract(_Transaction, "giftbalance");
              transaction.cashback = Utility.XMLExtract(_Transaction, "cashback");
              transaction.surcharge = Utility.XMLExtract(_Transaction, "surcharge");
              transaction.conveniencefee = Utility.XMLExtract(_Transaction, "conveniencefee");
              transaction.checktype = Utility.XMLExtract(_Transaction, "checktype");
              transaction.statecode = Utility.XMLExtract(_Transaction, "statecode");
              transaction.company = Utility.XMLExtract(_Transaction, "company");
              transaction.comment = Utility.XMLExtract(_Transaction, "comment");
              transaction.merchantdescriptor = Utility.XMLExtract(_Transaction, "merchantdescriptor");
              transaction.merchantdescriptorcity = Utility.XMLExtract(_Transaction, "merchantdescriptorcity");
              transaction.merchantdescriptorstate = Utility.XMLExtract(_Transaction, "merchantdescriptorstate");
              transaction.fraudactive = Utility.XMLExtractBool(_Transaction, "FraudActive");
              transaction.fraudstatus = Utility.XMLExtract(_Transaction, "FraudStatus");
            }
            catch { }
          }
        }
      }
      /// <summary>
      /// Reads the status fields and passes the Transaction element's inner text to the parsing
      /// property.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        this.Transaction = Utility.XMLExtract(xml, "Transaction");
      }
    }
    /// <summary>
    /// Posts to statsURL plus GetTransactionDetailsBaseUrl; on a non-success status the reply's
    /// transaction stays the empty record created by Clear.
    /// </summary>
    public async Task<GetTransactionDetailsReply> GetTransactionDetailsAsync(GetTransactionDetailsRequest request, int timeout = 60)
    {
      GetTransactionDetailsReply reply = new GetTransactionDetailsReply();

      string url = statsURL + GetTransactionDetailsBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetTransactionDetailsAsync using Utility.HttpPost.
    /// </summary>
    public GetTransactionDetailsReply GetTransactionDetails(GetTransactionDetailsRequest request, int timeout = 60)
    {
      GetTransactionDetailsReply reply = new GetTransactionDetailsReply();

      string url = statsURL + GetTransactionDetailsBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /// <summary>
    /// Same fields and encoding as GetBatchHistoryRequest, but Clear fills both dates with today's
    /// date as SearchTransactionsRequest does.
    /// </summary>
    public class GetOpenAuthsRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch history.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch history.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway ID associated with the batch/transaction
      /// </summary>
      public int siteid;
      /// <summary>
      /// Query starting date
      /// </summary>
      public string startdate;
      /// <summary>
      /// Query ending date
      /// </summary>
      public string enddate;

      /// <summary>
      /// Dates default to today in MM/dd/yy form, with the culture's date separator, rather than to
      /// empty strings.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
        startdate = DateTime.Today.ToString("MM/dd/yy");
        enddate = DateTime.Today.ToString("MM/dd/yy");
      }

      public GetOpenAuthsRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear first, so the today defaults are overwritten by whatever dates are passed,
      /// empty ones included.
      /// </summary>
      public GetOpenAuthsRequest(string Username, string Password, int SiteId, string StartDate, string EndDate)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
        startdate = StartDate;
        enddate = EndDate;
      }
      /// <summary>
      /// Sends username, password, siteid, startdate and enddate in that order, text fields
      /// URL-encoded.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.required("startdate", Utility.UrlEncode(startdate))) +
          Utility.and(Utility.required("enddate", Utility.UrlEncode(enddate)))
          );
      }
    }

    /// <summary>
    /// The parsed authorizations are kept as BatchTransaction records in openauths; the raw text
    /// comes from the openauthreport element but is stored under the OpenBatchReport name.
    /// </summary>
    public class GetOpenAuthsReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      internal string _OpenBatchReport;
      public List<BatchTransaction> openauths;
      public string senddata;
      public string recvdata;

      public GetOpenAuthsReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        _OpenBatchReport = "";
        openauths = new List<BatchTransaction>();
        senddata = "";
        recvdata = "";
      }
      /// <summary>
      /// Storing the text rebuilds openauths; each BatchTransaction element becomes one entry, and
      /// an exception ends the scan while keeping the entries already added.
      /// </summary>
      public string OpenBatchReport
      {
        get { return _OpenBatchReport;  }
        set
        {
          _OpenBatchReport = value;
          openauths = new List<BatchTransaction>();
          if (!String.IsNullOrEmpty(value))
          {
            try
            {
              openauths = new List<BatchTransaction>();
              // Upper-case copy for the search, original-case copy for extraction, kept aligned by
              // removing the same length from both.
              string s = (_OpenBatchReport ?? "").ToUpper();
              string d = (_OpenBatchReport ?? "");
              while (s.Contains("</BATCHTRANSACTION>"))
              {
                // 19 is the length of "</BATCHTRANSACTION>", so t ends right after the closing tag
                // of the current record.
                string t = d.Substring(0, s.IndexOf("</BATCHTRANSACTION>") + 19);
                s = s.Remove(0, t.Length);
                d = d.Remove(0, t.Length);

                BatchTransaction entry = new BatchTransaction();
                // gateid and siteid go through Utility.safe_str_to_int with 0 as the second
                // argument, where the closed and open batch parsers use Convert.ToInt32.
                entry.gateid = Utility.safe_str_to_int(Utility.XMLExtract(t, "gateid"), 0);
                entry.transactiondate = Utility.XMLExtract(t, "transactiondate");
                entry.transtype = Utility.XMLExtract(t, "transtype");
                entry.processor = Utility.XMLExtract(t, "processor");
                entry.siteid = Utility.safe_str_to_int(Utility.XMLExtract(t, "siteid"), 0);
                entry.batchno = Utility.XMLExtract(t, "batchno");
                entry.approved = Utility.XMLExtract(t, "approved");
                entry.cardtype = Utility.XMLExtract(t, "cardtype");
                entry.cardid = Utility.XMLExtract(t, "cardid");
                entry.cardnumber = Utility.XMLExtract(t, "cardnumber");
                entry.amount = Utility.XMLExtract(t, "amount");
                entry.authcode = Utility.XMLExtract(t, "authcode");
                entry.cvv2reply = Utility.XMLExtract(t, "cvv2reply");
                entry.avsreply = Utility.XMLExtract(t, "avsreply");
                entry.trackindicator = Utility.XMLExtract(t, "trackindicator");
                entry.voided = Utility.XMLExtract(t, "voided");
                entry.requestingip = Utility.XMLExtract(t, "requestingip");
                entry.firstname = Utility.XMLExtract(t, "firstname");
                entry.lastname = Utility.XMLExtract(t, "lastname");
                entry.address = Utility.XMLExtract(t, "address");
                entry.city = Utility.XMLExtract(t, "city");
                entry.state = Utility.XMLExtract(t, "state");
                entry.zip = Utility.XMLExtract(t, "zip");
                entry.country = Utility.XMLExtract(t, "country");
                entry.phone = Utility.XMLExtract(t, "phone");
                entry.email = Utility.XMLExtract(t, "email");
                entry.clerkname = Utility.XMLExtract(t, "clerkname");
                entry.po = Utility.XMLExtract(t, "po");
                entry.salestax = Utility.XMLExtract(t, "salestax");
                entry.salestaxtype = Utility.XMLExtract(t, "salestaxtype");
                entry.tip = Utility.XMLExtract(t, "tip");
                entry.clienttransref = Utility.XMLExtract(t, "clienttransref");
                entry.giftbalance = Utility.XMLExtract(t, "giftbalance");
                entry.cashback = Utility.XMLExtract(t, "cashback");
                entry.surcharge = Utility.XMLExtract(t, "surcharge");
                entry.conveniencefee = Utility.XMLExtract(t, "conveniencefee");
                entry.company = Utility.XMLExtract(t, "company");
                openauths.Add(entry);
              }
            }
            catch { }
          }
        }
      }
      /// <summary>
      /// The list is read from the openauthreport element of the body, after the four status
      /// fields.
      /// </summary>
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        OpenBatchReport = Utility.XMLExtract(xml, "openauthreport");
      }
    }
    /// <summary>
    /// timeout has no default value here, so every caller passes one; 0 still becomes 60.
    /// </summary>
    public async Task<GetOpenAuthsReply> GetOpenAuthsAsync(GetOpenAuthsRequest request, int timeout)
    {
      GetOpenAuthsReply reply = new GetOpenAuthsReply();

      string url = statsURL + GetOpenAuthsBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      // Posts to statsURL plus GetOpenAuthsBaseUrl with the current proxy settings.
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetOpenAuthsAsync using Utility.HttpPost; timeout is required here
    /// as well.
    /// </summary>
    public GetOpenAuthsReply GetOpenAuths(GetOpenAuthsRequest request, int timeout)
    {
      GetOpenAuthsReply reply = new GetOpenAuthsReply();

      string url = statsURL + GetOpenAuthsBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /******************************      Get Closed Batch Transactions  *******************************/
    public class GetClosedBatchTransactionsRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch summaries.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch summaries.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway Id that the batch is associated with.
      /// </summary>
      public int siteid;
      /// <summary>
      /// Sent through defaulted with "0" like siteid, and 0 after Clear.
      /// </summary>
      public int batchid;

      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
        batchid = 0;
      }

      public GetClosedBatchTransactionsRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear, then stores the four arguments unchanged.
      /// </summary>
      public GetClosedBatchTransactionsRequest(string Username, string Password, int SiteId, int BatchId)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
        batchid = BatchId;
      }
      /// <summary>
      /// Sends username, password, siteid and batchid; the two integers as plain ToString output
      /// with no encoding needed.
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.defaulted("siteid", siteid.ToString(), "0")) +
          Utility.and(Utility.defaulted("batchid", batchid.ToString(), "0"))
          );
      }
    }
    /// <summary>
    /// Records come from the closebatchreport element and end up in batches as BatchTransaction
    /// entries.
    /// </summary>
    public class GetClosedBatchTransactionsReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      internal string _Batches;
      public List<BatchTransaction> batches;
      public string senddata;
      public string recvdata;

      public GetClosedBatchTransactionsReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        _Batches = "";
        batches = new List<BatchTransaction>();
        senddata = "";
        recvdata = "";
      }

      /// <summary>
      /// Public, so a saved closebatchreport fragment can also be parsed by assigning it; the list
      /// is rebuilt on every assignment.
      /// </summary>
      public string Batches
      {
        get { return _Batches;  }
        set
        {
          _Batches = value;
          batches = new List<BatchTransaction>();
          if (!String.IsNullOrEmpty(value))
          {
            try
            {
              // Upper-case copy for the search and original-case copy for extraction, of equal
              // length so indices match.
              string s = (_Batches ?? "").ToUpper();
              string d = (_Batches ?? "");
              while (s.Contains("</BATCHTRANSACTION>"))
              {
                // 19 is the length of "</BATCHTRANSACTION>"; t covers everything up to and
                // including the closing tag of the current record.
                string t = d.Substring(0, s.IndexOf("</BATCHTRANSACTION>") + 19);
                s = s.Remove(0, t.Length);
                d = d.Remove(0, t.Length);

                BatchTransaction entry = new BatchTransaction();
                // Convert.ToInt32 returns 0 for a null string but throws for empty or non-numeric
                // text; such an exception is caught below, ends the loop, and the entry being
                // built is never added.
                entry.gateid = Convert.ToInt32(Utility.XMLExtract(t, "gateid"));
                entry.transactiondate = Utility.XMLExtract(t, "transactiondate");
                entry.transtype = Utility.XMLExtract(t, "transtype");
                entry.processor = Utility.XMLExtract(t, "processor");
                entry.siteid = Convert.ToInt32(Utility.XMLExtract(t, "siteid"));
                entry.batchno = Utility.XMLExtract(t, "batchno");
                entry.approved = Utility.XMLExtract(t, "approved");
                entry.cardtype = Utility.XMLExtract(t, "cardtype");
                entry.cardid = Utility.XMLExtract(t, "cardid");
                entry.cardnumber = Utility.XMLExtract(t, "cardnumber");
                entry.amount = Utility.XMLExtract(t, "amount");
                entry.authcode = Utility.XMLExtract(t, "authcode");
                entry.cvv2reply = Utility.XMLExtract(t, "cvv2reply");
                entry.avsreply = Utility.XMLExtract(t, "avsreply");
                entry.trackindicator = Utility.XMLExtract(t, "trackindicator");
                entry.voided = Utility.XMLExtract(t, "voided");
                entry.requestingip = Utility.XMLExtract(t, "requestingip");
                entry.firstname = Utility.XMLExtract(t, "firstname");
                entry.lastname = Utility.XMLExtract(t, "lastname");
                entry.address = Utility.XMLExtract(t, "address");
                entry.city = Utility.XMLExtract(t, "city");
                entry.state = Utility.XMLExtract(t, "state");
                entry.zip = Utility.XMLExtract(t, "zip");
                entry.country = Utility.XMLExtract(t, "country");
                entry.phone = Utility.XMLExtract(t, "phone");
                entry.email = Utility.XMLExtract(t, "email");
                entry.clerkname = Utility.XMLExtract(t, "clerkname");
                entry.po = Utility.XMLExtract(t, "po");
                entry.salestax = Utility.XMLExtract(t, "salestax");
                entry.salestaxtype = Utility.XMLExtract(t, "salestaxtype");
                entry.tip = Utility.XMLExtract(t, "tip");
                entry.clienttransref = Utility.XMLExtract(t, "clienttransref");
                entry.giftbalance = Utility.XMLExtract(t, "giftbalance");
                entry.cashback = Utility.XMLExtract(t, "cashback");
                entry.surcharge = Utility.XMLExtract(t, "surcharge");
                entry.conveniencefee = Utility.XMLExtract(t, "conveniencefee");
                entry.company = Utility.XMLExtract(t, "company");
                batches.Add(entry);
              }
            }
            catch { }
          }
        }
      }
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        // The list is read from the closebatchreport element of the body.
        Batches = Utility.XMLExtract(xml, "closebatchreport");
      }
    }
    /// <summary>
    /// Posts to statsURL plus GetClosedBatchTransactionsBaseUrl and follows the shared order of
    /// serialize, post, debug copy, status check and deserialize.
    /// </summary>
    public async Task<GetClosedBatchTransactionsReply> GetClosedBatchTransactionsAsync(GetClosedBatchTransactionsRequest request, int timeout = 60)
    {
      GetClosedBatchTransactionsReply reply = new GetClosedBatchTransactionsReply();

      string url = statsURL + GetClosedBatchTransactionsBaseUrl;

      string postdata = request.Serialize();
      // 0 becomes 60; other values pass through.
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetClosedBatchTransactionsAsync using Utility.HttpPost.
    /// </summary>
    public GetClosedBatchTransactionsReply GetClosedBatchTransactions(GetClosedBatchTransactionsRequest request, int timeout = 60)
    {
      GetClosedBatchTransactionsReply reply = new GetClosedBatchTransactionsReply();

      string url = statsURL + GetClosedBatchTransactionsBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }

    /******************************      Get Open Batch Transactions  *******************************/
    public class GetOpenBatchRequest
    {
      /// <summary>
      /// The username associated with the SOAP gateway. The account used must have permission to view batch summaries.
      /// </summary>
      public string username;
      /// <summary>
      /// The password associated with the SOAP gateway. The account used must have permisssion to view batch summaries.
      /// </summary>
      public string password;
      /// <summary>
      /// Gateway Id that the batch is associated with.
      /// </summary>
      public int siteid;

      /// <summary>
      /// Resets credentials to empty strings and siteid to 0.
      /// </summary>
      public void Clear()
      {
        username = "";
        password = "";
        siteid = 0;
      }

      public GetOpenBatchRequest()
      {
        Clear();
      }
      /// <summary>
      /// Calls Clear, then stores the three arguments unchanged.
      /// </summary>
      public GetOpenBatchRequest(string Username, string Password, int SiteId)
      {
        Clear();
        username = Username;
        password = Password;
        siteid = SiteId;
      }
      /// <summary>
      /// siteid goes through required here, where the batch history requests pass it through
      /// defaulted with "0".
      /// </summary>
      public string Serialize()
      {
        return Utility.parameters(
          Utility.required("username", Utility.UrlEncode(username)) +
          Utility.and(Utility.defaulted("password", Utility.UrlEncode(password), "")) +
          Utility.and(Utility.required("siteid", siteid.ToString()))
          );
      }
    }
    /// <summary>
    /// The open batch's transactions end up in openbatchs as BatchTransaction records, parsed from
    /// the openbatchreport element.
    /// </summary>
    public class GetOpenBatchReply
    {
      public string response;
      public string responsecode;
      public string description;
      public string responseurl;
      internal string _OpenBatchReport;
      public List<BatchTransaction> openbatchs;
      public string senddata;
      public string recvdata;

      public GetOpenBatchReply()
      {
        Clear();
      }
      public void Clear()
      {
        response = "";
        responsecode = "";
        description = "";
        responseurl = "";
        _OpenBatchReport = "";
        openbatchs = new List<BatchTransaction>();
        senddata = "";
        recvdata = "";
      }

      /// <summary>
      /// Storing the text rebuilds openbatchs; each BatchTransaction element becomes one entry
      /// until the text runs out or an exception ends the scan.
      /// </summary>
      public string OpenBatchReport
      {
        get { return _OpenBatchReport;  }
        set
        {
          _OpenBatchReport = value;
          openbatchs = new List<BatchTransaction>();
          if (!String.IsNullOrEmpty(value))
          {
            try
            {
              // Upper-case copy for the search, original-case copy for extraction, kept the same
              // length.
              string s = (_OpenBatchReport ?? "").ToUpper();
              string d = (_OpenBatchReport ?? "");
              while (s.Contains("</BATCHTRANSACTION>"))
              {
                // 19 is the length of "</BATCHTRANSACTION>"; t ends right after the current
                // record's closing tag.
                string t = d.Substring(0, s.IndexOf("</BATCHTRANSACTION>") + 19);
                s = s.Remove(0, t.Length);
                d = d.Remove(0, t.Length);

                BatchTransaction entry = new BatchTransaction();
                // As in the closed batch parser, text that Convert.ToInt32 cannot read stops the
                // scan through the catch below, and the entry being built is dropped.
                entry.gateid = Convert.ToInt32(Utility.XMLExtract(t, "gateid"));
                entry.transactiondate = Utility.XMLExtract(t, "transactiondate");
                entry.transtype = Utility.XMLExtract(t, "transtype");
                entry.processor = Utility.XMLExtract(t, "processor");
                entry.siteid = Convert.ToInt32(Utility.XMLExtract(t, "siteid"));
                entry.batchno = Utility.XMLExtract(t, "batchno");
                entry.approved = Utility.XMLExtract(t, "approved");
                entry.cardtype = Utility.XMLExtract(t, "cardtype");
                entry.cardid = Utility.XMLExtract(t, "cardid");
                entry.cardnumber = Utility.XMLExtract(t, "cardnumber");
                entry.amount = Utility.XMLExtract(t, "amount");
                entry.authcode = Utility.XMLExtract(t, "authcode");
                entry.cvv2reply = Utility.XMLExtract(t, "cvv2reply");
                entry.avsreply = Utility.XMLExtract(t, "avsreply");
                entry.trackindicator = Utility.XMLExtract(t, "trackindicator");
                entry.voided = Utility.XMLExtract(t, "voided");
                entry.requestingip = Utility.XMLExtract(t, "requestingip");
                entry.firstname = Utility.XMLExtract(t, "firstname");
                entry.lastname = Utility.XMLExtract(t, "lastname");
                entry.address = Utility.XMLExtract(t, "address");
                entry.city = Utility.XMLExtract(t, "city");
                entry.state = Utility.XMLExtract(t, "state");
                entry.zip = Utility.XMLExtract(t, "zip");
                entry.country = Utility.XMLExtract(t, "country");
                entry.phone = Utility.XMLExtract(t, "phone");
                entry.email = Utility.XMLExtract(t, "email");
                // clerkname is read from a Clerk tag in this reply, whereas the open authorization
                // and closed batch parsers read a clerkname tag.
                entry.clerkname = Utility.XMLExtract(t, "Clerk");
                entry.po = Utility.XMLExtract(t, "po");
                entry.salestax = Utility.XMLExtract(t, "salestax");
                entry.salestaxtype = Utility.XMLExtract(t, "salestaxtype");
                entry.tip = Utility.XMLExtract(t, "tip");
                entry.clienttransref = Utility.XMLExtract(t, "clienttransref");
                entry.giftbalance = Utility.XMLExtract(t, "giftbalance");
                entry.cashback = Utility.XMLExtract(t, "cashback");
                entry.surcharge = Utility.XMLExtract(t, "surcharge");
                entry.conveniencefee = Utility.XMLExtract(t, "conveniencefee");
                entry.company = Utility.XMLExtract(t, "company");
                openbatchs.Add(entry);
              }
            }
            catch { }
          }
        }
      }
      internal void DeSerialize(string xml)
      {
        response = Utility.XMLExtract(xml, "response");
        responsecode = Utility.XMLExtract(xml, "responsecode");
        description = Utility.XMLExtract(xml, "description");
        responseurl = Utility.XMLExtract(xml, "responseurl");
        // The list is read from the openbatchreport element, after the four status fields.
        OpenBatchReport = Utility.XMLExtract(xml, "openbatchreport");
      }
    }
    /// <summary>
    /// timeout has no default value here, so callers must pass one; 0 still becomes 60.
    /// </summary>
    public async Task<GetOpenBatchReply> GetOpenBatchAsync(GetOpenBatchRequest request, int timeout)
    {
      GetOpenBatchReply reply = new GetOpenBatchReply();

      string url = statsURL + GetOpenBatchBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      // Posts to statsURL plus GetOpenBatchBaseUrl with the current proxy settings.
      HttpPostReply httpReply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      reply.DeSerialize(httpReply.recvdata);
      return reply;
    }

    /// <summary>
    /// Blocking counterpart of GetOpenBatchAsync using Utility.HttpPost; timeout is required here
    /// as well.
    /// </summary>
    public GetOpenBatchReply GetOpenBatch(GetOpenBatchRequest request, int timeout)
    {
      GetOpenBatchReply reply = new GetOpenBatchReply();

      string url = statsURL + GetOpenBatchBaseUrl;

      string postdata = request.Serialize();
      if (timeout == 0) timeout = 60;
      HttpPostReply httpReply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
      if (debug)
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
        return reply;
      }
      else
      {
        reply.DeSerialize(httpReply.recvdata);
        return reply;
      }
    }
  }
}
