// Stand-in BI server (not a real BI server): SOAP 1.1 requests read and answers written for the tools
// whose clients are web-service proxies.
using System.Linq;
using System.Xml.Linq;

namespace BIServer
{
    public sealed class SoapRequest
    {
        public static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>The operation's element: the first element of the body.</summary>
        public XElement Operation { get; private set; }
        public string Name => Operation.Name.LocalName;
        public XNamespace Namespace => Operation.Name.Namespace;

        /// <summary>The request, or null when the body is no SOAP envelope.</summary>
        public static SoapRequest Parse(string body)
        {
            if (string.IsNullOrWhiteSpace(body) || !body.TrimStart().StartsWith("<")) return null;
            XDocument document;
            try { document = XDocument.Parse(body); } catch (System.Xml.XmlException) { return null; }
            var operation = document.Root?.Element(Envelope + "Body")?.Elements().FirstOrDefault();
            return operation == null ? null : new SoapRequest { Operation = operation };
        }

        /// <summary>The text of the first element below the operation with that local name, or null.</summary>
        public string Arg(string localName) => Operation.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value;

        /// <summary>The first element below the operation with that local name, or null.</summary>
        public XElement Element(string localName) => Operation.Descendants().FirstOrDefault(e => e.Name.LocalName == localName);

        /// <summary>An envelope whose body holds the given element.</summary>
        public static string Answer(XElement body) =>
            new XDocument(new XElement(Envelope + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Envelope),
                new XElement(Envelope + "Body", body))).ToString(SaveOptions.DisableFormatting);

        /// <summary>A SOAP fault with the code and message the tool's client shows.</summary>
        public static string Fault(string code, string message) =>
            Answer(new XElement(Envelope + "Fault", new XElement("faultcode", "soap:" + code), new XElement("faultstring", message)));
    }
}
