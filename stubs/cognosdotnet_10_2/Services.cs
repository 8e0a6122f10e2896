// Stand-in for the Cognos 10.2 SDK (cognosdotnet_10_2): the content-manager and report services.
// No Cognos server can be had here; the services talk to the stand-in BI server at their Url with a
// small XML exchange of their own: each call is a POST of <cognos op="…" passport="…">…</cognos>,
// answered with the call's result as XML, or with HTTP 500 and <fault code="…">message</fault>,
// which the services throw as a SoapException (the type the callers catch).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;

namespace cognosdotnet_10_2
{
    public abstract class CognosService : SoapHttpClientProtocol
    {
        public biBusHeader biBusHeaderValue { get; set; }

        /// <summary>
        /// The properties, sort order and query options are all dropped, so every object has the
        /// same five fields in the server's order; the SDK's query returns the properties asked
        /// for, sorted as asked.
        /// </summary>
        public baseClass[] query(searchPathMultipleObject search, propEnum[] properties, sort[] sortBy, queryOptions options) =>
            Call("query", new XElement("searchPath", search?.Value)).Elements("object").Select(ToObject).ToArray();

        /// <summary>The session's passport: the one logon set, else the cam_passport cookie the caller put in the header.</summary>
        private string Passport =>
            biBusHeaderValue?.CAM?.CAMPassport?.id
            ?? biBusHeaderValue?.hdrSession?.cookieVars?.FirstOrDefault(c => c != null && c.name == "cam_passport")?.value;

