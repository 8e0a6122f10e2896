// Stand-in for the browser control that shows the Power BI sign-in page and reads the token from
// it. The Azure AD sign-in is not part of this program, so loading it fails as an unreachable
// sign-in service does.
using System;
using System.ComponentModel;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Selvivik.Data
{
    public enum BILoginType
    {
        PowerBI
    }

    public class WPFControl : IDisposable
    {
        public event CancelEventHandler NewWindow;

        public bool IsWpfControlDisposed { get; private set; }

        public void LoadPowerBILogin(BILoginType loginType, bool showWindow, string userName, string password, string resourceUrl, string clientId, string redirectUrl)
        {
            throw new AdalServiceException(AdalError.ServiceUnavailable, "The " + loginType + " sign-in page at " + resourceUrl + " cannot be reached.");
        }

        public string RunScript(string script)
        {
            throw new AdalServiceException(AdalError.ServiceUnavailable, "The Power BI sign-in page is not loaded.");
        }

        public void LoadPowerBIAzure()
        {
            throw new AdalServiceException(AdalError.ServiceUnavailable, "The Power BI sign-in page is not loaded.");
        }

        public void Dispose()
        {
            IsWpfControlDisposed = true;
        }
    }
}
