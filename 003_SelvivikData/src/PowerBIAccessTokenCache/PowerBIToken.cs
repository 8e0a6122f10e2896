// Stand-in for the Power BI access-token cache, which signs in to Azure AD and is not part of this
// program. Every fetch fails as an unreachable sign-in service does; no token is made up.
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Selvivik.Entities;

namespace Selvivik.PI.PowerBIAccessTokenCache
{
    public class PowerBIToken
    {
        private static readonly PowerBIToken instance = new PowerBIToken();

        public static PowerBIToken Instance
        {
            get { return instance; }
        }

        public Task<string> GetTokenAsync(BIModel model)
        {
            return Task.FromException<string>(new AdalServiceException(AdalError.ServiceUnavailable, "The Azure AD sign-in service at " + model.Authority + " cannot be reached."));
        }
    }
}
