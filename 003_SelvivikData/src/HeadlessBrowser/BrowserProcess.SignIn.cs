// Stand-in for the Power BI sign-in by authorization code in a browser of its own (the browser is not
// part of this program). It opens no browser: it sends the user and password to the authority's
// authorize endpoint as the sign-in page's form does, takes the code from the redirect to the
// PowerBI_RedirectURL setting and redeems it at the authority's token endpoint for the refresh
// token. A connection with no authority of its own signs in at the "common" authority under the
// PowerBI_RootAuthorizationEndpoint setting. A refusal is the sign-in service's, as ADAL's
// AdalServiceException.
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json.Linq;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.PI.PowerBIAccessTokenCache;

namespace Selvivik.Controls.HeadlessBrowser
{
    public partial class BrowserProcess
    {
        public BrowserProcess(BIConnectionType browserType)
        {
        }

        public AuthorizationCodeResult GetAuthorizationCode(string userName, string password, string authority, string resourceUrl, string clientId)
        {
            if (string.IsNullOrEmpty(authority))
                authority = ConfigSharedData.Instance.ConfigSettings["PowerBI_RootAuthorizationEndpoint"] + "common/";
            string redirect = ConfigSharedData.Instance.ConfigSettings["PowerBI_RedirectURL"];
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "response_type", "code" },
                { "client_id", clientId ?? string.Empty },
                { "resource", string.IsNullOrEmpty(resourceUrl) ? ConfigSharedData.Instance.ConfigSettings["PowerBI_ResourceURL"] : resourceUrl },
                { "redirect_uri", redirect },
                { "username", userName },
                { "password", password },
            };
            string code;
            using (HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            using (HttpResponseMessage response = http.PostAsync(authority.TrimEnd('/') + "/oauth2/authorize", new FormUrlEncodedContent(form)).Result)
            {
                string location = response.Headers.Location == null ? string.Empty : response.Headers.Location.OriginalString;
                code = location.Contains("?") ? HttpUtility.ParseQueryString(location.Substring(location.IndexOf('?') + 1))["code"] : null;
                if (string.IsNullOrEmpty(code))
                {
                    JObject refusal;
                    try { refusal = JObject.Parse(response.Content.ReadAsStringAsync().Result); }
                    catch (Newtonsoft.Json.JsonException) { refusal = new JObject(); }
                    throw new AdalServiceException((string)refusal["error"] ?? AdalError.ServiceReturnedError, (string)refusal["error_description"] ?? "The sign-in at " + authority + " gave no authorization code.");
                }
            }
            JObject answer = PowerBIToken.SignInAsync(authority, new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", code },
                { "client_id", clientId ?? string.Empty },
                { "redirect_uri", redirect },
            }).GetAwaiter().GetResult();
            return new AuthorizationCodeResult { code = code, refresh_token = (string)answer["refresh_token"] };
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
