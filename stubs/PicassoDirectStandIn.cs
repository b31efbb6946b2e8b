// Stand-in for the hotel system's web service (IPicassoDirect, SOAP 1.1 over plain HTTP): serves
// OTA_BlockHotel and OTA_RemoveBlockOnHotel on every path of Prefix, and keeps which hotels are
// blocked and under which uniqueID. Any other operation answers a SOAP fault.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs
{
    public class PicassoDirectStandIn
    {
        public const string Prefix = "http://localhost:8731/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Picasso = "http://picassodirecthost.pelsadex.dk";

        // Hotel code -> the uniqueID it was blocked under.
        public readonly ConcurrentDictionary<string, string> Blocked = new ConcurrentDictionary<string, string>();
        HttpListener listener = new HttpListener();

        public void Start()
        {
            listener.Prefixes.Add(Prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                    Serve(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        void Serve(HttpListenerContext context)
        {
            XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            string operation = call.Name.LocalName;
            string hotelCode = (string)call.Element(Picasso + "hotelCode");
            string uniqueID = (string)call.Element(Picasso + "uniqueID");
            string answer = null;
            if (operation == "OTA_BlockHotel")
                answer = Blocked.TryAdd(hotelCode, uniqueID) ? "true" : "false";
            else if (operation == "OTA_RemoveBlockOnHotel")
                answer = Blocked.TryRemove(new KeyValuePair<string, string>(hotelCode, uniqueID)) ? "true" : "false";
            Console.WriteLine("Web service stand-in: " + operation + " " + hotelCode + " " + (answer ?? "fault"));

            XElement content = answer == null
                ? new XElement(Soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", operation + " is not served"))
                : new XElement(Picasso + (operation + "Response"), new XElement(Picasso + (operation + "Result"), answer));
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap), new XElement(Soap + "Body", content));
            byte[] reply = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = answer == null ? 500 : 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(reply);
            context.Response.Close();
        }
    }
}
