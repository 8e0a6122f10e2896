// Stand-in for the Power BI access-token cache, which signs in to the sign-in service and is not part
// of this program. It asks the authority of the connection (its Authority, else the
// PowerBI_RootAuthorizationEndpoint setting with the connection's tenant, "common" when it has none)
// for a token with the connection's user and password (an OAuth 2 password grant on
// <authority>oauth2/token), and keeps the token on the connection. A refusal is the sign-in
// service's error and description, as ADAL's AdalServiceException.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json.Linq;
using Selvivik.Common;
using Selvivik.Entities;

namespace Selvivik.PI.PowerBIAccessTokenCache
{
    public class PowerBIToken
    {
        private static readonly PowerBIToken instance = new PowerBIToken();
        private static readonly HttpClient http = new HttpClient();

        public static PowerBIToken Instance
        {
            get { return instance; }
        }

        public async Task<string> GetTokenAsync(BIModel model)
        {
            string resource = string.IsNullOrEmpty(model.ResourceUrl) ? ConfigSharedData.Instance.ConfigSettings["PowerBI_ResourceURL"] : model.ResourceUrl;
            JObject answer = await SignInAsync(Authority(model), new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "resource", resource },
                { "client_id", string.IsNullOrEmpty(model.ClientId) ? model.ApplicationId : model.ClientId },
                { "username", model.ActualUserName },
                { "password", model.ActualPassword },
            }).ConfigureAwait(false);
            model.AccessToken = (string)answer["access_token"];
            model.PreviousAccessToken = model.AccessToken;
            model.RefreshToken = (string)answer["refresh_token"];
            model.Token_Generated = DateTime.Now;
            model.ExpiresOn = DateTimeOffset.FromUnixTimeSeconds((long)answer["expires_on"]).LocalDateTime;
            return model.AccessToken;
        }

        /// <summary>The connection's authority: its own, else the root endpoint of the settings with its tenant.</summary>
        public static string Authority(BIModel model)
        {
            if (!string.IsNullOrEmpty(model.Authority))
                return model.Authority;
            return ConfigSharedData.Instance.ConfigSettings["PowerBI_RootAuthorizationEndpoint"] + (string.IsNullOrEmpty(model.Tenant_Id) ? "common" : model.Tenant_Id) + "/";
        }

        /// <summary>
        /// Posts the form to the authority's token endpoint and returns its answer (access_token,
        /// refresh_token, expires_on …); a refusal throws AdalServiceException with its error and description.
        /// </summary>
        public static async Task<JObject> SignInAsync(string authority, IDictionary<string, string> form)
        {
            using (HttpResponseMessage response = await http.PostAsync(authority.TrimEnd('/') + "/oauth2/token", new FormUrlEncodedContent(form)).ConfigureAwait(false))
            {
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject answer;
                try { answer = JObject.Parse(text); }
                catch (Exception) { answer = new JObject(); }
                if (!response.IsSuccessStatusCode || answer["access_token"] == null)
                    throw new AdalServiceException((string)answer["error"] ?? AdalError.ServiceReturnedError, (string)answer["error_description"] ?? (int)response.StatusCode + " " + response.ReasonPhrase) { StatusCode = (int)response.StatusCode };
                return answer;
            }
        }
    }
}
