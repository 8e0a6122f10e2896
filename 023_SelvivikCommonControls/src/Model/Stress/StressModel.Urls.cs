/*
 * Builds the request address of a stress page for each supported BI platform from the connection
 * and the page's path, parameters and report id. Most addresses start from the connection URL with
 * its query removed. The BI Publisher one keeps only scheme, host and port, and the Tableau one is
 * relative, to be joined to the server by DownloadFileBytesTableau. Sign-in goes in the query
 * either as user and password or as a session id taken from the connection.
 */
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
        /// Report address (Go link) of this model with the connection's sign-in.
        /// </summary>
        public string GetReportUrl(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            // The path is escaped whole, slashes included, while Parameters are appended raw.
            string url = baseUrl + "?Go&Path=" + Uri.EscapeDataString(this.PagePath ?? string.Empty);
            if (!string.IsNullOrEmpty(this.Parameters))
                url += "&" + this.Parameters;
            return url + GetSignInParameters(bIModel);
        }

        /// <summary>
        /// Published report address of this model on the BI Publisher server of the connection.
        /// </summary>
        public string GetPublishedReportUrl(BIModel bIModel, StressSettings settings, string userName)
        {
            Uri baseUri = new Uri(bIModel.Url);
            // Only the scheme, host and port of the connection URL are kept; spaces in the path
            // become +, and the credentials go in id and passwd.
            string url = baseUri.GetLeftPart(UriPartial.Authority) + "/xmlpserver" + (this.PagePath ?? string.Empty).Replace(" ", "+")
                + "?id=" + HttpUtility.UrlEncode(bIModel.UserName.Trim()) + "&passwd=" + HttpUtility.UrlEncode(bIModel.Password.Trim());
            if (!string.IsNullOrEmpty(this.Parameters))
                url += "&" + this.Parameters;
            return url;
        }

        /// <summary>
        /// Open-document address of this model with the connection's session token.
        /// </summary>
        public string GetSAPParameters(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            string url = baseUrl + "?";
            // Without a report id, only the token is sent; quotes around the session id are
            // trimmed before it is encoded.
            if (!string.IsNullOrEmpty(this.SAP_REPORT_CUID))
                url += "sIDType=CUID&iDocID=" + Uri.EscapeDataString(this.SAP_REPORT_CUID.Trim()) + "&sOutputFormat=&sRefresh=Y&";
            url += "token=" + HttpUtility.UrlEncode((bIModel.SessionId ?? string.Empty).Trim().Trim('"'));
            return url;
        }

        /// <summary>
        /// Viewer address that runs this model with the connection's session.
        /// </summary>
        public string GetCognosParameters(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            // The object id is the path up to the first --, so abc--Sales gives abc; an empty path
            // gives null.
            string instanceId = (this.PagePath ?? string.Empty).Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            return baseUrl + "?b_action=cognosViewer&ui.action=run&ui.object=" + System.Net.WebUtility.UrlEncode(instanceId) + "&ui.name=" + System.Net.WebUtility.UrlEncode(this.Name)
                + "&run.outputFormat=&ui.toolbar=false&ui.header=false&CAM_ID=" + bIModel.SessionId;
        }

        /// <summary>
        /// Relative view address (site, workbook/view, parameters) of this model on the Tableau server.
        /// </summary>
        public string GetTableauParameters(BIModel bIModel, StressSettings settings, string userName)
        {
            // Segments 2 and 4 of the slash-split path form the view path:
            // /workbooks/Sales/views/Overview gives Sales/Overview. With fewer segments, the
            // missing ones are left out.
            string[] parts = (this.PagePath ?? string.Empty).Split(new string[] { "/" }, StringSplitOptions.None);
            string path = parts.Length > 2 ? parts[2] : string.Empty;
            if (parts.Length > 4)
                path = path + "/" + parts[4];
            path = path + "?:refresh=yes";
            if (!string.IsNullOrEmpty(this.Parameters))
                path = path + "&" + HttpUtility.UrlDecode(this.Parameters);
            string site = bIModel.Bi_namespace_display;
            // A blank or Default site (any case, trimmed) uses the views/... form; any other site
            // name uses the t/<site>/views/... form.
            if (string.IsNullOrEmpty(site) || site.ToUpper().Trim() == "DEFAULT")
                return "views/" + path;
            return "t/" + site + "/views/" + path;
        }

        /// <summary>
        /// Report or document address of this model on the MicroStrategy web server, with the connection's session.
        /// </summary>
        public string GetMicrostrategyUrl(BIModel bIModel, StressSettings settings, string userName)
        {
            var baseUrl = bIModel.Url.Split('?').FirstOrDefault();
            // The src prefix follows the connection URL: one containing mstrweb in any case gives
            // mstrWeb, and any other gives Main.aspx.
            string src = bIModel.Url.ToLower().Contains("mstrweb") ? "mstrWeb" : "Main.aspx";
            string url = baseUrl + "?server=" + bIModel.Bi_namespace + "&project=" + WebUtility.HtmlEncode(bIModel.Project_Id) + "&port=" + bIModel.Port;
            // Report-type models are addressed by reportID and event 4001, all others by
            // documentID and event 2048001, both using the same id field.
            if (this.Model_type == BIModelType.Report)
                url += "&reportID=" + this.SAP_REPORT_CUID + "&evt=4001&src=" + src + ".4001";
            else
                url += "&documentID=" + this.SAP_REPORT_CUID + "&evt=2048001&src=" + src + ".2048001";
            url += "&showOptionsPage=false&usrSmgr=" + bIModel.SessionId;
            if (!string.IsNullOrEmpty(this.Parameters))
                url += "&promptAnswerMode=1&promptsAnswerXML=" + this.Parameters;
            return url;
        }

        private static string GetSignInParameters(BIModel bIModel)
        {
            string url = string.Format("&NQUser={0}&NQPassword={1}", Uri.EscapeDataString(bIModel.UserName.Trim()), Uri.EscapeDataString(bIModel.Password.Trim()));
            // The impersonation flag takes precedence over act-as, and the name is added whenever
            // its flag is set.
            if (bIModel.IsImpersonate)
                url += "&Impersonate=" + Uri.EscapeDataString(bIModel.ImpersonateUserName.Trim());
            else if (bIModel.IsActAs)
                url += "&RUNAS=" + Uri.EscapeDataString(bIModel.ActAsUserName.Trim());
            return url;
        }
    }
}
