/*
 * Exercises the image and receipt calls of Images against the in-process gateway. Each test first
 * posts a card sale with Sale or creates a session through Sessions, then uses the returned gateid
 * or session id to upload, download, draw or send. Uploads are small PNGs drawn in memory and
 * compared as base64 strings, and drawn results are checked by size or pixel. Several failures
 * arrive as an XML fragment in description, which the tests read with Utility.XMLExtract.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace TaldeTo.Tests
{
    [Collection("gateway")]
    public class ImagesTests
    {
        const string User = GatewayFixture.User, Password = GatewayFixture.Password;
        readonly GatewayFixture gateway;
        readonly Images images;

        public ImagesTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
            images = gateway.Root().Images;
        }

        /// <summary>
        /// Posts a Visa SALE on site 101 and answers the new gateid; the default 18.25 is the
        /// amount the receipt test looks for.
        /// </summary>
        int Sale(string amount = "18.25")
        {
            return int.Parse(gateway.Root().Transact.ProcessTransaction(GatewayFixture.Card("SALE", "4111111111111111", amount)).gateid);
        }

        /// <summary>
        /// Draws a diagonal line so the image is not blank, and answers the base64 of the PNG
        /// bytes, which is both the upload payload and the value a download must match.
        /// </summary>
        static string PngBase64(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                    graphics.DrawLine(Pens.Black, 0, 0, width - 1, height - 1);
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        [Fact]
        public void UploadedChecksSignaturesAndReceiptsDownloadAsStored()
        {
            int gateid = Sale();
            // The three images have different sizes, so a download that returned the wrong kind
            // would not match.
            string check = PngBase64(40, 20), signature = PngBase64(30, 10), receipt = PngBase64(10, 30);

            Assert.Equal("SUCCESS", images.UploadCheck(new Images.UploadCheckRequest(User, Password, 101, gateid, "PNG", check)).response);
            images.UploadSignature(new Images.UploadSignatureRequest(User, Password, 101, gateid, "PNG", signature));
            images.UploadReceipt(new Images.UploadReceiptRequest(User, Password, 101, gateid, "PNG", receipt));

            // The download returns exactly the base64 that was uploaded.
            Assert.Equal(check, images.DownloadCheck(new Images.DownloadCheckRequest(User, Password, gateid)).imagedata);
            var downloaded = images.DownloadSignature(new Images.DownloadSignatureRequest(User, Password, gateid));
            // fileformat "base64" names the encoding of imagedata, and filetype echoes the
            // uploaded "PNG".
            Assert.Equal(new[] { signature, "PNG", "base64" }, new[] { downloaded.imagedata, downloaded.filetype, downloaded.fileformat });
            Assert.Equal(receipt, images.DownloadReceipt(new Images.DownloadReceiptRequest(User, Password, gateid)).imagedata);
        }

        [Fact]
        public void DownloadingAKindNeverUploadedOrUploadingToAnUnknownGateidIsAnError()
        {
            int gateid = Sale();

            // Nothing was uploaded for this sale, so the download fails and imagedata is empty
            // rather than null.
            var missing = images.DownloadCheck(new Images.DownloadCheckRequest(User, Password, gateid));
            // 999999 is a gateid no test posts.
            var unknown = images.UploadCheck(new Images.UploadCheckRequest(User, Password, 101, 999999, "PNG", PngBase64(5, 5)));

            Assert.Equal("Error", missing.response);
            Assert.Equal("", missing.imagedata);
            Assert.Equal("Unknown gateid", unknown.description);
        }

        [Fact]
        public void GetSignatureImageRedrawsTheSignatureAtTheAskedSize()
        {
            int gateid = Sale();
            images.UploadSignature(new Images.UploadSignatureRequest(User, Password, 101, gateid, "PNG", PngBase64(30, 10)));

            // The reply image must be 200 by 80, while the uploaded signature was 30 by 10.
            var reply = images.GetSignatureImage(new Images.GetSignatureImageRequest(User, Password, gateid, "PNG", 200, 80, 1, false, 0, false, false));
            // A fresh sale with no signature uploaded.
            var none = images.GetSignatureImage(new Images.GetSignatureImageRequest(User, Password, Sale(), "PNG", 200, 80, 1, false, 0, false, false));

            Assert.Equal("Success", reply.response);
            Assert.Equal(new Size(200, 80), reply.image.Size);
            Assert.Equal("Error", none.response);
            Assert.Equal("No signature image for this gateid", Utility.XMLExtract(none.description, "description"));
            // On failure image is null, and the reason is an XML fragment in description.
            Assert.Null(none.image);
        }

        [Fact]
        public void GetReceiptAnswersTheTransactionsReceiptText()
        {
            int gateid = Sale("18.25");

            var reply = images.GetReceipt(new Images.GetReceiptRequest(User, Password, gateid));
            var refused = images.GetReceipt(new Images.GetReceiptRequest(User, "wrong", gateid));

            // The receipt text begins with the merchant name and street, and holds the amount, the
            // transaction type, the card brand with the last four digits, and the auth code.
            Assert.StartsWith("Demo Shop Main Street", reply.receipttext);
            Assert.Contains("Amount: 18.25", reply.receipttext);
            Assert.Contains("SALE VISA ****1111", reply.receipttext);
            // The auth code is "A" followed by the gateid padded to five digits, so gateid 42
            // gives "A00042".
            Assert.Contains("Auth code: A" + gateid.ToString("D5"), reply.receipttext);
            Assert.Equal("Error", refused.response);
            Assert.Equal("Invalid username or password", Utility.XMLExtract(refused.description, "description"));
        }

        [Fact]
        public void GetSessionReceiptAnswersThePaidSessionsReceipt()
        {
            var sessions = gateway.Root().Sessions;
            // A 33.00 session on site 101 with the "Standard" form; its sessionid is all the later
            // calls need.
            string id = sessions.CreateSession(new Sessions.CreateSessionRequest { username = User, password = Password, clientid = 100, siteid = 101, formname = "Standard", amount = "33.00" }).sessionid;
            var request = new Images.GetSessionReceiptRequest(User, Password, id);
            var unpaid = images.GetSessionReceipt(request);
            // Before payment the session receipt is refused with a description.
            Assert.Equal(new[] { "Error", "The session is not paid" }, new[] { unpaid.response, Utility.XMLExtract(unpaid.description, "description") });

            // Posting card details to the URL from ShowSessionURL pays the session, as the receipt
            // read below shows.
            new Http().Post(sessions.ShowSessionURL(id), "cardnumber=5105105105105100&expmonth=1&expyear=29");

            var receipt = images.GetSessionReceipt(request).receipttext;
            Assert.Contains("Amount: 33.00", receipt);
            Assert.Contains("MASTERCARD ****5100", receipt);
        }

        [Fact]
        public void GetEMVReceiptDataAnswersTheStoredTagsAsXmlOrText()
        {
            int gateid = Sale();
            // Completion attaches the EMV tag string to the sale, and GetEMVReceiptData reads it
            // back unchanged.
            gateway.Root().Transact.ProcessTransactionCompletion(new Transact.ProcessTransactionCompletionRequest { username = User, password = Password, gateid = gateid, emvtags = "9F26=0A1B|95=8000" });

            // The last argument "yes" asks for XML; the empty string below gives plain text lines.
            var xml = images.GetEMVReceiptData(new Images.GetEMVReceiptDataRequest(User, "100", Password, gateid, "yes"));
            var text = images.GetEMVReceiptData(new Images.GetEMVReceiptDataRequest(User, "100", Password, gateid, ""));

            Assert.Equal("SUCCESS", xml.response);
            Assert.Equal("9F26=0A1B|95=8000", Utility.XMLExtract(xml.receipttext, "emvtags"));
            // The text form is a GATEID line and an EMVTAGS line separated by CRLF.
            Assert.Equal("GATEID: " + gateid + "\r\nEMVTAGS: 9F26=0A1B|95=8000", text.receipttext);
        }

        [Fact]
        public void GetReceiptImageDrawsTheReceiptOrAnswersItAsBase64()
        {
            int gateid = Sale();
            // One request object serves both calls; only asbase64 changes between them.
            var request = new Images.GetReceiptImageRequest { username = User, password = Password, gateid = gateid, width = 300, height = 200 };

            var image = images.GetReceiptImage(request);
            request.asbase64 = "yes";
            var base64 = images.GetReceiptImage(request);

            Assert.Equal(new Size(300, 200), image.image.Size);
            // The base64 form decodes to an image of the same requested 300 by 200.
            using (var decoded = Image.FromStream(new MemoryStream(Convert.FromBase64String(base64.base64))))
                Assert.Equal(new Size(300, 200), decoded.Size);
        }

        [Fact]
        public void SendReceiptSendsOnEachChannelThatHasItsFlagAndAddress()
        {
            // Pairs of flag and address for SMS, email and CC: only email has both "yes" and an
            // address here; SMS has a blank address and CC the flag "no".
            var reply = images.SendReceipt(new Images.SendReceiptRequest(User, Password, Sale(), "yes", "", "yes", "payer@shop.test", "no", "cc@shop.test"));
            // An unknown gateid is reported in description.
            var unknown = images.SendReceipt(new Images.SendReceiptRequest(User, Password, 999999, "yes", "5551234567", "no", "", "no", ""));

            Assert.Equal(new[] { "sent", "not sent", "not sent" }, new[] { reply.email_result.status, reply.sms_result.status, reply.cc_result.status });
            // info names the address the email went to.
            Assert.Equal("sent to payer@shop.test", reply.email_result.info);
            Assert.Equal("Unknown gateid", unknown.description);
        }

        [Fact]
        public void SendSessionReceiptSendsForAKnownSession()
        {
            string id = gateway.Root().Sessions.CreateSession(new Sessions.CreateSessionRequest { username = User, password = Password, clientid = 100, siteid = 101, amount = "2.00" }).sessionid;

            // Here SMS and CC have both a "yes" and an address and are sent, while email has the
            // flag "no".
            var reply = images.SendSessionReceipt(new Images.SendSessionReceiptRequest(User, Password, id, "yes", "5551234567", "no", "", "yes", "cc@shop.test"));

            Assert.Equal(new[] { "not sent", "sent", "sent" }, new[] { reply.email_result.status, reply.sms_result.status, reply.cc_result.status });
            // An unknown session id gets "Unknown sessionid", even with every channel argument
            // blank.
            Assert.Equal("Unknown sessionid", images.SendSessionReceipt(new Images.SendSessionReceiptRequest(User, Password, "missing", "", "", "", "", "", "")).description);
        }

        [Fact]
        public void GetQRCodeImageDrawsTheDataIntoAnImage()
        {
            // The string overload answers the image itself, cast to Bitmap here for GetPixel,
            // while the request overload answers a reply with a response.
            var image = (Bitmap)images.GetQRCodeImage("https://shop.test/pay?id=7");
            // Empty data gives no image and the response "Error".
            var empty = images.GetQRCodeImage(new Images.GetQRCodeImageRequest(""));

            Assert.Equal(new Size(126, 126), image.Size);
            // 'h' is 0x68: of its low bits, the fourth (the fourth square) is set and the first is not.
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), image.GetPixel(18, 0).ToArgb());
            Assert.Equal("Error", empty.response);
        }
    }
}