        protected XElement Call(string operation, params object[] content)
        {
            var request = new XElement("cognos", new XAttribute("op", operation), content);
            if (Passport != null) request.Add(new XAttribute("passport", Passport));
            var web = (HttpWebRequest)WebRequest.Create(Url);
            web.Method = "POST";
            web.ContentType = "text/xml; charset=utf-8";
            web.Timeout = Timeout;
            byte[] body = Encoding.UTF8.GetBytes(request.ToString(SaveOptions.DisableFormatting));
            using (var stream = web.GetRequestStream()) stream.Write(body, 0, body.Length);
            try
            {
                using (var response = web.GetResponse())
                    return XElement.Load(response.GetResponseStream());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                string text;
                using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8)) text = reader.ReadToEnd();
                XElement fault = null;
                try { fault = XElement.Parse(text); } catch (XmlException) { }
                if (fault == null || fault.Name != "fault") throw;
                throw new SoapException(fault.Value, new XmlQualifiedName((string)fault.Attribute("code") ?? "Server"), Url);
            }
        }

        private static baseClass ToObject(XElement item)
        {
            var kind = (classEnum)Enum.Parse(typeof(classEnum), (string)item.Attribute("class"));
            baseClass result;
            switch (kind)
            {
                case classEnum.account: result = new account(); break;
                case classEnum.group: result = new group { members = Members(item) }; break;
                case classEnum.role: result = new role { members = Members(item) }; break;
                case classEnum.report: result = new report { specification = new stringProp { value = (string)item.Element("specification") } }; break;
                default: result = new baseClass(); break;
            }
            result.objectClass = new classEnumProp { value = kind };
            result.defaultName = new tokenProp { value = (string)item.Attribute("name") };
            result.searchPath = new stringProp { value = (string)item.Attribute("searchPath") };
            result.storeID = new storeIDProp { value = new storeID { Value = (string)item.Attribute("storeID") } };
            result.creationTime = new dateTimeProp { value = (DateTime?)item.Attribute("created") ?? DateTime.MinValue };
            return result;
        }

        private static searchPathMultipleObjectArrayProp Members(XElement item) => new searchPathMultipleObjectArrayProp
        {
            value = item.Elements("member").Select(m => new searchPathMultipleObject { Value = m.Value }).ToArray()
        };
    }

    [System.Web.Services.WebServiceBinding(Name = "ContentManagerService", Namespace = "http://developer.cognos.com/schemas/bibus/3/")]
    public class contentManagerService1 : CognosService
    {
        /// <summary>Signs in with the credential XML; the passport and the session's cookies are put in biBusHeaderValue.</summary>
        public void logon(xmlEncodedXML credentials, searchPathSingleObject[] roles)
        {
            var answer = Call("logon", new XElement("credential", credentials?.Value));
            if (biBusHeaderValue == null) biBusHeaderValue = new biBusHeader();
            biBusHeaderValue.CAM = new CAM { CAMPassport = new CAMPassport { id = (string)answer.Attribute("passport") } };
            if (biBusHeaderValue.hdrSession == null) biBusHeaderValue.hdrSession = new hdrSession();
            biBusHeaderValue.hdrSession.setCookieVars = answer.Elements("cookie").Select(c => new setCookieVar
            {
                name = (string)c.Attribute("name"),
                value = (string)c.Attribute("value"),
                path = (string)c.Attribute("path"),
            }).ToArray();
        }

        public void logoff() => Call("logoff");
    }

    [System.Web.Services.WebServiceBinding(Name = "ReportService", Namespace = "http://developer.cognos.com/schemas/bibus/3/")]
    public class reportService1 : CognosService
    {
        public asynchReply run(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("run", new XElement("searchPath", objectPath?.Value), Format(options), Parameters(parameterValues)));

        /// <summary>
        /// Only the specification text is sent; the parameter values and options are dropped,
        /// though the SDK applies them to the run, so no output format reaches the server here.
        /// </summary>
        public asynchReply runSpecification(specification specification, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("runSpecification", new XElement("specification", (specification as asynchSpecification)?.value?.Value ?? specification?.Value)));

        /// <summary>
        /// wait and getOutput send only the conversation; any parameter values and options passed
        /// to them are dropped.
        /// </summary>
        public asynchReply wait(asynchRequest conversation, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("wait", new XAttribute("conversation", conversation?.conversation ?? "")));

        public asynchReply getOutput(asynchRequest conversation, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("getOutput", new XAttribute("conversation", conversation?.conversation ?? "")));

        public asynchReply getParameters(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("getParameters", new XElement("searchPath", objectPath?.Value)));

        public asynchReply validate(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) =>
            Reply(Call("validate", new XElement("searchPath", objectPath?.Value), Parameters(parameterValues)));

        private static XElement Format(option[] options) =>
            new XElement("format", options?.OfType<runOptionStringArray>().Where(o => o.name == runOptionEnum.outputFormat)
                .Select(o => o.value?.FirstOrDefault()).FirstOrDefault() ?? "HTML");

        private static XElement[] Parameters(parameterValue[] values) =>
            (values ?? new parameterValue[0]).Where(v => v != null).Select(v => new XElement("parameter", new XAttribute("name", v.name ?? ""),
                (v.value ?? new parmValueItem[0]).OfType<simpleParmValueItem>().Select(i => new XElement("value",
                    new XAttribute("use", i.use ?? ""), new XAttribute("display", i.display ?? i.use ?? ""))))).ToArray();

        /// <summary>The server's reply as the SDK's asynchReply: status, conversation, secondary requests and details.</summary>
        private static asynchReply Reply(XElement answer)
        {
            var details = new System.Collections.Generic.List<asynchDetail>
            {
                new asynchDetailReportStatus { status = (asynchDetailReportStatusEnum)Enum.Parse(typeof(asynchDetailReportStatusEnum), (string)answer.Attribute("report") ?? "complete") }
            };
            if (answer.Element("output") != null)
                details.Add(new asynchDetailReportOutput { outputPages = answer.Elements("output").Select(o => o.Value).ToArray() });
            if (answer.Element("parameterValue") != null)
                details.Add(new asynchDetailParameterValues { parameters = answer.Elements("parameterValue").Select(p => new parameterValue { name = (string)p.Attribute("name") }).ToArray() });
            if (answer.Element("parameter") != null)
                details.Add(new asynchDetailParameters { parameters = answer.Elements("parameter").Select(ToParameter).ToArray() });
            if (answer.Element("queryInfo") != null)
                details.Add(new asynchDetailReportValidation { queryInfo = new xmlEncodedXML { Value = answer.Element("queryInfo").ToString(SaveOptions.DisableFormatting) } });
            if (answer.Element("metadata") != null)
                details.Add(new asynchDetailReportMetadata { metadata = new xmlEncodedXML { Value = answer.Element("metadata").ToString(SaveOptions.DisableFormatting) } });
            return new asynchReply
            {
                status = (asynchReplyStatusEnum)Enum.Parse(typeof(asynchReplyStatusEnum), (string)answer.Attribute("status")),
                primaryRequest = new reportPrimaryRequest { conversation = (string)answer.Attribute("conversation") },
                secondaryRequests = answer.Elements("secondary").Select(s => new asynchSecondaryRequest { name = s.Value }).ToArray(),
                details = details.ToArray(),
            };
        }

        /// <summary>
        /// Every prompt comes back as a string with only the optional capability and an English
        /// caption that equals its name; the SDK gives each prompt its own data type, capabilities
        /// and captions.
        /// </summary>
        private static baseParameter ToParameter(XElement item) => new parameter
        {
            name = (string)item.Attribute("name"),
            type = parameterDataTypeEnum.xsdString,
            typeSpecified = true,
            promptType = (bool?)item.Attribute("optional") == false ? promptTypeEnum.required : promptTypeEnum.optional,
            promptTypeSpecified = true,
            capabilities = new[] { parameterCapabilityEnum.optional },
            caption = new[] { new multilingualString { locale = "en", value = (string)item.Attribute("name") } },
            modelFilterItem = (string)item.Attribute("column"),
            defaultValue = item.Elements("default").Select(d => (parmValueItem)new simpleParmValueItem
            {
                inclusive = true,
                use = (string)d.Attribute("use"),
                display = (string)d.Attribute("display"),
            }).ToArray(),
        };
    }

    public class biBusHeader
    {
        public hdrSession hdrSession { get; set; }
        public CAM CAM { get; set; }
    }

    public class hdrSession
    {
        public cookieVar[] cookieVars { get; set; }
        public setCookieVar[] setCookieVars { get; set; }
    }

    public class cookieVar { public string name { get; set; } public string value { get; set; } }
    public class setCookieVar : cookieVar { public string domain { get; set; } public string path { get; set; } public bool secure { get; set; } }
    public class CAM { public CAMPassport CAMPassport { get; set; } }
    public class CAMPassport { public string id { get; set; } }

    public class xmlEncodedXML { public string Value { get; set; } }
    public class searchPathSingleObject { public string Value { get; set; } }
    public class searchPathMultipleObject
    {
        public string Value { get; set; }
        public stringProp searchPath { get; set; }
    }
}
