/*
 * An observable list of KeyVal pairs that renders itself as strings for report requests: a joined
 * key-value string, a portal path, and URL query strings for several report types. Each output
 * drops a fixed set of keys first. The survivors are then either joined by GetKeyValueString or
 * passed to HttpWebUtility.ConstructQueryString. KeyValueString and Path are built only when their
 * field is null or empty, then kept. Changing the items afterwards does not rebuild them unless
 * the property is first set to empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Selvivik.Common.Helper
{
    public class KeyValCollection : System.Collections.ObjectModel.ObservableCollection<KeyVal>
    {
        private string _keyValueString;
        private string _path;
        private string _dashboardParameters;
        private string _SAPParameters;
        private string _CognosParameters;
        private string _TableauParameters;

        /// <summary>
        /// Setting null or empty makes the next get rebuild the string from the current items.
        /// </summary>
        public string KeyValueString
        {
            get
            {
                if (string.IsNullOrEmpty(_keyValueString))
                {
                    _keyValueString = GetKeyValueString();
                }
                return _keyValueString;
            }
            set
            {
                _keyValueString = value;
            }
        }

        public string Path
        {
            get
            {
                if (string.IsNullOrEmpty(_path))
                {
                    string dashboardsInPortalPath = ConfigSharedData.Instance.ConfigSettings["OBIEEDashboardText"].ToString();
                    // Key matching here ignores case through ToUpper, and only the first matching
                    // entry is used. A PortalPath entry is needed, because Replace is called on
                    // the looked-up value.
                    dynamic portalPathKV = this.Where(k => k.Key.ToUpper() == "PORTALPATH").Select(k => k.Value).FirstOrDefault();
                    dynamic portalPage = this.Where(k => k.Key.ToUpper() == "PAGE").Select(k => k.Value).FirstOrDefault();

                    // For example, a PortalPath of "/shared/Dash/sales" with a setting of "Dash"
                    // and a Page of "p1" gives "/shared/_portal/sales/p1".
                    _path = portalPathKV.Replace("/" + dashboardsInPortalPath + "/", "/_portal/") + "/" + portalPage;
                }

                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public string DashboardParameters
        {
            get
            {
                if (string.IsNullOrEmpty(_dashboardParameters))
                {
                    _dashboardParameters = string.Empty;
                }
                // The key exclusion uses List.Contains with ordinal, case-sensitive equality, so
                // "url" would pass through. The string is rebuilt on every get, which overwrites
                // any value assigned through the setter.
                _dashboardParameters = HttpWebUtility.ConstructQueryString(this.Where(t => !new List<string> { "Url", "PortalPath", "Path", "Page", "Action", "format", "NQUser", "NQPassword", "RunFormat", "ReportType", "DashboardPath", "DashboardPage", "ReportName" }.Contains(t.Key)).ToList());
                return _dashboardParameters;
            }
            set
            {
                _dashboardParameters = value;
            }
        }

        public string SAPParameters
        {
            get
            {
                if (string.IsNullOrEmpty(_SAPParameters))
                {
                    _SAPParameters = string.Empty;
                }
                // Same pattern as DashboardParameters, with the key set used for SAP requests.
                _SAPParameters = HttpWebUtility.ConstructQueryString(this.Where(t => !new List<string> { "Url", "sIDType", "iDocID", "sRefresh", "ReportType", "RunFormat", "ReportPath" }.Contains(t.Key)).ToList());
                return _SAPParameters;
            }
            set
            {
                _SAPParameters = value;
            }
        }

        public string CognosParameters
        {
            get
            {
                if (string.IsNullOrEmpty(_CognosParameters))
                {
                    _CognosParameters = string.Empty;
                }
                // Both casings of ui.object are listed because the exclusion match is
                // case-sensitive.
                _CognosParameters = HttpWebUtility.ConstructQueryString(this.Where(t => !new List<string> { "Url", "ui.object", "UI.OBJECT", "b_action", "ui.action", "ui.name", "run.outputFormat", "ui.toolbar", "RunFormat", "ui.header" }.Contains(t.Key)).ToList());
                return _CognosParameters;
            }
            set
            {
                _CognosParameters = value;
            }
        }

        public string TableauParameters
        {
            get
            {
                if (string.IsNullOrEmpty(_TableauParameters))
                {
                    _TableauParameters = string.Empty;
                }
                // Same pattern again, with the key set used for Tableau requests.
                _TableauParameters = HttpWebUtility.ConstructQueryString(this.Where(t => !new List<string> { "Url", "PagePath", "SAP_ITEM_CUID", "PageName", "model_type", "tableau_content_url", "Project_Id", "Workbook_id", "Tab_User_id", "View_id", "SiteId", "RunFormat" }.Contains(t.Key)).ToList());
                return _TableauParameters;
            }
            set
            {
                _TableauParameters = value;
            }
        }

        string GetKeyValueString()
        {
            // The loop below walks this filtered list and also applies its own exclusions.
            var filteredItems = this.Where(t => !new List<string> { "Url", "PortalPath", "Page", "Action", "format", "RunFormat" }.Contains(t.Key)).ToList();

            var sb = new StringBuilder("");
            foreach (var item in filteredItems)
            {
                if (item.Key != "Url" && item.Key != "PortalPath" && item.Key != "Page" && item.Key != "Action")
                {
                    if (item.Key.Contains("val"))
                    {
                        sb.Append("@");
                        sb.Append(item.Value + "|");
                    }
                    else
                    {
                        sb.Append(item.Value);
                    }
                }
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            // Uses the same exclusions as DashboardParameters, except that DashboardPath,
            // DashboardPage, ReportName and Path stay in the query string.
            return HttpWebUtility.ConstructQueryString(this.Where(t => !new List<string> { "Url", "PortalPath", "Page", "Action", "format", "NQUser", "NQPassword", "RunFormat", "ReportType" }.Contains(t.Key)).ToList());
        }
    }
}
