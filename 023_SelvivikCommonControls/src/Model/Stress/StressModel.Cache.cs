/*
 * Sends the BI server's purge-all-cache call as a raw SQL request for the run's connection, signed
 * in by query parameters or by cookies depending on the connection's version.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Linq;

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel
    {
        /// <summary>
        /// Purge option 3: the run's own user (no admin user is asked for) has the BI server purge
        /// its cache before each request, so no request is answered from the cache.
        /// </summary>
        public void RefreshBIServerCache(StressSettings settings, StressRunParameters paramters)
        {
            try
            {
                BIModel user = paramters.BIModel;
                // The connection's Url is used unless it is both a Selenium connection and set for
                // custom credentials, in which case Additional_url is used.
                string baseUrl = (user.IsSeleniumConnection == false) || (user.UseCustomCredentials == false) ? user.Url : user.Additional_url;
                string url = $"{baseUrl.Split('?').FirstOrDefault()}?IssueRawSQL&_scid={user.SessionId}&SQL=call+SAPurgeAllCache()&UseCache=no";
                switch (user.ModelVersion)
                {
                    case BIModelVersion.Twelve_C:
                        // Credentials travel in the query; impersonation wins over act-as when
                        // both names are filled.
                        url += string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(user.UserName.Trim()), Uri.EscapeDataString(user.Password.Trim()));
                        if (!String.IsNullOrEmpty(user.ImpersonateUserName.Trim()))
                            url += "&Impersonate=" + Uri.EscapeDataString(user.ImpersonateUserName.Trim());
                        else if (!String.IsNullOrEmpty(user.ActAsUserName.Trim()))
                            url += "&RUNAS=" + Uri.EscapeDataString(user.ActAsUserName.Trim());
                        DownloadFileBytes(url, null, user, false, 0, BIModelType.Custom);
                        break;
                    case BIModelVersion.Eleven_G:
                        // This version needs a signed-in session first; when no cookies come back,
                        // the request goes out without any.
                        var _model_cookie = Get11GDashboardCookie(user, settings, paramters.UserName);
                        DownloadFileBytes(url, _model_cookie != null ? _model_cookie.Container : null, user, false, 0, BIModelType.Custom);
                        break;
                    // Any other version sends nothing.
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                // Failures are only logged, so no exception leaves this method.
                Logger4Net.WriteException(exc);
            }
        }
    }
}
