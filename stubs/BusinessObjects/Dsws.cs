// Stand-in for the SAP BusinessObjects web-service SDK (BusinessObjects.DSWS): no BusinessObjects
// server can be had here, so every call that would reach one fails as an unreachable server does.
using System;
using System.Net;

namespace BusinessObjects.DSWS
{
    public class DSWSException : Exception
    {
        public DSWSException(string message, Exception cause) : base(message, cause) { CauseMessage = cause?.Message; }
        public string CauseMessage { get; }

        internal static DSWSException Unreachable(string url) =>
            new DSWSException("Unable to reach the BusinessObjects web services at " + url,
                new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure));
    }

    public class Connection
    {
        public Connection(string url) { URL = url; }
        public string URL { get; }
        public int TimeOut { get; set; }
    }

    public class ConnectionState
    {
        public CookieContainer CookieContainer { get; } = new CookieContainer();
    }

    public class Consumer
    {
        public Connection Connection { get; protected set; }
        public ConnectionState ConnectionState { get; } = new ConnectionState();
        internal Exception Unreachable(string url = null) => DSWSException.Unreachable(url ?? Connection?.URL);
    }
}

namespace BusinessObjects.DSWS.Session
{
    public class EnterpriseCredential
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string AuthType { get; set; }
    }

    public class SessionInfo
    {
        public string DefaultToken { get; set; }
    }

    public class Session : Consumer
    {
        public Session(Connection connection) { Connection = connection; }
        /// <summary>
        /// Every Session call throws the connect-failure DSWSException, so Login never succeeds
        /// here and no session token or service URL is ever obtained.
        /// </summary>
        public void Login(EnterpriseCredential credential) => throw Unreachable();
        public void Logout() => throw Unreachable();
        public SessionInfo GetSessionInfo() => throw Unreachable();
        public string[] GetAssociatedServicesURL(string serviceName) => throw Unreachable();
        public void ResetSessionTimeOut() => throw Unreachable();
    }
}
