// The gateway's plain stand-in: the Images endpoints. Uploaded images are kept in memory per gateid
// and kind; receipts are plain text built from the stored transaction, drawn into a PNG on request.
// GetQRCode draws squares from the bytes of its data: a stand-in for a QR renderer, not a real QR code.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace GatewayStandIn
{
    public partial class Gateway
    {
        readonly Dictionary<string, string[]> images = new Dictionary<string, string[]>();

        void AddImages()
        {
            const string path = "/wswebservices/";
            foreach (var kind in new[] { "Check", "Signature", "Receipt" })
            {
                string k = kind;
                routes[path + "images.asmx/Upload" + k] = q => WithTransaction(q, t => Upload(q, t, k));
                routes[path + "images.asmx/Download" + k] = q => Download(q, k);
            }
            routes[path + "GetSignatureImage.ashx"] = q => Plain(GetSignatureImage(q));
            routes[path + "getreceipt.asp"] = q => Plain(WithTransaction(q, t => Text(ReceiptText(t))));
            routes[path + "getsessionreceipt.asp"] = q => Plain(WithSession(q, s => s.Payment == null ? Error(5, "The session is not paid") : Text(ReceiptText(s.Payment))));
            routes[path + "GetEMVReceiptData.asp"] = q =>
            {
                // The XML form is read through HttpPost, whose async form drops the body of a refused post.
                var reply = WithTransaction(q, t => GetEMVReceiptData(q, t));
                return AsXml(q) ? reply : Plain(reply);
            };
            routes[path + "GetReceiptImage.ashx"] = q => Plain(WithTransaction(q, t => GetReceiptImage(q, t)));
            routes[path + "sendreceipt.asp"] = q => WithTransaction(q, t => SendReceipt(q));
            routes[path + "sendsessionreceipt.asp"] = q => WithSession(q, s => SendReceipt(q));
            routes[path + "GetQRCode.ashx"] = q => Plain(GetQRCode(q));
        }

        static Reply Png(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return new Reply { Body = stream.ToArray(), ContentType = "image/png" };
            }
        }

        Reply Upload(NameValueCollection q, Txn t, string kind)
        {
            images[t.GateId + kind] = new[] { q["filetype"] ?? "", q["imagedata"] ?? "" };
            return Ok(Tag("datablock", kind + " image stored for gateid " + t.GateId));
        }

        Reply Download(NameValueCollection q, string kind)
        {
            if (User(q) == null) return Denied();
            string[] image;
            if (!images.TryGetValue(Int(q["gateid"]) + kind, out image)) return Error(4, "No " + kind.ToLowerInvariant() + " image for this gateid");
            return Ok(Tag("filetype", image[0]) + Tag("fileformat", "base64") + Tag("imagedata", image[1]));
        }

        /// <summary>The uploaded signature redrawn at the asked width and height (its own size for 0).</summary>
        Reply GetSignatureImage(NameValueCollection q)
        {
            if (User(q) == null) return Denied();
            string[] image;
            if (!images.TryGetValue(Int(q["gateid"]) + "Signature", out image)) return Error(4, "No signature image for this gateid");
            using (var signature = Image.FromStream(new MemoryStream(Convert.FromBase64String(image[1]))))
            using (var bitmap = new Bitmap(Int(q["width"]) > 0 ? Int(q["width"]) : signature.Width, Int(q["height"]) > 0 ? Int(q["height"]) : signature.Height))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.DrawImage(signature, 0, 0, bitmap.Width, bitmap.Height);
                return Png(bitmap);
            }
        }

        string ReceiptText(Txn t)
        {
            var site = Site(t.SiteId);
            return string.Join("\r\n", (string)site.Element("dba"), (string)site.Element("address1"),
                (string)site.Element("city") + ", " + (string)site.Element("state") + " " + (string)site.Element("zip"),
                "Date: " + t.Date.ToString("MM/dd/yyyy HH:mm", Inv), "Gateid: " + t.GateId, t.TransType + " " + t.CardType + " ****" + t.Last4,
                "Amount: " + Money(t.Amount), "Auth code: " + t.AuthCode, t.Approved == "Y" ? "APPROVED" : "DECLINED");
        }

        static Reply GetEMVReceiptData(NameValueCollection q, Txn t)
        {
            if (AsXml(q))
                return Ok("<datablock>" + Tag("gateid", t.GateId) + Tag("emvtags", t.EmvTags) + "</datablock>");
            return Text("GATEID: " + t.GateId + "\r\nEMVTAGS: " + t.EmvTags);
        }

        static bool AsXml(NameValueCollection q)
        {
            return q["xml"] == "1" || string.Equals(q["xml"], "yes", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The receipt text drawn into a PNG of the asked size, or that PNG as base64 text.</summary>
        Reply GetReceiptImage(NameValueCollection q, Txn t)
        {
            using (var bitmap = new Bitmap(Int(q["width"]) > 0 ? Int(q["width"]) : 320, Int(q["height"]) > 0 ? Int(q["height"]) : 240))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericMonospace, Dec(q["fontsize"]) > 0 ? (float)Dec(q["fontsize"]) : 10f))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(ReceiptText(t), font, Brushes.Black, Int(q["sideedge"]), Int(q["topedge"]));
                var png = Png(bitmap);
                string asbase64 = (q["asbase64"] ?? "").ToLowerInvariant();
                return asbase64 == "1" || asbase64 == "yes" || asbase64 == "true" ? Text(Convert.ToBase64String(png.Body)) : png;
            }
        }

        static Reply SendReceipt(NameValueCollection q)
        {
            return Ok(Delivery("email_result", q["send_email"], q["email"]) + Delivery("cc_result", q["send_cc"], q["cc_email"]) + Delivery("sms_result", q["send_sms"], q["phone"]));
        }

        /// <summary>A 21 by 21 grid of 6-pixel squares, each black when its bit of the data's bytes is set.</summary>
        static Reply GetQRCode(NameValueCollection q)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(q["data"] ?? "");
            if (bytes.Length == 0) return Error(3, "No data");
            using (var bitmap = new Bitmap(126, 126))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < 21 * 21; i++)
                    if ((bytes[i / 8 % bytes.Length] >> (i % 8) & 1) == 1)
                        graphics.FillRectangle(Brushes.Black, i % 21 * 6, i / 21 * 6, 6, 6);
                return Png(bitmap);
            }
        }
    }
}
