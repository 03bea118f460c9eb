/*
 * Wraps form posts to the gateway's image and receipt endpoints in typed request and reply
 * classes. A caller fills a request object, whose Serialize builds the URL-encoded body. An
 * endpoint method appends a fixed path to statsURL, posts through one of the Utility helpers (XML,
 * text or image) with the shared proxy settings, and fills a fresh reply object. XML results are
 * checked for success and then parsed by the reply's DeSerialize, while text and image results are
 * copied field by field with no status check. Every setting is read from Parent at call time, so
 * settings must be in place before a call.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Drawing;

namespace TaldeTo
{
    /// <summary>
    /// Thin client over the gateway's image and receipt endpoints. Connection settings are not
    /// stored here. Every settings property reads and writes the shared TaldeTo in Parent, so
    /// Images objects built on the same parent share URLs, proxy and debug. Each endpoint has a
    /// blocking and an async method with the same request-building and reply-copying steps. Change
    /// both together.
    /// </summary>
    public class Images
    {
        /// <summary>
        /// Base URL kept on Parent. The getter and setter both create a default TaldeTo when Parent
        /// is null, so reading this never fails on a missing parent. Reading it does have the side
        /// effect of attaching a new parent.
        /// </summary>
        public string transURL {
            get {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.transURL;
            }
            set {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.transURL = value;
            }
        }
        /// <summary>
        /// Root for every endpoint path in this class: each method builds its URL as statsURL
        /// followed by one of the path fields, by plain string concatenation with no separator
        /// handling. No method in this class reads transURL, so changing only transURL has no
        /// effect on these requests.
        /// </summary>
        public string statsURL {
            get {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.statsURL;
            }
            set {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.statsURL = value;
            }
        }
        /// <summary>
        /// Handed to every Utility post helper together with UsePreconfigProxy. It is read on each
        /// call rather than captured at construction, so a change takes effect on the next request.
        /// That includes requests made through other Images objects that share the same Parent.
        /// </summary>
        public IWebProxy Proxy {
            get {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.Proxy;
            }
            set {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.Proxy = value;
            }
        }
        /// <summary>
        /// Passed alongside Proxy to each Utility post helper; how the two values combine is
        /// decided inside those helpers, not in this class.
        /// </summary>
        public bool UsePreconfigProxy {
            get {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.UsePreconfigProxy;
            }
            set {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.UsePreconfigProxy = value;
            }
        }
        /// <summary>
        /// When true, each endpoint method copies the raw sent and received text from the transport
        /// result into the reply's senddata and recvdata. When false, those two stay at the empty
        /// strings set by Clear. The copy happens before any success check, so failed calls carry
        /// the raw exchange too.
        /// </summary>
        public bool debug {
            get {
                if (Parent == null)
                    Parent = new TaldeTo();
                return Parent.debug;
            }
            set {
                if (Parent == null)
                    Parent = new TaldeTo();
                Parent.debug = value;
            }
        }

        /// <summary>
        /// Owner of all connection settings. It may be null right after construction. The first
        /// access to any settings property then replaces it with a default TaldeTo, so assigning it
        /// after that point drops the settings written to the auto-created one.
        /// </summary>
        public TaldeTo Parent = null;

        /// <summary>
        /// Paths relative to statsURL, each starting with a slash. A statsURL that ends in a slash
        /// therefore produces a doubled slash where the two meet. These are instance fields, so
        /// code in the same assembly can point one Images object at a different path without
        /// touching any other instance.
        /// </summary>
        internal string DownloadCheckBaseUrl = "/wswebservices/images.asmx/DownloadCheck";
        internal string DownloadSignatureBaseUrl = "/wswebservices/images.asmx/DownloadSignature";
        internal string DownloadReceiptBaseUrl = "/wswebservices/images.asmx/DownloadReceipt";
        internal string UploadCheckBaseUrl = "/wswebservices/images.asmx/UploadCheck";
        internal string UploadSignatureBaseUrl = "/wswebservices/images.asmx/UploadSignature";
        internal string UploadReceiptBaseUrl = "/wswebservices/images.asmx/UploadReceipt";
        /// <summary>
        /// Among the .ashx and .asp paths, GetReceipt and GetSessionReceipt use the text helper,
        /// and the signature image and QR code use the image helper. GetReceiptImage and
        /// GetEMVReceiptData pick a helper per request. The two send-receipt paths use the XML
        /// helper with its SUCCESS check.
        /// </summary>
        internal string GetSignatureImageBaseUrl = "/wswebservices/GetSignatureImage.ashx";
        internal string GetReceiptBaseUrl = "/wswebservices/getreceipt.asp";
        internal string GetEMVReceiptDataBaseUrl = "/wswebservices/GetEMVReceiptData.asp";
        internal string GetReceiptImageBaseUrl = "/wswebservices/GetReceiptImage.ashx";
        internal string GetSessionReceiptBaseUrl = "/wswebservices/getsessionreceipt.asp";
        internal string SendReceiptBaseUrl = "/wswebservices/sendreceipt.asp";
        internal string SendSessionReceiptBaseUrl = "/wswebservices/sendsessionreceipt.asp";
        internal string GetQRCodeBaseUrl = "/wswebservices/GetQRCode.ashx";

        /// <summary>
        /// Leaves Parent null. The first settings read or write attaches a default TaldeTo,
        /// including the statsURL read that every endpoint method makes.
        /// </summary>
        public Images ()
        {
        }

        public Images (bool Debug)
        {
            // Writing debug goes through the property setter, which already creates the default
            // Parent. A later assignment to Parent therefore discards this flag.
            debug = Debug;
        }

        public Images (string transurl, string statsurl)
        {
            // Each write goes through a property setter, so the first creates the default Parent
            // and the second writes into that same object. Both URLs end up on one TaldeTo.
            transURL = transurl;
            statsURL = statsurl;
        }

        public Images (string transurl, string statsurl, bool Debug)
        {
            // Same as the two-URL constructor plus the debug flag; all three values land on the
            // single Parent created by the first write.
            transURL = transurl;
            statsURL = statsurl;
            debug = Debug;
        }

        public Images (TaldeTo parent)
        {
            // Stores the given object itself, not a copy. Later changes to its URLs, proxy or
            // debug flag are seen by this instance and by every other Images built on it. Passing
            // null keeps the lazy creation of a default parent in place.
            Parent = parent;
        }

        // DownloadCheck
        public class DownloadCheckRequest
        {
            /// <summary>
            /// Sent as the username form field through Utility.required. The password goes through
            /// Utility.defaulted with an empty default, so the two credentials take different
            /// helper paths.
            /// </summary>
            public string username;
            public string password;
            /// <summary>
            /// Sent as its decimal text; after Clear it is 0 and goes out as "0", not omitted.
            /// </summary>
            public int gateid;
            public DownloadCheckRequest ()
            {
                Clear ();
            }
            public DownloadCheckRequest (string Username, string Password, int Gateid)
            {
                // Clear runs first so that any field the constructor does not assign still starts
                // from its reset value. Here all three fields are then overwritten by the
                // arguments.
                Clear ();
                username = Username;
                password = Password;
                gateid = Gateid;
            }
            /// <summary>
            /// Resets to empty strings and zero rather than null, so after a Clear no field that
            /// Serialize reads is null.
            /// </summary>
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            internal string Serialize ()
            {
                // Builds the body from name-value pieces concatenated in order. The first piece is
                // passed bare, each later piece is wrapped in Utility.and, and the joined string
                // goes through Utility.parameters. Every value is URL-encoded before it is handed
                // on, including the numeric gateid after ToString.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ())))
                );
            }
        }

        public class DownloadReceiptRequest
        {
            /// <summary>
            /// Same three fields and the same encoding as DownloadCheckRequest; only the path the
            /// request is posted to differs.
            /// </summary>
            public string username;
            public string password;
            public int gateid;
            public DownloadReceiptRequest ()
            {
                Clear ();
            }
            public DownloadReceiptRequest (string Username, string Password, int Gateid)
            {
                Clear ();
                username = Username;
                password = Password;
                gateid = Gateid;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ())))
                );
            }
        }

        public class DownloadSignatureRequest
        {
            /// <summary>
            /// Same fields and encoding as the other download requests; it is posted to the
            /// signature download path.
            /// </summary>
            public string username;
            public string password;
            public int gateid;
            public DownloadSignatureRequest ()
            {
                Clear ();
            }
            public DownloadSignatureRequest (string Username, string Password, int Gateid)
            {
                Clear ();
                username = Username;
                password = Password;
                gateid = Gateid;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ())))
                );
            }
        }

        public class UploadCheckRequest
        {
            public string username;
            public string password;
            /// <summary>
            /// Sent after password and before gateid; like gateid it is sent as decimal text, so 0
            /// after Clear goes out as "0".
            /// </summary>
            public int siteid;
            public int gateid;
            public string filetype;
            /// <summary>
            /// A string that is URL-encoded whole inside Serialize, so the image must already be in
            /// a text form when it is set. The encoded body grows with its length.
            /// </summary>
            public string imagedata;
            public UploadCheckRequest ()
            {
                Clear ();
            }
            public UploadCheckRequest (string Username, string Password, int Siteid, int Gateid, string Filetype, string Imagedata)
            {
                Clear ();
                username = Username;
                password = Password;
                siteid = Siteid;
                gateid = Gateid;
                filetype = Filetype;
                imagedata = Imagedata;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                siteid = 0;
                gateid = 0;
                filetype = "";
                imagedata = "";
            }
            internal string Serialize ()
            {
                // Wire order is username, password, siteid, gateid, filetype, imagedata. Every
                // field except password goes through Utility.required, including filetype and
                // imagedata when they are still empty after Clear.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("siteid", Utility.UrlEncode (siteid.ToString ()))) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("filetype", Utility.UrlEncode (filetype))) +
                    Utility.and (Utility.required ("imagedata", Utility.UrlEncode (imagedata)))
                );
            }
        }

        public class UploadReceiptRequest
        {
            /// <summary>
            /// Same fields, defaults and serialization as UploadCheckRequest; posted to the receipt
            /// upload path.
            /// </summary>
            public string username;
            public string password;
            public int siteid;
            public int gateid;
            public string filetype;
            public string imagedata;
            public UploadReceiptRequest ()
            {
                Clear ();
            }
            public UploadReceiptRequest (string Username, string Password, int Siteid, int Gateid, string Filetype, string Imagedata)
            {
                Clear ();
                username = Username;
                password = Password;
                siteid = Siteid;
                gateid = Gateid;
                filetype = Filetype;
                imagedata = Imagedata;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                siteid = 0;
                gateid = 0;
                filetype = "";
                imagedata = "";
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("siteid", Utility.UrlEncode (siteid.ToString ()))) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("filetype", Utility.UrlEncode (filetype))) +
                    Utility.and (Utility.required ("imagedata", Utility.UrlEncode (imagedata)))
                );
            }
        }

        public class UploadSignatureRequest
        {
            /// <summary>
            /// Same fields, defaults and serialization as UploadCheckRequest; posted to the
            /// signature upload path.
            /// </summary>
            public string username;
            public string password;
            public int siteid;
            public int gateid;
            public string filetype;
            public string imagedata;
            public UploadSignatureRequest ()
            {
                Clear ();
            }
            public UploadSignatureRequest (
                string Username,
                string Password,
                int Siteid,
                int Gateid,
                string Filetype,
                string Imagedata)
            {
                Clear ();
                username = Username;
                password = Password;
                siteid = Siteid;
                gateid = Gateid;
                filetype = Filetype;
                imagedata = Imagedata;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                siteid = 0;
                gateid = 0;
                filetype = "";
                imagedata = "";
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("siteid", Utility.UrlEncode (siteid.ToString ()))) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("filetype", Utility.UrlEncode (filetype))) +
                    Utility.and (Utility.required ("imagedata", Utility.UrlEncode (imagedata)))
                );
            }
        }

        public class GetSignatureImageRequest
        {
            public string username;
            public string password;
            public int gateid;
            public string filetype;
            public int width;
            public int height;
            public int penwidth;
            public bool transparent;
            public int edge;
            public bool border;
            public bool testmode;
            /// <summary>
            /// Used twice: sent as the depth form field, and passed separately to the image post
            /// helper by GetSignatureImage. Both therefore see the same value.
            /// </summary>
            public int depth;
            public GetSignatureImageRequest ()
            {
                Clear ();
            }
            public GetSignatureImageRequest (
                string Username,
                string Password,
                int Gateid,
                string FileType,
                int Width,
                int Height,
                int PenWidth,
                bool Transparent,
                int Edge,
                bool Border,
                bool TestMode,
                int depth = 32)
            {
                // Clear runs first, then every field is overwritten from the arguments.
                Clear ();
                username = Username;
                password = Password;
                gateid = Gateid;
                filetype = FileType;
                width = Width;
                height = Height;
                penwidth = PenWidth;
                transparent = Transparent;
                edge = Edge;
                border = Border;
                testmode = TestMode;
                // The depth parameter has the same name as the field, hence this.depth. Omitting
                // the argument gives 32, the same value Clear sets.
                this.depth = depth;
            }
            /// <summary>
            /// Defaults are JPG, pen width 1 and depth 32, with false for the three flags. Width
            /// and height start at 0 and are still sent, as "0".
            /// </summary>
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
                filetype = "JPG";
                width = 0;
                height = 0;
                penwidth = 1;
                transparent = false;
                edge = 0;
                border = false;
                testmode = false;
                depth = 32;
            }
            internal string Serialize ()
            {
                // The three booleans go out as the words "Yes" or "No" rather than true or false.
                // For example, transparent false and border true send transparent as No and border
                // as Yes. Every field after password goes through Utility.required.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("filetype", Utility.UrlEncode (filetype))) +
                    Utility.and (Utility.required ("width", Utility.UrlEncode (width.ToString ()))) +
                    Utility.and (Utility.required ("height", Utility.UrlEncode (height.ToString ()))) +
                    Utility.and (Utility.required ("penwidth", Utility.UrlEncode (penwidth.ToString ()))) +
                    Utility.and (Utility.required ("transparent", Utility.UrlEncode (transparent ? "Yes" : "No"))) +
                    Utility.and (Utility.required ("edge", Utility.UrlEncode (edge.ToString ()))) +
                    Utility.and (Utility.required ("border", Utility.UrlEncode (border ? "Yes" : "No"))) +
                    Utility.and (Utility.required ("testmode", Utility.UrlEncode (testmode ? "Yes" : "No"))) +
                    Utility.and (Utility.required ("depth", Utility.UrlEncode (depth.ToString ())))
                );
            }
        }

        public class GetReceiptRequest
        {
            /// <summary>
            /// Same fields as the download requests, but its endpoint is read through the text
            /// helper rather than parsed as XML.
            /// </summary>
            public string username;
            public string password;
            public int gateid;
            public GetReceiptRequest ()
            {
                Clear ();
            }
            public GetReceiptRequest (string Username, string Password, int GateId)
            {
                Clear ();
                username = Username;
                password = Password;
                gateid = GateId;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ())))
                    );
            }
        }

        public class GetEMVReceiptDataRequest
        {
            public string username;
            /// <summary>
            /// Sent after password in the body even though it is declared before it. Its default
            /// argument is computed in Serialize rather than fixed.
            /// </summary>
            public string clientid;
            public string password;
            public int gateid;
            /// <summary>
            /// Sent as a form field and also read by GetEMVReceiptData to pick the reply handling.
            /// The value "1", or "yes" in any casing, selects the XML helper and DeSerialize;
            /// anything else selects the text helper.
            /// </summary>
            public string xml;
            public GetEMVReceiptDataRequest ()
            {
                Clear ();
            }
            public GetEMVReceiptDataRequest (string Username, string ClientId, string Password, int GateId, string xml)
            {
                // Clear runs first, then all five fields are overwritten from the arguments.
                Clear ();
                username = Username;
                clientid = ClientId;
                password = Password;
                gateid = GateId;
                this.xml = xml;
            }
            public void Clear ()
            {
                username = "";
                clientid = "";
                password = "";
                gateid = 0;
                xml = "";
            }
            internal string Serialize ()
            {
                // The default argument for clientid is itself computed: it is "0" when clientid is
                // null or empty, and otherwise the encoded clientid, so value and default match.
                // For example, clientid "" gives value "" with default "0", while clientid "ab"
                // gives "ab" for both. The xml field goes through Utility.required, so an empty
                // string after Clear is still passed.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.defaulted ("clientid", Utility.UrlEncode (clientid), string.IsNullOrEmpty (clientid) ? "0" : Utility.UrlEncode (clientid))) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("xml", Utility.UrlEncode (xml)))
                );
            }
        }

        public class GetReceiptImageRequest
        {
            public string username;
            public string password;
            public int gateid;
            public string filetype;
            public int width;
            public int height;
            public int penwidth;
            public bool transparent;
            public int topedge;
            public int sideedge;
            /// <summary>
            /// An int here, sent as decimal text, whereas the signature request's border is a bool
            /// sent as Yes or No.
            /// </summary>
            public int border;
            public string backcolor;
            public string fontcolor;
            public string fontsize;
            public int fontstyle;
            public string fontface;
            /// <summary>
            /// A string flag rather than a bool. GetReceiptImage treats "1", or "yes" or "true" in
            /// any casing, as a request for text, and treats "0" (the Clear value) as a request for
            /// an Image. The same string is also sent as the asbase64 form field.
            /// </summary>
            public string asbase64;
            public int depth;
            public GetReceiptImageRequest ()
            {
                Clear ();
            }
            public GetReceiptImageRequest (
                string Username,
                string Password,
                int Gateid,
                string FileType,
                int Width,
                int Height,
                int PenWidth,
                bool Transparent,
                int TopEdge,
                int SideEdge,
                int Border,
                string BackColor,
                string FontColor,
                string FontSize,
                int FontStyle,
                string FontFace,
                string AsBase64,
                int depth = 32)
            {
                // Clear runs first, then all eighteen fields are overwritten; depth takes 32 when
                // the argument is omitted.
                Clear ();
                username = Username;
                password = Password;
                gateid = Gateid;
                filetype = FileType;
                width = Width;
                height = Height;
                penwidth = PenWidth;
                transparent = Transparent;
                topedge = TopEdge;
                sideedge = SideEdge;
                border = Border;
                backcolor = BackColor;
                fontcolor = FontColor;
                fontsize = FontSize;
                fontstyle = FontStyle;
                fontface = FontFace;
                asbase64 = AsBase64;
                this.depth = depth;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
                filetype = "JPG";
                width = 0;
                height = 0;
                penwidth = 1;
                transparent = false;
                // Margins default to 2 on top and 5 at the sides, unlike the signature request,
                // whose single edge value defaults to 0.
                topedge = 2;
                sideedge = 5;
                border = 0;
                backcolor = "";
                fontcolor = "";
                fontsize = "";
                fontstyle = 0;
                fontface = "";
                // Same "0" as the string flag test in GetReceiptImage expects for the image path.
                asbase64 = "0";
                depth = 32;
            }
            internal string Serialize ()
            {
                // Every field here goes through Utility.required, including the colour and font
                // strings that are empty after Clear. The string fields are passed through
                // ToString, which returns the same string. The boolean transparent is sent as Yes
                // or No, the same as in the signature request.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.required ("filetype", Utility.UrlEncode (filetype))) +
                    Utility.and (Utility.required ("width", Utility.UrlEncode (width.ToString ()))) +
                    Utility.and (Utility.required ("height", Utility.UrlEncode (height.ToString ()))) +
                    Utility.and (Utility.required ("penwidth", Utility.UrlEncode (penwidth.ToString ()))) +
                    Utility.and (Utility.required ("transparent", Utility.UrlEncode (transparent ? "Yes" : "No"))) +
                    Utility.and (Utility.required ("topedge", Utility.UrlEncode (topedge.ToString ()))) +
                    Utility.and (Utility.required ("sideedge", Utility.UrlEncode (sideedge.ToString ()))) +
                    Utility.and (Utility.required ("border", Utility.UrlEncode (border.ToString ()))) +
                    Utility.and (Utility.required ("backcolor", Utility.UrlEncode (backcolor.ToString ()))) +
                    Utility.and (Utility.required ("fontcolor", Utility.UrlEncode (fontcolor.ToString ()))) +
                    Utility.and (Utility.required ("fontsize", Utility.UrlEncode (fontsize.ToString ()))) +
                    Utility.and (Utility.required ("fontstyle", Utility.UrlEncode (fontstyle.ToString ()))) +
                    Utility.and (Utility.required ("fontface", Utility.UrlEncode (fontface.ToString ()))) +
                    Utility.and (Utility.required ("asbase64", Utility.UrlEncode (asbase64.ToString ()))) +
                    Utility.and (Utility.required ("depth", Utility.UrlEncode (depth.ToString ())))
                );
            }
        }

        public class GetQRCodeImageRequest
        {
            /// <summary>
            /// The only field: the QR code request carries no username, password or gate id.
            /// </summary>
            public string data;

            public GetQRCodeImageRequest ()
            {
                Clear ();
            }

            public GetQRCodeImageRequest (string Data)
            {
                Clear ();
                data = Data;
            }

            public void Clear ()
            {
                data = "";
            }
            internal string Serialize ()
            {
                // A single pair, so no Utility.and is needed before it.
                return Utility.parameters (
                    Utility.required ("data", Utility.UrlEncode (data))
                );
            }
        }

        public class GetSessionReceiptRequest
        {
            public string username;
            public string password;
            /// <summary>
            /// Identifies the receipt by session instead of gate id. It is a string, URL-encoded as
            /// given rather than converted from a number.
            /// </summary>
            public string sessionid;
            public GetSessionReceiptRequest ()
            {
                Clear ();
            }
            public GetSessionReceiptRequest (
                string Username,
                string Password,
                string SessionId)
            {
                Clear ();
                username = Username;
                password = Password;
                sessionid = SessionId;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                sessionid = "";
            }
            internal string Serialize ()
            {
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("sessionid", Utility.UrlEncode (sessionid)))
                );
            }
        }

        public class SendReceiptRequest
        {
            public string username;
            public string password;
            public int gateid;
            /// <summary>
            /// The three send_ flags are strings converted by Utility.yesno before encoding, so the
            /// caller's wording is turned into the wire value there, not here.
            /// </summary>
            public string send_sms;
            public string phone;
            public string send_email;
            public string email;
            public string send_cc;
            public string ccemail;
            public SendReceiptRequest ()
            {
                Clear ();
            }
            public SendReceiptRequest (
                string Username,
                string Password,
                int GateId,
                string Send_SMS,
                string Phone,
                string Send_Email,
                string Email,
                string Send_CC,
                string CCEmail)
            {
                Clear ();
                username = Username;
                password = Password;
                gateid = GateId;
                send_sms = Send_SMS;
                phone = Phone;
                send_email = Send_Email;
                email = Email;
                send_cc = Send_CC;
                ccemail = CCEmail;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                gateid = 0;
                send_sms = "";
                phone = "";
                send_email = "";
                email = "";
                send_cc = "";
                ccemail = "";
            }
            internal string Serialize ()
            {
                // Wire order differs from member order: the three flags come first, then gateid,
                // then email, phone and cc_email. Each of those three contact fields uses
                // Utility.defaulted with an empty default. The ccemail member is sent under the
                // name cc_email.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("send_email", Utility.UrlEncode (Utility.yesno (send_email)))) +
                    Utility.and (Utility.required ("send_sms", Utility.UrlEncode (Utility.yesno (send_sms)))) +
                    Utility.and (Utility.required ("send_cc", Utility.UrlEncode (Utility.yesno (send_cc)))) +
                    Utility.and (Utility.required ("gateid", Utility.UrlEncode (gateid.ToString ()))) +
                    Utility.and (Utility.defaulted ("email", Utility.UrlEncode (email), "")) +
                    Utility.and (Utility.defaulted ("phone", Utility.UrlEncode (phone), "")) +
                    Utility.and (Utility.defaulted ("cc_email", Utility.UrlEncode (ccemail), ""))
                );
            }
        }

        public class SendSessionReceiptRequest
        {
            public string username;
            public string password;
            /// <summary>
            /// Same as SendReceiptRequest except that the string sessionid replaces gateid. Both
            /// requests share SendReceiptReply.
            /// </summary>
            public string sessionid;
            public string send_sms;
            public string phone;
            public string send_email;
            public string email;
            public string send_cc;
            public string ccemail;

            public SendSessionReceiptRequest ()
            {
                Clear ();
            }
            public SendSessionReceiptRequest (
                string Username,
                string Password,
                string SessionId,
                string Send_SMS,
                string Phone,
                string Send_Email,
                string Email,
                string Send_CC,
                string CCEmail)
            {
                Clear ();
                username = Username;
                password = Password;
                sessionid = SessionId;
                send_sms = Send_SMS;
                phone = Phone;
                send_email = Send_Email;
                email = Email;
                send_cc = Send_CC;
                ccemail = CCEmail;
            }
            public void Clear ()
            {
                username = "";
                password = "";
                sessionid = "";
                send_sms = "";
                phone = "";
                send_email = "";
                email = "";
                send_cc = "";
                ccemail = "";
            }
            internal string Serialize ()
            {
                // Same order and helpers as SendReceiptRequest.Serialize, with sessionid sent
                // through Utility.required in gateid's place.
                return Utility.parameters (
                    Utility.required ("username", Utility.UrlEncode (username)) +
                    Utility.and (Utility.defaulted ("password", Utility.UrlEncode (password), "")) +
                    Utility.and (Utility.required ("send_email", Utility.UrlEncode (Utility.yesno (send_email)))) +
                    Utility.and (Utility.required ("send_sms", Utility.UrlEncode (Utility.yesno (send_sms)))) +
                    Utility.and (Utility.required ("send_cc", Utility.UrlEncode (Utility.yesno (send_cc)))) +
                    Utility.and (Utility.required ("sessionid", Utility.UrlEncode (sessionid))) +
                    Utility.and (Utility.defaulted ("email", Utility.UrlEncode (email), "")) +
                    Utility.and (Utility.defaulted ("phone", Utility.UrlEncode (phone), "")) +
                    Utility.and (Utility.defaulted ("cc_email", Utility.UrlEncode (ccemail), ""))
                );
            }
        }

        public class DownloadCheckReply
        {
            /// <summary>
            /// The four status fields come either from the transport on a failed post, or from the
            /// XML body through DeSerialize on success. The endpoint methods never fill them from
            /// both.
            /// </summary>
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string filetype;
            public string fileformat;
            public string imagedata;
            /// <summary>
            /// Filled only by the endpoint method when debug is on. DeSerialize leaves senddata and
            /// recvdata untouched.
            /// </summary>
            public string senddata;
            public string recvdata;

            public DownloadCheckReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                filetype = "";
                fileformat = "";
                imagedata = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                // Each field is looked up by element name in the raw body and assigned whatever
                // XMLExtract returns. Clear's empty strings are therefore overwritten even for
                // elements the body lacks.
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                filetype = Utility.XMLExtract (xml, "filetype");
                fileformat = Utility.XMLExtract (xml, "fileformat");
                imagedata = Utility.XMLExtract (xml, "imagedata");
            }
        }

        public class DownloadReceiptReply
        {
            /// <summary>
            /// Same layout and parsing as DownloadCheckReply; filled by DownloadReceipt and
            /// DownloadReceiptAsync.
            /// </summary>
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string filetype;
            public string fileformat;
            public string imagedata;
            public string senddata;
            public string recvdata;

            public DownloadReceiptReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                filetype = "";
                fileformat = "";
                imagedata = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                filetype = Utility.XMLExtract (xml, "filetype");
                fileformat = Utility.XMLExtract (xml, "fileformat");
                imagedata = Utility.XMLExtract (xml, "imagedata");
            }
        }

        public class DownloadSignatureReply
        {
            /// <summary>
            /// Same layout and parsing as DownloadCheckReply; filled by DownloadSignature and
            /// DownloadSignatureAsync.
            /// </summary>
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string filetype;
            public string fileformat;
            public string imagedata;
            public string senddata;
            public string recvdata;

            public DownloadSignatureReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                filetype = "";
                fileformat = "";
                imagedata = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                filetype = Utility.XMLExtract (xml, "filetype");
                fileformat = Utility.XMLExtract (xml, "fileformat");
                imagedata = Utility.XMLExtract (xml, "imagedata");
            }
        }

        public class UploadCheckReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            /// <summary>
            /// Holds the contents of the body's datablock element. The upload replies carry this
            /// single field in place of the download replies' filetype, fileformat and imagedata.
            /// </summary>
            public string datablock;
            public string senddata;
            public string recvdata;
            public UploadCheckReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                datablock = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                datablock = Utility.XMLExtract (xml, "datablock");
            }
        }

        public class UploadReceiptReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string datablock;
            public string senddata;
            public string recvdata;
            public UploadReceiptReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                datablock = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                datablock = Utility.XMLExtract (xml, "datablock");
            }
        }

        public class UploadSignatureReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            public string datablock;
            public string senddata;
            public string recvdata;

            public UploadSignatureReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                datablock = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");
                datablock = Utility.XMLExtract (xml, "datablock");
            }
        }

        public class GetSignatureImageReply
        {
            /// <summary>
            /// Has no DeSerialize: GetSignatureImage copies each field from the image post result
            /// directly.
            /// </summary>
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            /// <summary>
            /// Set from the image helper's datablock with no status check, so callers should look
            /// at response before using it. Clear sets it to null.
            /// </summary>
            public Image image;
            public string senddata;
            public string recvdata;
            public GetSignatureImageReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                image = null;
                senddata = "";
                recvdata = "";
            }
        }

        public class GetReceiptReply
        {
            public string response;
            public string responsecode;
            public string responseurl;
            public string description;
            /// <summary>
            /// Shared by GetReceipt and GetSessionReceipt. It is the text helper's datablock
            /// exactly as returned, with no further parsing.
            /// </summary>
            public string receipttext;
            public string senddata;
            public string recvdata;

            public GetReceiptReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                responseurl = "";
                description = "";
                receipttext = "";
                senddata = "";
                recvdata = "";
            }
        }

        public class GetEMVReceiptDataReply
        {
            public string response;
            public string responsecode;
            public string responseurl;
            public string description;
            public string receipttext;
            public string senddata;
            public string recvdata;

            public GetEMVReceiptDataReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                responseurl = "";
                description = "";
                receipttext = "";
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize(string xml)
            {
                response = Utility.XMLExtract(xml, "response");
                responsecode = Utility.XMLExtract(xml, "responsecode");
                description = Utility.XMLExtract(xml, "description");
                responseurl = Utility.XMLExtract(xml, "responseurl");
                // Only the contents of the datablock element are extracted, so the tags are put
                // back around them. For example, a body whose datablock holds X gives receipttext
                // "<datablock>X</datablock>". On the text path GetEMVReceiptData stores the
                // helper's datablock unwrapped, so the two paths give differently shaped text.
                receipttext = "<datablock>" + Utility.XMLExtract(xml, "datablock") + "</datablock>";
            }
        }

        public class GetReceiptImageReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            /// <summary>
            /// Only one of image and base64 is set per call, chosen by the request's asbase64 flag.
            /// The other keeps its Clear value: null for image, empty for base64.
            /// </summary>
            public Image image;
            public string base64;
            public string senddata;
            public string recvdata;
            public GetReceiptImageReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                image = null;
                base64 = "";
                senddata = "";
                recvdata = "";
            }
        }

        public class SendReceiptResult
        {
            /// <summary>
            /// Status and info for one delivery channel, read from the status and info elements
            /// inside that channel's result block.
            /// </summary>
            public string status;
            public string info;

            public SendReceiptResult ()
            {
                Clear ();
            }
            public void Clear ()
            {
                status = "";
                info = "";
            }
        }

        public class SendReceiptReply
        {
            public string response;
            public string responsecode;
            public string responseurl;
            public string description;
            /// <summary>
            /// Null after Clear and after every failed call, because the failure path returns
            /// before DeSerialize runs. DeSerialize always creates all three results, even when a
            /// channel's block is absent from the body.
            /// </summary>
            public SendReceiptResult email_result;
            public SendReceiptResult cc_result;
            public SendReceiptResult sms_result;
            public string senddata;
            public string recvdata;
            
            public SendReceiptReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                responseurl = "";
                description = "";
                email_result = null;
                cc_result = null;
                sms_result = null;
                senddata = "";
                recvdata = "";
            }
            internal void DeSerialize (string xml)
            {
                response = Utility.XMLExtract (xml, "response");
                responsecode = Utility.XMLExtract (xml, "responsecode");
                description = Utility.XMLExtract (xml, "description");
                responseurl = Utility.XMLExtract (xml, "responseurl");

                // The three blocks are pulled out as strings first and searched again for status
                // and info. That way each lookup sees only its own channel's elements, not the
                // first status in the whole body.
                string email = Utility.XMLExtract (xml, "email_result");
                string cc = Utility.XMLExtract (xml, "cc_result");
                string sms = Utility.XMLExtract (xml, "sms_result");

                email_result = new SendReceiptResult ();
                email_result.status = Utility.XMLExtract (email, "status");
                email_result.info = Utility.XMLExtract (email, "info");

                cc_result = new SendReceiptResult ();
                cc_result.status = Utility.XMLExtract (cc, "status");
                cc_result.info = Utility.XMLExtract (cc, "info");

                sms_result = new SendReceiptResult ();
                sms_result.status = Utility.XMLExtract (sms, "status");
                sms_result.info = Utility.XMLExtract (sms, "info");
            }
        }

        public class GetQRCodeImageReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl;
            /// <summary>
            /// Filled from the image helper's datablock; null after Clear.
            /// </summary>
            public Image image;
            public string senddata;
            public string recvdata;

            public GetQRCodeImageReply ()
            {
                Clear ();
            }
            public void Clear ()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                image = null;
                senddata = "";
                recvdata = "";
            }
        }

        // DownloadCheck
        public DownloadCheckReply DownloadCheck (DownloadCheckRequest request, int timeout = 60)
        {
            // Posts the serialized request to statsURL plus the check download path through the
            // XML helper. The status fields come either from the transport or from the parsed
            // body. A new reply is built per call, so no two calls share one.
            DownloadCheckReply reply = new DownloadCheckReply ();

            string url = statsURL + DownloadCheckBaseUrl;
            string postdata = request.Serialize ();
            // A timeout of 0 is replaced with the default 60; negative values pass through to the
            // helper unchanged.
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            // Success is an exact match after trimming and upper-casing, so " success " passes
            // while "SUCCESS." or "OK" do not. Any other value returns the transport's four status
            // fields and skips parsing.
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                // On success the status fields are read from the body, so responsecode here is the
                // server's value, not the transport's.
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<DownloadCheckReply> DownloadCheckAsync (DownloadCheckRequest request, int timeout = 60)
        {
            // Same steps as DownloadCheck with the awaited helper. statsURL, Proxy and
            // UsePreconfigProxy are read before the await and debug after it, so a debug change
            // made while the post is pending still applies.
            DownloadCheckReply reply = new DownloadCheckReply ();

            string url = statsURL + DownloadCheckBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // DownloadSignature
        public DownloadSignatureReply DownloadSignature (DownloadSignatureRequest request, int timeout = 60)
        {
            // Same flow as DownloadCheck against the signature download path; parsing is done by
            // DownloadSignatureReply.
            DownloadSignatureReply reply = new DownloadSignatureReply ();

            string url = statsURL + DownloadSignatureBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<DownloadSignatureReply> DownloadSignatureAsync (DownloadSignatureRequest request, int timeout = 60)
        {
            // Async twin of DownloadSignature; keep the success test and copied fields identical
            // to it.
            DownloadSignatureReply reply = new DownloadSignatureReply ();

            string url = statsURL + DownloadSignatureBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // DownloadReceipt
        public DownloadReceiptReply DownloadReceipt (DownloadReceiptRequest request, int timeout = 60)
        {
            // Same flow as DownloadCheck against the receipt download path; parsing is done by
            // DownloadReceiptReply.
            DownloadReceiptReply reply = new DownloadReceiptReply ();

            string url = statsURL + DownloadReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<DownloadReceiptReply> DownloadReceiptAsync (DownloadReceiptRequest request, int timeout = 60)
        {
            // Async twin of DownloadReceipt; keep the success test and copied fields identical to
            // it.
            DownloadReceiptReply reply = new DownloadReceiptReply ();

            string url = statsURL + DownloadReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // UploadCheck
        public UploadCheckReply UploadCheck (UploadCheckRequest request, int timeout = 60)
        {
            // Posts the image text in the request body to the check upload path. On success,
            // DeSerialize reads the four status fields and datablock from the body.
            UploadCheckReply reply = new UploadCheckReply ();

            string url = statsURL + UploadCheckBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<UploadCheckReply> UploadCheckAsync (UploadCheckRequest request, int timeout = 60)
        {
            // Async twin of UploadCheck, with the same timeout default and SUCCESS comparison.
            UploadCheckReply reply = new UploadCheckReply ();

            string url = statsURL + UploadCheckBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // UploadSignature
        public UploadSignatureReply UploadSignature (UploadSignatureRequest request, int timeout = 60)
        {
            // Same flow as UploadCheck against the signature upload path.
            UploadSignatureReply reply = new UploadSignatureReply ();

            string url = statsURL + UploadSignatureBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<UploadSignatureReply> UploadSignatureAsync (UploadSignatureRequest request, int timeout = 60)
        {
            // Async twin of UploadSignature; keep both in step when changing either.
            UploadSignatureReply reply = new UploadSignatureReply ();

            string url = statsURL + UploadSignatureBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // UploadReceipt
        public UploadReceiptReply UploadReceipt (UploadReceiptRequest request, int timeout = 60)
        {
            // Same flow as UploadCheck against the receipt upload path.
            UploadReceiptReply reply = new UploadReceiptReply ();

            string url = statsURL + UploadReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<UploadReceiptReply> UploadReceiptAsync (UploadReceiptRequest request, int timeout = 60)
        {
            // Async twin of UploadReceipt; keep both in step when changing either.
            UploadReceiptReply reply = new UploadReceiptReply ();

            string url = statsURL + UploadReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // GetSignatureImage
        public GetSignatureImageReply GetSignatureImage (GetSignatureImageRequest request, int timeout = 60)
        {
            // Unlike the XML endpoints, there is no SUCCESS check: every status field and the
            // image are copied straight from the image helper whatever the outcome. request.depth
            // is passed to the helper as well as being sent in the body.
            GetSignatureImageReply reply = new GetSignatureImageReply ();

            string url = statsURL + GetSignatureImageBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyImage httpreply = Utility.HttpPostImage (url, postdata, request.depth, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            // The image and text results expose responsecode through ToString, while the XML
            // results' responsecode is assigned as is.
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.image = httpreply.datablock;

            return reply;
        }
        public async Task<GetSignatureImageReply> GetSignatureImageAsync (GetSignatureImageRequest request, int timeout = 60)
        {
            // Async twin of GetSignatureImage; request.depth reaches HttpPostImageAsync the same
            // way.
            GetSignatureImageReply reply = new GetSignatureImageReply ();

            string url = statsURL + GetSignatureImageBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyImage httpreply = await Utility.HttpPostImageAsync (url, postdata, request.depth, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.image = httpreply.datablock;

            return reply;
        }

        // GetReceipt
        public GetReceiptReply GetReceipt (GetReceiptRequest request, int timeout = 60)
        {
            // Uses the text helper, so the receipt arrives as the helper's datablock and lands in
            // receipttext unparsed. Callers check response themselves.
            GetReceiptReply reply = new GetReceiptReply ();

            string url = statsURL + GetReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyText httpreply = Utility.HttpPostText (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.receipttext = httpreply.datablock;

            return reply;
        }
        public async Task<GetReceiptReply> GetReceiptAsync (GetReceiptRequest request, int timeout = 60)
        {
            // Async twin of GetReceipt, with the same unchecked copy of the text result.
            GetReceiptReply reply = new GetReceiptReply ();

            string url = statsURL + GetReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyText httpreply = await Utility.HttpPostTextAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.receipttext = httpreply.datablock;

            return reply;
        }

        // GetEMVReceiptData
        public GetEMVReceiptDataReply GetEMVReceiptData(GetEMVReceiptDataRequest request, int timeout = 60)
        {
            // Chooses between two transports by request.xml. The XML helper's result is either
            // copied on a failed post or parsed by DeSerialize, while the text helper's result is
            // copied field by field. Both paths share the URL, body and timeout computed here.
            GetEMVReceiptDataReply reply = new GetEMVReceiptDataReply();

            string url = statsURL + GetEMVReceiptDataBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
                timeout = 60;

            // The test reads request.xml itself, so "1", "yes", "YES" and "Yes" choose XML, while
            // "true", "0" or "" choose text. The XML branch uses the helper's postfailed flag
            // rather than the SUCCESS comparison of the other XML endpoints.
            if(request.xml == "1" || request.xml.ToLower() == "yes")
            {
                // On the XML path a failed post keeps the transport's status fields; otherwise
                // response, responsecode and the rest come from the body.
                HttpPostReply httpreply = Utility.HttpPost(url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug)
                {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                if (httpreply.postfailed)
                {
                    reply.response = httpreply.response;
                    reply.responsecode = httpreply.responsecode;
                    reply.description = httpreply.description;
                    reply.responseurl = httpreply.responseurl;
                }
                else
                    reply.DeSerialize(httpreply.recvdata);
            }
            else
            {
                // On this path receipttext is the raw datablock, without the tags that DeSerialize
                // adds on the XML path.
                HttpPostReplyText httpreply = Utility.HttpPostText(url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug)
                {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.receipttext = httpreply.datablock;
            }

            return reply;
        }
        public async Task<GetEMVReceiptDataReply> GetEMVReceiptDataAsync(GetEMVReceiptDataRequest request, int timeout = 60)
        {
            // Async twin of GetEMVReceiptData; both await points are inside their branches, so
            // only one helper is ever called.
            GetEMVReceiptDataReply reply = new GetEMVReceiptDataReply();

            string url = statsURL + GetEMVReceiptDataBaseUrl;
            string postdata = request.Serialize();
            if (timeout == 0)
                timeout = 60;

            // Same test as GetEMVReceiptData; keep the two identical so the blocking and async
            // calls pick the same path for one request.
            if (request.xml == "1" || request.xml.ToLower() == "yes")
            {
                HttpPostReply httpreply = await Utility.HttpPostAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug)
                {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                // postfailed alone decides here, so a body that arrives with a non-success
                // response is still parsed by DeSerialize, and its own status fields are kept.
                if (httpreply.postfailed)
                {
                    reply.response = httpreply.response;
                    reply.responsecode = httpreply.responsecode;
                    reply.description = httpreply.description;
                    reply.responseurl = httpreply.responseurl;
                }
                else
                    reply.DeSerialize(httpreply.recvdata);
            }
            else
            {
                HttpPostReplyText httpreply = await Utility.HttpPostTextAsync(url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug)
                {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.receipttext = httpreply.datablock;
            }

            return reply;
        }

        // GetReceiptImage
        public GetReceiptImageReply GetReceiptImage (GetReceiptImageRequest request, int timeout = 60)
        {
            // Picks the helper from request.asbase64. The text helper yields the receipt as a
            // string in base64. Otherwise the image helper returns an Image, with request.depth
            // passed along.
            GetReceiptImageReply reply = new GetReceiptImageReply ();

            string url = statsURL + GetReceiptImageBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;
            // "1" is compared exactly and the words after ToLower, so "TRUE" and "Yes" select
            // text, while "0", "no" or "on" select the image path.
            if (request.asbase64 == "1" || request.asbase64.ToLower () == "yes" || request.asbase64.ToLower () == "true") {
                HttpPostReplyText httpreply = Utility.HttpPostText (url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug) {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString ();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.base64 = httpreply.datablock;
            } else {
                // request.depth is passed to the helper here as well as being sent in the body,
                // the same as for signature images.
                HttpPostReplyImage httpreply = Utility.HttpPostImage (url, postdata, request.depth, timeout, Proxy, UsePreconfigProxy);
                if (debug) {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString ();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.image = httpreply.datablock;
            }

            return reply;
        }
        public async Task<GetReceiptImageReply> GetReceiptImageAsync (GetReceiptImageRequest request, int timeout = 60)
        {
            // Async twin of GetReceiptImage; keep the asbase64 test identical to the blocking
            // version.
            GetReceiptImageReply reply = new GetReceiptImageReply ();

            string url = statsURL + GetReceiptImageBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;
            if (request.asbase64 == "1" || request.asbase64.ToLower () == "yes" || request.asbase64.ToLower () == "true") {
                HttpPostReplyText httpreply = await Utility.HttpPostTextAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
                if (debug) {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString ();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.base64 = httpreply.datablock;
            } else {
                HttpPostReplyImage httpreply = await Utility.HttpPostImageAsync (url, postdata, request.depth, timeout, Proxy, UsePreconfigProxy);
                if (debug) {
                    reply.senddata = httpreply.senddata;
                    reply.recvdata = httpreply.recvdata;
                }
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode.ToString ();
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                reply.image = httpreply.datablock;
            }

            return reply;
        }

        // GetSessionReceipt
        public GetReceiptReply GetSessionReceipt (GetSessionReceiptRequest request, int timeout = 60)
        {
            // Same text flow as GetReceipt, filling the shared GetReceiptReply; only the path and
            // the request type differ.
            GetReceiptReply reply = new GetReceiptReply ();

            string url = statsURL + GetSessionReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyText httpreply = Utility.HttpPostText (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.receipttext = httpreply.datablock;

            return reply;
        }
        public async Task<GetReceiptReply> GetSessionReceiptAsync (GetSessionReceiptRequest request, int timeout = 60)
        {
            // Async twin of GetSessionReceipt, with the same unchecked copy of the text result.
            GetReceiptReply reply = new GetReceiptReply ();

            string url = statsURL + GetSessionReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyText httpreply = await Utility.HttpPostTextAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.receipttext = httpreply.datablock;

            return reply;
        }

        // SendReceipt
        public SendReceiptReply SendReceipt (SendReceiptRequest request, int timeout = 60)
        {
            // On a failed status the three per-channel results stay null. On success, all three
            // are created by DeSerialize, so callers should check response before reading them.
            SendReceiptReply reply = new SendReceiptReply ();

            string url = statsURL + SendReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<SendReceiptReply> SendReceiptAsync (SendReceiptRequest request, int timeout = 60)
        {
            // Async twin of SendReceipt; a failed status likewise leaves the per-channel results
            // null.
            SendReceiptReply reply = new SendReceiptReply ();

            string url = statsURL + SendReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // SendSessionReceipt
        public SendReceiptReply SendSessionReceipt (SendSessionReceiptRequest request, int timeout = 60)
        {
            // Same flow as SendReceipt against the session path, returning the same
            // SendReceiptReply type.
            SendReceiptReply reply = new SendReceiptReply ();

            string url = statsURL + SendSessionReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = Utility.HttpPost (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }
        public async Task<SendReceiptReply> SendSessionReceiptAsync (SendSessionReceiptRequest request, int timeout = 60)
        {
            // Async twin of SendSessionReceipt; keep both in step when changing either.
            SendReceiptReply reply = new SendReceiptReply ();

            string url = statsURL + SendSessionReceiptBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReply httpreply = await Utility.HttpPostAsync (url, postdata, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            if (httpreply.response.Trim ().ToUpper () != "SUCCESS") {
                reply.response = httpreply.response;
                reply.responsecode = httpreply.responsecode;
                reply.description = httpreply.description;
                reply.responseurl = httpreply.responseurl;
                return reply;
            } else {
                reply.DeSerialize (httpreply.recvdata);
                return reply;
            }
        }

        // GetQRCodeImage
        public GetQRCodeImageReply GetQRCodeImage (GetQRCodeImageRequest request, int timeout = 60)
        {
            // Passes a fixed depth of 32, since the QR request has no depth field. Like the other
            // image endpoints, it copies the result with no status check.
            GetQRCodeImageReply reply = new GetQRCodeImageReply ();

            string url = statsURL + GetQRCodeBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyImage httpreply = Utility.HttpPostImage (url, postdata, 32, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.image = httpreply.datablock;

            return reply;
        }

        public Image GetQRCodeImage (string data, int timeout = 60)
        {
            // Returns only the image and drops response, description and the debug data. A caller
            // that needs to know why no usable image came back should call the request overload.
            GetQRCodeImageRequest request = new GetQRCodeImageRequest (data);
            GetQRCodeImageReply reply = GetQRCodeImage(request, timeout);
            return reply.image;
        }

        public async Task<GetQRCodeImageReply> GetQRCodeImageAsync (GetQRCodeImageRequest request, int timeout = 60)
        {
            // Async twin of GetQRCodeImage with the same fixed depth of 32.
            GetQRCodeImageReply reply = new GetQRCodeImageReply ();

            string url = statsURL + GetQRCodeBaseUrl;
            string postdata = request.Serialize ();
            if (timeout == 0)
                timeout = 60;

            HttpPostReplyImage httpreply = await Utility.HttpPostImageAsync (url, postdata, 32, timeout, Proxy, UsePreconfigProxy);
            if (debug) {
                reply.senddata = httpreply.senddata;
                reply.recvdata = httpreply.recvdata;
            }
            reply.response = httpreply.response;
            reply.responsecode = httpreply.responsecode.ToString ();
            reply.description = httpreply.description;
            reply.responseurl = httpreply.responseurl;
            reply.image = httpreply.datablock;

            return reply;
        }

        public async Task<Image> GetQRCodeImageAsync(string data, int timeout = 60)
        {
            // Async counterpart of the convenience overload; the status fields are dropped here as
            // well.
            GetQRCodeImageRequest request = new GetQRCodeImageRequest(data);
            GetQRCodeImageReply reply = await GetQRCodeImageAsync(request, timeout);
            return reply.image;
        }
    }
}
