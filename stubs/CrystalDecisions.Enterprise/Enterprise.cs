// Stand-in for the CrystalDecisions Enterprise and Report Application Server SDK. No
// BusinessObjects Enterprise server can be had here, so logging on fails as an unreachable server
// does.
using System.Net;
using System.Runtime.InteropServices;

namespace CrystalDecisions.Enterprise
{
    public class SessionMgr
    {
        public EnterpriseSession LogonWithToken(string token) =>
            throw new COMException("Unable to connect to the BusinessObjects Enterprise server",
                new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure));
    }

    public abstract class EnterpriseSession
    {
        public abstract EnterpriseService GetService(string name);
    }

    public abstract class EnterpriseService
    {
        public abstract object Interface { get; }
    }

    public class InfoStore
    {
        public InfoStore(EnterpriseService service) { Service = service; }
        public EnterpriseService Service { get; }
    }
}

namespace CrystalDecisions.ReportAppServer.ClientDoc
{
    public interface ISCDReportClientDocument
    {
        object EnterpriseSession { get; set; }
    }

    public class ReportClientDocument : ISCDReportClientDocument
    {
        public object EnterpriseSession { get; set; }
    }

    public abstract class ReportAppFactory { }
}
