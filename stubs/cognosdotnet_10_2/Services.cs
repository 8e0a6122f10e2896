// Stand-in for the Cognos 10.2 SDK (cognosdotnet_10_2): the content-manager and report services.
// No Cognos server can be had here, so every call fails as an unreachable server does, with a
// SoapException (the type the callers catch) wrapping the connection failure.
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;

namespace cognosdotnet_10_2
{
    public abstract class CognosService : SoapHttpClientProtocol
    {
        public biBusHeader biBusHeaderValue { get; set; }

        protected SoapException Unreachable() =>
            new SoapException("Unable to connect to the remote server " + Url, SoapException.ClientFaultCode, Url,
                new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure));

        public baseClass[] query(searchPathMultipleObject search, propEnum[] properties, sort[] sortBy, queryOptions options) => throw Unreachable();
    }

    public class contentManagerService1 : CognosService
    {
        public void logon(xmlEncodedXML credentials, searchPathSingleObject[] roles) => throw Unreachable();
        public void logoff() => throw Unreachable();
    }

    public class reportService1 : CognosService
    {
        public asynchReply run(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) => throw Unreachable();
        public asynchReply runSpecification(specification specification, parameterValue[] parameterValues, option[] options) => throw Unreachable();
        public asynchReply wait(asynchRequest conversation, parameterValue[] parameterValues, option[] options) => throw Unreachable();
        public asynchReply getOutput(asynchRequest conversation, parameterValue[] parameterValues, option[] options) => throw Unreachable();
        public asynchReply getParameters(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) => throw Unreachable();
        public asynchReply validate(searchPathSingleObject objectPath, parameterValue[] parameterValues, option[] options) => throw Unreachable();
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
