// Stand-in for the browser control that shows the Power BI sign-in page and reads the token from
// it (the control is not part of this program). It shows no page: LoadPowerBILogin sends the user
// and password it is given to the sign-in service, as the page's form does (the token endpoint of
// the "common" authority under the PowerBI_RootAuthorizationEndpoint setting), and the page's local
// storage then reads "OK" with the stored entries (accessToken, expiresOn) once signed in, or the
// service's message when it refused (or could not be reached); it is empty while the sign-in runs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.Common;
using Selvivik.PI.PowerBIAccessTokenCache;

namespace Selvivik.Data
{
    public enum BILoginType
    {
        PowerBI
    }

    public class WPFControl : IDisposable
    {
        private Task<string> page;

        public event CancelEventHandler NewWindow;

        public bool IsWpfControlDisposed { get; private set; }

        public void LoadPowerBILogin(BILoginType loginType, bool showWindow, string userName, string password, string resourceUrl, string clientId, string redirectUrl)
        {
            string authority = ConfigSharedData.Instance.ConfigSettings["PowerBI_RootAuthorizationEndpoint"] + "common/";
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "resource", string.IsNullOrEmpty(resourceUrl) ? ConfigSharedData.Instance.ConfigSettings["PowerBI_ResourceURL"] : resourceUrl },
                { "client_id", clientId ?? string.Empty },
                { "username", userName },
                { "password", password },
            };
            page = Task.Run(async () =>
            {
                try
                {
                    JObject answer = await PowerBIToken.SignInAsync(authority, form).ConfigureAwait(false);
                    return "OK" + new JObject { ["accessToken"] = answer["access_token"], ["expiresOn"] = answer["expires_on"] }.ToString(Formatting.None);
                }
                catch (Exception ex)
                {
                    return ex.GetBaseException().Message;
                }
            });
        }

        /// <summary>The page's local storage ("localStorage", the only script the sign-in runs).</summary>
        public string RunScript(string script)
        {
            if (page == null || IsWpfControlDisposed)
                throw new InvalidOperationException("The Power BI sign-in page is not loaded.");
            return page.IsCompleted ? page.Result : string.Empty;
        }

        /// <summary>After the sign-in the page goes on to the service's start page; there is none here.</summary>
        public void LoadPowerBIAzure()
        {
        }

        public void Dispose()
        {
            IsWpfControlDisposed = true;
        }
    }
}
