// Stand-in for the Power BI sign-in by authorization code in a browser of its own. The Azure AD
// sign-in is not part of this program, so it fails as an unreachable sign-in service does.
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Selvivik.Entities;

namespace Selvivik.Controls.HeadlessBrowser
{
    public partial class BrowserProcess
    {
        public BrowserProcess(BIConnectionType browserType)
        {
            throw new AdalServiceException(AdalError.ServiceUnavailable, "The Azure AD sign-in service cannot be reached (" + browserType + ").");
        }

        public AuthorizationCodeResult GetAuthorizationCode(string userName, string password, string authority, string resourceUrl, string clientId)
        {
            throw new AdalServiceException(AdalError.ServiceUnavailable, "The Azure AD sign-in service at " + authority + " cannot be reached.");
        }
    }

    /// <summary>
    /// The authorization code of a sign-in and the refresh token that comes with it.
    /// </summary>
    public class AuthorizationCodeResult
    {
        public string code;
        public string refresh_token;
    }
}
