/*
 * Three mutable result holders with public fields and one Clear method each; they differ only in
 * the type of the code field and in the extra datablock payload.
 */
namespace TaldeTo {
    /// <summary>
    /// Until Clear is called, the six string fields declared before it are null, while
    /// postexception starts as an empty string; Clear makes all of them empty.
    /// </summary>
    public class HttpPostReply {
        public string response;
        public string responsecode;
        public string description;
        public string responseurl;
        public string recvdata;
        public string senddata;
        public void Clear() {
            response = "";
            responsecode = "";
            description = "";
            responseurl = "";
            recvdata = "";
            senddata = "";
            postfailed = false;
            postexception = "";
        }
        public bool postfailed = false;
        public string postexception = "";
    }

    public class HttpPostReplyText {
        public string response;
        /// <summary>
        /// An int here, unlike the string code in HttpPostReply, so Clear resets it to -1 rather
        /// than to an empty string.
        /// </summary>
        public int responsecode;
        public string description;
        public string responseurl;
        public string datablock;   // text
        public string recvdata;
        public string senddata;
        public void Clear() {
            response = "";
            responsecode = -1;
            description = "";
            responseurl = "";
            datablock = "";
            recvdata = "";
            senddata = "";
            postfailed = false;
            postexception = "";
        }
        public bool postfailed = false;
        public string postexception = "";
    }

    public class HttpPostReplyImage {
        public string response;
        public int responsecode;
        public string description;
        public string responseurl;
        public System.Drawing.Image datablock;   // binary
        public string recvdata;
        public string senddata;
        public void Clear() {
            response = "";
            responsecode = -1;
            description = "";
            responseurl = "";
            // Reset to null, so code that reads datablock after Clear must expect no image.
            datablock = null;
            recvdata = "";
            senddata = "";
            postfailed = false;
            postexception = "";
        }
        public bool postfailed = false;
        public string postexception = "";
    }

}
