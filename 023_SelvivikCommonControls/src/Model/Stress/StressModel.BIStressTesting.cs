#region Using directives

using System;
using System.Linq;
using System.Net;
using System.Web;
using Selvivik.Entities;

#endregion

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel
    {
        /// <summary>
        /// Status value of a page added to the grid but not yet stored with the plan.
        /// </summary>
        public const string NotYetLoadedStatus = "NotYetLoaded";

        private string _status = string.Empty;
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.OnPropertyChanged(() => this.Status);
            }
        }

        private string _blnChecked = bool.FalseString;
        /// <summary>
        /// Grid selection of the page, kept as text ("True"/"False").
        /// </summary>
        public string blnChecked
        {
            get { return _blnChecked; }
            set
            {
                _blnChecked = value;
                this.OnPropertyChanged(() => this.blnChecked);
            }
        }

        private CookieContainer _loginCookies;
        /// <summary>
        /// Session cookies of the last Login of this model.
        /// </summary>
        public CookieContainer LoginCookies
        {
            get { return _loginCookies ?? (_loginCookies = new CookieContainer()); }
            set { _loginCookies = value; }
        }

        private string _loginBaseUrl;

        /// <summary>
        /// Sign-in address of the connection's user, with impersonation or act-as when the connection asks for it.
        /// </summary>
        public string GetLoginUrl(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            string url = baseUrl + "?" + string.Format("NQUser={0}&NQPassword={1}", HttpUtility.UrlEncode((bIModel.UserName ?? string.Empty).Trim()), HttpUtility.UrlEncode((bIModel.Password ?? string.Empty).Trim()));
            if (bIModel.IsImpersonate && !string.IsNullOrEmpty(bIModel.ImpersonateUserName))
                url += "&Impersonate=" + HttpUtility.UrlEncode(bIModel.ImpersonateUserName.Trim());
            else if (bIModel.IsActAs && !string.IsNullOrEmpty(bIModel.ActAsUserName))
                url += "&RUNAS=" + HttpUtility.UrlEncode(bIModel.ActAsUserName.Trim());
            return url;
        }

        /// <summary>
        /// Requests the sign-in address; true when the server answers OK and sets session cookies.
        /// </summary>
        public bool Login(string url)
        {
            LoginCookies = new CookieContainer();
            _loginBaseUrl = url.Split('?').FirstOrDefault();
            var response = DownloadFileBytes(url, LoginCookies, null, false, 0, BIModelType.Login);
            return response.HttpResponseCode == HttpStatusCode.OK && LoginCookies.Count > 0;
        }

        /// <summary>
        /// Ends the session held by the given cookies on the server of the last Login.
        /// </summary>
        public void LogOff(CookieContainer container)
        {
            if (container == null || string.IsNullOrEmpty(_loginBaseUrl))
                return;
            DownloadFileBytes(_loginBaseUrl + "?Logoff", container, null, false, 0, BIModelType.Login);
        }

        /// <summary>
        /// Ends this model's login session on the connection's server.
        /// </summary>
        public void LogOff(BIModel bIModel)
        {
            if (bIModel == null || string.IsNullOrEmpty(bIModel.Url) || _loginCookies == null)
                return;
            DownloadFileBytes(bIModel.Url.Split('?').FirstOrDefault() + "?Logoff", _loginCookies, bIModel, false, 0, BIModelType.Login);
        }
    }
}
