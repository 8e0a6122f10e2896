/*
 * Adds two admin calls to StressModel that act on the BI server around a stress run:
 * SetUserSession requests a cache purge and ResetUserSession requests that all cursors be closed.
 * Each builds a request URL from settings.AdminUser, chooses the base address and the credential
 * parameters, and sends it through DownloadFileBytes. For the Eleven_G version,
 * Get11GDashboardCookie supplies a cookie container when it returns one. Both methods log and
 * swallow any exception. StressModelCollection is a small observable list of StressModel with
 * bulk-add helpers.
 */
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Sends a raw SQL call that purges the server cache. Twelve_C passes the admin credentials
        /// in the query string. Eleven_G relies on a dashboard cookie instead, and any other model
        /// version sends nothing.
        /// </summary>
        public async void SetUserSession(StressSettings settings, StressRunParameters paramters)
        {
            try
            {
                // UserName is only used by the Eleven_G branch, to look up the dashboard cookie.
                var UserName = paramters.UserName;
                string url = string.Empty;
                // Url is used unless both IsSeleniumConnection and UseCustomCredentials are true,
                // in which case Additional_url is used. Everything from the first '?' onward is
                // cut off, so the new query replaces any existing one.
                if ((settings.AdminUser.IsSeleniumConnection == false) || (settings.AdminUser.UseCustomCredentials == false))
                    url = $"{settings.AdminUser.Url.Split('?').FirstOrDefault()}?IssueRawSQL&_scid={settings.AdminUser.SessionId}&SQL=call+SAPurgeAllCache()&UseCache=no";
                else
                    url = $"{settings.AdminUser.Additional_url.Split('?').FirstOrDefault()}?IssueRawSQL&_scid={settings.AdminUser.SessionId}&SQL=call+SAPurgeAllCache()&UseCache=no";
                switch (settings.AdminUser.ModelVersion)
                {
                    case BIModelVersion.Twelve_C:
                        // Impersonate wins over ActAs: if both names are set, only Impersonate is
                        // appended. Trim on a null name throws, and the catch below logs it, so no
                        // request is sent.
                        if (String.IsNullOrEmpty(settings.AdminUser.ImpersonateUserName.Trim()) && String.IsNullOrEmpty(settings.AdminUser.ActAsUserName.Trim()))
                        {
                            // Uri.EscapeDataString keeps characters such as '&' or '=' in a user
                            // name or password from splitting the query into extra parameters.
                            url += string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()));
                        }
                        else if (!String.IsNullOrEmpty(settings.AdminUser.ImpersonateUserName.Trim()))
                        {
                            url += string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()), Uri.EscapeDataString(settings.AdminUser.ImpersonateUserName.Trim()));
                        }
                        else if (!String.IsNullOrEmpty(settings.AdminUser.ActAsUserName.Trim()))
                        {
                            url += string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()), Uri.EscapeDataString(settings.AdminUser.ActAsUserName.Trim()));
                        }
                        // The downloaded bytes are not used; only the request's effect on the
                        // server matters. A null container means no cookie is sent.
                        DownloadFileBytes(url, null, settings.AdminUser, false, 0, BIModelType.Custom);
                        break;
                    case BIModelVersion.Eleven_G:
                        // The cookie is fetched for the run's user name and may be null, in which
                        // case the request goes out without one.
                        var _model_cookie1 = Get11GDashboardCookie(settings.AdminUser, settings, UserName);
                        if (_model_cookie1 != null)
                        {
                            var _bytes = DownloadFileBytes(url, _model_cookie1.Container, settings.AdminUser, false, 0, BIModelType.Custom);
                        }
                        else
                        {
                            var _bytes = DownloadFileBytes(url, null, settings.AdminUser, false, 0, BIModelType.Custom);
                        }
                        break;
                    // Any other model version leaves the server untouched.
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                // Failures are only logged, and the caller is not told that the call did not
                // complete.
                Logger4Net.WriteException(exc);
            }
        }
        /// <summary>
        /// Asks the server to close all cursors for its sessions. The base address is chosen as in
        /// SetUserSession, but the Done parameter differs per model version.
        /// </summary>
        public async void ResetUserSession(StressSettings settings, StressRunParameters paramters)
        {
            try
            {
                var UserName = paramters.UserName;

                string url = string.Empty;
                switch (settings.AdminUser.ModelVersion)
                {
                    case BIModelVersion.Twelve_C:
                        url = string.Empty;
                        // The Done value stays percent-encoded so that its own '&' and '=' remain
                        // inside the single Done parameter instead of starting new top-level ones.
                        if ((settings.AdminUser.IsSeleniumConnection == false) || (settings.AdminUser.UseCustomCredentials == false))
                            url = $"{settings.AdminUser.Url.Split('?').FirstOrDefault()}?ManageSessions&_scid={settings.AdminUser.SessionId}&Action=CloseAllCursors&Done=Sessions%26Done%3dAdmin";
                        else
                            url = $"{settings.AdminUser.Additional_url.Split('?').FirstOrDefault()}?ManageSessions&_scid={settings.AdminUser.SessionId}&Action=CloseAllCursors&Done=Sessions%26Done%3dAdmin";

                        // Credentials are appended with the same precedence as in SetUserSession:
                        // plain login, then Impersonate, then RUNAS.
                        if (String.IsNullOrEmpty(settings.AdminUser.ImpersonateUserName.Trim()) && String.IsNullOrEmpty(settings.AdminUser.ActAsUserName.Trim()))
                        {
                            url += string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()));
                        }
                        else if (!String.IsNullOrEmpty(settings.AdminUser.ImpersonateUserName.Trim()))
                        {
                            url += string.Format("&NQUser={0}&NQPassword={1}&Impersonate={2}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()), Uri.EscapeDataString(settings.AdminUser.ImpersonateUserName.Trim()));
                        }
                        else if (!String.IsNullOrEmpty(settings.AdminUser.ActAsUserName.Trim()))
                        {
                            url += string.Format("&NQUser={0}&NQPassword={1}&RUNAS={2}", Uri.EscapeDataString(settings.AdminUser.UserName.Trim()), Uri.EscapeDataString(settings.AdminUser.Password.Trim()), Uri.EscapeDataString(settings.AdminUser.ActAsUserName.Trim()));
                        }
                        DownloadFileBytes(url, null, settings.AdminUser, false, 0, BIModelType.Custom);
                        break;
                    case BIModelVersion.Eleven_G:
                        url = string.Empty;
                        // Unlike Twelve_C, this branch appends no credentials; authentication
                        // depends on the cookie fetched below.
                        if ((settings.AdminUser.IsSeleniumConnection == false) || (settings.AdminUser.UseCustomCredentials == false))
                            url = $"{settings.AdminUser.Url.Split('?').FirstOrDefault()}?ManageSessions&_scid={settings.AdminUser.SessionId}&Action=CloseAllCursors&Done=saw.dll%3fSessions";
                        else
                            url = $"{settings.AdminUser.Additional_url.Split('?').FirstOrDefault()}?ManageSessions&_scid={settings.AdminUser.SessionId}&Action=CloseAllCursors&Done=saw.dll%3fSessions";


                        // When no cookie comes back, the request is still sent, just without one.
                        var _model_cookie = Get11GDashboardCookie(settings.AdminUser, settings, UserName);
                        if (_model_cookie != null)
                        {
                            var _bytes = DownloadFileBytes(url, _model_cookie.Container, settings.AdminUser, false, 0, BIModelType.Custom);
                        }
                        else
                        {
                            var _bytes = DownloadFileBytes(url, null, settings.AdminUser, false, 0, BIModelType.Custom);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);
            }
        }
    }
    /// <summary>
    /// Observable list of StressModel. Its constructors and the Add overload add items one at a
    /// time, so bound views see one change notification per item.
    /// </summary>
    public class StressModelCollection : System.Collections.ObjectModel.ObservableCollection<StressModel>
    {
        public StressModelCollection()
        {
        }
        public StressModelCollection(StressModel model)
        {
            Add(model);
        }
        public StressModelCollection(IEnumerable<StressModel> collection)
        {
            foreach (StressModel item in collection)
            {
                Add(item);
            }
        }
        /// <summary>
        /// Appends every model of another collection, in its order.
        /// </summary>
        public void Add(StressModelCollection collection)
        {
            foreach (StressModel item in collection)
            {
                Add(item);
            }
        }
    }
}
