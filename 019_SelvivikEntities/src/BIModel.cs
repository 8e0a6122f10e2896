/*
 * Holds one node of a BI connection tree as a bindable view model: a connection, user, folder,
 * report, page or visual, together with its credentials, cookie jars, tokens and the visibility
 * flags the editing view binds to. The constructors copy connection-level settings down from a
 * parent through Inherit and Inherit_Parent. Many setters cascade into each other: BI_Conn_Type
 * drives the Is...Connection flags, SSO_credential_type drives the Use...Credentials flags, and
 * the user-mode flags call back into SelectedUserType. Getters such as Password, UserName and
 * ActualUserName resolve placeholders, vault secrets and site suffixes at read time, so a read can
 * block on a network call. The clone methods copy a node through an XML round trip and then copy
 * cookies, sessions and parents separately, because those members are excluded from XML.
 */
using BusinessObjects.DSWS.Session;
using Newtonsoft.Json;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities.SeleniumCustomIDE;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism;
using Selvivik.CommonControls.Model.PowerBI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Timers;
using System.ComponentModel.Composition;

namespace Selvivik.Entities
{
   [Export(typeof(BIModel))]
    public partial class BIModel : SelvivikViewModelBase
    {
        #region variables

        /// <summary>
        /// Backs UseDefaultCred. It starts true and Inherit copies it from the parent. It is
        /// separate from _UseDefaultCredentials, which SSO_credential_type keeps in step with the
        /// other credential flags.
        /// </summary>
        bool _UseDefaultCred = true;
        /// <summary>
        /// Created only by CookieTimer, and only when EnableAutoRefreshCookie parses as true. Its
        /// Elapsed handler recreates the session cookie for BISoftware.OBIEE nodes.
        /// </summary>
        System.Timers.Timer timer;

        /// <summary>
        /// Main session cookie jar. A non-empty container is passed through DuplicateCookieChecker,
        /// which can return a new container, so the stored object need not be the one assigned.
        /// Null or empty containers are stored as given. JsonIgnore keeps it out of JSON, and the
        /// clone methods copy it separately with XmlHelper.DeepClone.
        /// </summary>
        [JsonIgnore]
        public CookieContainer Cookie
        {
            get
            {
                return _cookie;
            }
            set
            {
                _cookie = value;
                // Count is the number of cookies held. An empty jar skips filtering because there
                // is nothing to drop.
                if (value != null && value.Count > 0)
                {
                    _cookie = DuplicateCookieChecker(value, this);
                }

                OnPropertyChanged(() => Cookie);
            }
        }

        CookieContainer _cookie;

        /// <summary>
        /// True while Inherit or TreeClone copies data. While it is true, assigning
        /// Selenium_Scripts_XML does not reparse the script table or rebuild Selenium_Json. Both
        /// methods reset it to false when they finish. It has no change notification.
        /// </summary>
        [JsonIgnore]
        public bool is_inherit
        {
            get
            {
                return _is_inherit;
            }
            set
            {
                _is_inherit = value;
            }
        }

        bool _is_inherit;

        /// <summary>
        /// Second cookie jar, used for the SiteMinder, Browser, Selenium and ActiveDirectory
        /// connection types. It is filtered the same way as Cookie. NavigateWebBrowser replaces it
        /// and stamps AddtionalSSOSession_CreatedTime. SetModelVersion attaches it to its probe
        /// request. GetCookiesList reads it against Additional_url.
        /// </summary>
        [JsonIgnore]
        public CookieContainer Additional_cookie
        {
            get
            {
                return _Additional_cookie;
            }
            set
            {
                _Additional_cookie = value;
                if (value != null && value.Count > 0)
                {
                    _Additional_cookie = DuplicateCookieChecker(value, this);
                }

                OnPropertyChanged(() => Additional_cookie);

            }
        }

        CookieContainer _Additional_cookie;

        

        /// <summary>
        /// Backs wSession. The property is excluded from both XML and JSON, so every clone method
        /// first shares the reference and then attempts its own XML copy of the session object.
        /// </summary>
        BusinessObjects.DSWS.Session.Session _wSession;
        int _id;
        int _catalog_id;
        /// <summary>
        /// Catalog path segments. Their properties carry XmlIgnore and JsonIgnore, so the XML round
        /// trip in the clone methods drops them. Inherit copies each one explicitly.
        /// </summary>
        string _bi_catalog_prj1;
        string _bi_catalog_prj2;
        string _bi_catalog_subprj;
        string _bi_catalog_wrk1;
        string _bi_catalog_wrk2;
        string _bi_catalog_wrk3;
        string _bi_catalog_view1;
        string _bi_catalog_view2;
        string _bi_catalog_view3;
        /// <summary>
        /// Matches an Id in ConfigSharedData.SSOConnectionCollection. GetBIPasswordfromVault uses
        /// it to choose the vault endpoint and its headers.
        /// </summary>
        int _Password_Vault_Id;
        
        
        /// <summary>
        /// When _UsePassword_Vault is true, Password on Connection and User nodes returns the
        /// cached vault secret instead of the stored value.
        /// </summary>
        bool _UsePassword_Vault;
        bool _UseAccessToken_Tableau;
        bool _UseLoginValues;
        /// <summary>
        /// The node's own id as given to a constructor. For Report, ReportPage and Visual nodes,
        /// the constructor also copies it into Report_Id, Page_Id or Visual_Id.
        /// </summary>
        string _project_id;
        /// <summary>
        /// The field initializer calls GetDefaultBrowser for every new instance, so each BIModel
        /// reads the SeleniumBrowserType setting once at construction and falls back to
        /// Browser.Chrome.
        /// </summary>
        Browser _selectedBrowser = GetDefaultBrowser();
        PBIBookmarkCollection _bookmarksList = new PBIBookmarkCollection();
        string _bookmark_Data;  //Powerbi
        /// <summary>
        /// Ids passed down the Report → ReportPage → Visual chain by the string-id constructor, so
        /// a visual node carries the group, report and page ids of its ancestors.
        /// </summary>
        string _Report_Id;
        string _Page_Id;
        string _Visual_Id;
        string _Visual_Type;
        string _Visual_Title;
        string _Group_Id;
        string _Group_Name;
        /// <summary>
        /// The Guid constructor stores Capacity_ID.ToString(), which is an empty string for a null
        /// Guid. The string constructor copies the parent's value.
        /// </summary>
        string _Capcity_Id;
        bool _Is_On_Capacity;
        string _project_Name;
        /// <summary>
        /// DisplayName's getter returns Name or the parent's Name, not this field.
        /// </summary>
        string _displayName = string.Empty; // to have a seperate display_name other than actual name
        /// <summary>
        /// Refilled from the SupportedDBType enum on every read of DBTypeList.
        /// </summary>
        Array _DBTypeList;
        int _port;
        /// <summary>
        /// Ids and site data for BISoftware.TABLEAU connections. Their properties return empty for
        /// null, and Inherit copies them from the parent node.
        /// </summary>
        string _workbook_id;
        string _view_id;
        int _views_count;
        string _worksheet_id;
        string _Tab_UserId;
        string _SiteId;
        string _tableau_content_url;
        string _name;
        string __tab_name;
        bool _isBusy;
        /// <summary>
        /// Mapping label for the connection. SetModelVersion writes it into its trace log line.
        /// </summary>
        string _mapping;
        /// <summary>
        /// _url is the main server address. _Additional_url is the address whose cookies
        /// Additional_cookie holds, and for Selenium connections with custom credentials it is also
        /// the base of GetRootUrl.
        /// </summary>
        string _url;
        string _SAP_Rest_url;
        string _Additional_url;
        /// <summary>
        /// Created lazily by APIAccess, AddAccessLevel or RemoveAccessLevel. Inherit merges the
        /// parent's entries into it without duplicates.
        /// </summary>
        List<API_ACCESSLEVEL> _apiAccess;

        /// <summary>
        /// One flag per connection mode. The BI_Conn_Type setter keeps them mutually exclusive. The
        /// defaults here are not derived from _bi_conn_type, which starts as Selenium, so the flags
        /// line up with the type only after BI_Conn_Type is assigned.
        /// </summary>
        bool _IsNormalConnection = true;
        bool _IsSiteMinderConnection;
        bool _IsBrowserConnection;
        bool _IsSeleniumConnection;
        bool _IsActiveDirectoryConnection;
        bool _IsBasicAuthenticationConnection;

        string _Selenium_FilePath;
        /// <summary>
        /// Copied from the parent by Inherit and excluded from JSON. Nothing in this class reads
        /// it.
        /// </summary>
        double _Selenium_BrowserTime;

        /// <summary>
        /// Visibility values bound by the editing view. Each Is...Connection setter switches its
        /// own entry between Visible and Collapsed.
        /// </summary>
        System.Windows.Visibility _IsBasicAuthenticationVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsSiteMinderVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsBrowserVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsSeleniumVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsActiveDirectoryVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// The account, SDK-type, software-type and auth-type collections below are created lazily
        /// by their getters. Their properties are excluded from JSON, and the collection properties
        /// are also excluded from XML.
        /// </summary>
        OBIEEAccountsCollection _Accounts_Collection;

        BISAPSdkTypeCollection _BISAPSDKTypes;
        BISAPSdkType _sap_bi_sdk_type;

        BISoftwareTypeCollection _BISoftwareTypes;
        BISoftwareType _bi_type;
        /// <summary>
        /// None means not yet resolved. The Obiee_webservice_version getter fills it on first read
        /// from BI_Type and ModelVersion.
        /// </summary>
        SupportedOBIEEWebServiceVersion _obiee_webservice_version;
        /// <summary>
        /// The position of BI_Type within BISoftwareTypes, written by the BI_Type setter. It is a
        /// list position, not the fixed number given to each BISoftwareType.
        /// </summary>
        int _bi_type_index;

        /// <summary>
        /// Raw site list XML. Assigning Site_List deserializes it into _t_sites_dic.
        /// </summary>
        string _Site_List;
        TableauSiteCollection _t_sites_dic;

        int _sap_bi_sdk_index;

        /// <summary>
        /// Comma-separated namespace string. Bi_namespace_display exposes its first part.
        /// </summary>
        string _bi_namespace;
        string _bi_namespace_display;
        int _bi_namespace_index;
        List<string> _bi_namespacelist;

        int _sap_bi_auth_index;
        BISAPAuthType _selected_AuthType;
        BISAPAuthTypeCollection _SAP_AuthTypes;

        /// <summary>
        /// Item id on the catalog side. The Parent setter copies a parent's value into its child's
        /// Parent_CUID.
        /// </summary>
        string _sap_item_cuid;

        int _ms_bi_auth_index;
        BIMSAuthType _selected_MSAuthType;
        BIMSAuthTypeCollection _MS_AuthTypes;

        /// <summary>
        /// Slash-joined path strings. The string-id constructor builds Paths by appending the
        /// node's name or id to the parent's Paths.
        /// </summary>
        string _paths;
        string _parent_paths;
        string _Absolute_paths;
        bool _fromDashboard;

        /// <summary>
        /// Recomputed on every read of ActualUserName. A value assigned through the setter is
        /// overwritten on the next read.
        /// </summary>
        string _ActualUserName;

        BIModelUserTypeCollection _userTypeCollection;
        string _userName;
        /// <summary>
        /// _Vault_Password is the key sent to the vault, not a password. _temp_Password caches the
        /// secret returned for it, and _temp_Password_time records when that secret was fetched.
        /// </summary>
        string _Vault_Password;
        string _temp_Password;
        string _password;

        string _sso_userName;
        string _sso_password;

        string _basicAuth_userName;
        string _basicAuth_password;

        string _actasUserName = string.Empty;
        string _impersonateUserName;

        /// <summary>
        /// Starts at construction time. An empty Temp_Password still forces a fetch on the first
        /// vault read, whatever this time says.
        /// </summary>
        DateTime _temp_Password_time = DateTime.Now;

        string _Parent_Id;
        string _parent_CUID;

        /// <summary>
        /// Left at the enum's default value. The flag cascade in the setter runs only on
        /// assignment, so the Use...Credentials flags start from their own initializers rather than
        /// from this field.
        /// </summary>
        BICustomSSOCredentials _SSO_credential_type;

        bool _IsActualUser = true;
        bool _UseCustomCredentials;
        bool _UseLoginCredentials;
        bool _UseLoginUserEmail;
        /// <summary>
        /// Starts true, so a new node begins in default-credentials mode until SSO_credential_type
        /// or another credential flag is assigned.
        /// </summary>
        bool _UseDefaultCredentials = true;
        bool _isActAs = false;
        bool _isImpersonate = false;


        System.Windows.Visibility _IsCustomCredVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsActAsVisibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _IsImpersonateVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Dataset, page order, web and embed URLs filled by the string-id constructor for reports,
        /// datasets and dashboards.
        /// </summary>
        string _dataSetIdr;
        string _pageOrder; 
        string _webUrl;
        string _Embed_Token;
        string _EmbedUrl;          

        /// <summary>
        /// Its setter drives the four visibility fields below. Powershell_visibility and
        /// PBI_Credentials_Visibility also read this field in their own setters.
        /// </summary>
        PowerBiAppType _App_Type;

        System.Windows.Visibility _Auth_Type_Visibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _Powershell_visibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _PBI_Credentials_Visibility = System.Windows.Visibility.Collapsed;
        System.Windows.Visibility _App_Secret_Visibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Application and token fields. Inherit_Parent and Inherit copy them from the parent.
        /// ExpiresOn's setter derives _Token_Duration.
        /// </summary>
        string _applicationId;
        byte[] _tokenCache;
        bool _is_AD_Generated = false;
        string _accessToken;
        int _Token_Duration;
        DateTime _token_Generated;
        DateTime _expiresOn;
        string _applicationSecret;
        string _Tenant_Id;

        bool _isSelected;

        /// <summary>
        /// Tree item state. _isEnabled, _ShowInTree and _hasChildren start enabled, visible and
        /// true, and each property raises change notification when set.
        /// </summary>
        bool _isEnabled = true;
        System.Windows.Visibility _ShowInTree = System.Windows.Visibility.Visible;
        bool _IsExpanded;
        bool _hasChildren = true;

        string _image;
        bool _disableConName;
        
        bool _disableBi_namespace;
        bool _disableURL;

        bool _EnableUserType;
        bool _EnableConnectionType = true;

        BIModelType _modelType;
        /// <summary>
        /// Defaults to Eleven_G. SetModelVersion probes the server to decide between Eleven_G and
        /// Ten_G. GetRootUrl appends credentials only for Ten_G.
        /// </summary>
        BIModelVersion _modelVersion = BIModelVersion.Eleven_G;
        /// <summary>
        /// Starts as Selenium without running the BI_Conn_Type setter, so the Is...Connection flags
        /// keep their own defaults until the property is assigned.
        /// </summary>
        BIConnectionType _bi_conn_type = BIConnectionType.Selenium;
        string _type;
        string _sessionId;
        object _tag;


        /// <summary>
        /// Excluded from XML and JSON. The clone methods rebuild a copy of it themselves, and the
        /// string-id constructor reads its ancestors through this link.
        /// </summary>
        BIModel _parent;
        string _parent_type;
        string _parent_Name;

        /// <summary>
        /// Both child collections start empty and their getters recreate them if they are set to
        /// null. They are excluded from XML, so only Clone(true) copies Children, by serializing
        /// the collection on its own.
        /// </summary>
        BIModelCollection _children = new BIModelCollection();
        BIModelCollection _additional_children = new BIModelCollection();


        int _favouriteId;
        BIModelCollection _favourites = new BIModelCollection();

        /// <summary>
        /// Menu collections whose setters raise no change notification. Inherit shares the parent's
        /// instances by reference.
        /// </summary>
        MenuItemCollection _contextMenuCollection = new MenuItemCollection();
        MenuItemCollection _contextMenuCollection_Group = new MenuItemCollection();

        Repository _repository;
        string _owner;
        DateTime? _createdDate;
        DateTime? _accessedDate;
        DateTime? _modifiedDate;
        string _toolTip;
        string _Visual_display;
        bool _isChecked;

        bool _has_AdvancedDBDetails;
        /// <summary>
        /// Every new instance gets its own Repository preset to SupportedDBType.Oracle and a fixed
        /// user name. Inherit replaces it with the parent's instance, so inherited nodes share one
        /// object.
        /// </summary>
        Repository _AdvancedDetails_DBConnection = new Repository() { DBType = SupportedDBType.Oracle, UserName = "BIEE_BIPLATFORM" };

        /// <summary>
        /// Timestamps of the last cookie and extra-SSO sessions. NavigateWebBrowser sets the second
        /// one only when it obtains at least one cookie.
        /// </summary>
        DateTime _CookieSession_CreatedTime;
        DateTime _AddtionalSSOSession_CreatedTime;

        /// <summary>
        /// ToString returns this value. LoadSettings fills it from the first '|' field of a
        /// settings string.
        /// </summary>
        string _ssoTemplate = string.Empty;
        #endregion
        ///////////////////////Added for JSON and SeleniumIDE
        ObservableCollection<Command> _scriptsjson;
        string _selenium_cookiestring;
        /// <summary>
        /// Raw script XML. Selenium_Scripts holds the parsed table and Selenium_Json the command
        /// list built from it.
        /// </summary>
        string _Selenium_Scripts_XML;
        DataTable _Selenium_Scripts;
        DataView _Selenium_Scripts_DataView;

        /// <summary>
        /// Builds a node from a Guid id. For every type except User it first runs Inherit, which
        /// dereferences Parent and also sets it, so Parent must be non-null for those types. A User
        /// node skips Inherit, so its Parent stays unset here. Project_Id and Group_Id both become
        /// the Guid's string form, Image comes from lookup, which must be non-null, and a null
        /// Capacity_ID gives an empty Capcity_Id.
        /// </summary>
        public BIModel(Guid Id, string Name, BIModelType MType, BIModel Parent, BILookup lookup, Guid? Capacity_ID, bool? Is_On_Capacity)
        {

            if (!MType.Equals(BIModelType.User)) //Users are Child to Connection not Pool so don't inherit
            {
                Inherit(Parent);
            }
            Project_Id = Id.ToString();
            Group_Id = Id.ToString();

            Project_Name = Name;
            this.Name = Name;
            ModelType = MType;
            Image = lookup.Image;
            Capcity_Id = Capacity_ID.ToString();
        }

        /// <summary>
        /// Builds a child node under Parent for Group, Report, PaginatedReport, DataSet, Dashboard,
        /// ReportPage, Visual and other types. Inherit and Inherit_Parent copy settings first, so
        /// Parent must be non-null. Each type then derives its ids and Paths from the parent chain.
        /// Weburl is reused as the embed URL for dashboards and as the visual type name for
        /// visuals. Every branch ends by copying the parent's Capcity_Id.
        /// </summary>
        public BIModel(string Id, string Name, BIModelType MType, BIModel Parent,string  Weburl,string EmbedUrl,string DatasetId, BILookup lookup, BILookup lookup_paginated=null)
        {

            // Inherit overwrites Project_Id and Project_Name with the parent's values, so the
            // assignments from the arguments below must come after it.
            Inherit(Parent);
            Inherit_Parent(Parent);
            // Default path for types that do not build their own. Report, ReportPage and Visual
            // replace it below with a path one level deeper.
            Paths = Parent.Paths;
            Project_Id = Id;
            Project_Name = Name;
            this.Name = Name;
            ModelType = MType;
            // lookup_paginated defaults to null, so a PaginatedReport built without it throws
            // here. The empty catch lets construction continue with Image left unset.
            try
            {
                if (MType == BIModelType.Report)
                {

                    Image = lookup.Image;
                }
                else if (MType == BIModelType.PaginatedReport)
                {
                    Image = lookup_paginated.Image;
                }
                else
                {
                    Image = lookup.Image;
                }
            }
            catch
            {

            }
            
            this.Parent = Parent;
            // A group node uses its own id as Group_Id. Reports below it copy that value through
            // Parent.Group_Id.
            if (MType == BIModelType.Group)
            {
                Group_Id = Project_Id;
            }
            // The group name is read from the grandparent. A missing grandparent leaves Group_Name
            // empty, and any exception is only logged.
            if (MType == BIModelType.Report|| MType == BIModelType.PaginatedReport)
            {
                try
                {
                    if (Parent != null)
                    {
                        if (Parent.Parent != null)
                        {
                            Group_Name = Parent.Parent.Name;
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }
                WebUrl = Weburl;
                this.EmbedUrl = EmbedUrl;
                DataSetId = DatasetId;
                Group_Id = Parent.Group_Id;
                Report_Id = Project_Id;
               
                // Example: a parent Paths of "Finance" and a report named "Sales" gives
                // "Finance/Sales". Name here is the constructor argument.
                Paths = (Parent.Paths) +"/"+ Name;
            }
            if (MType.Equals(BIModelType.DataSet))
            {
                WebUrl = Weburl;
            }
            if (MType == BIModelType.Dashboard)
            {
                this.EmbedUrl = Weburl;
            }
            // A page inherits the group and report ids from its parent report and uses its own id
            // as Page_Id. A page named "Page1" under "Finance/Sales" gets "Finance/Sales/Page1".
            if (MType.Equals(BIModelType.ReportPage))
            {
                Group_Id = Parent.Group_Id;
                Report_Id = Parent.Report_Id;
                
                Page_Id = Project_Id;
                Paths = Parent.Paths+"/" + this.Name;
            }
            // For a visual, the display Name becomes the id and the title argument moves to
            // Visual_Title, so Paths ends in the id. Example: id "v7" under "Finance/Sales/Page1"
            // gives "Finance/Sales/Page1/v7". DataSetId is read from the grandparent, which must
            // therefore exist.
            if (MType.Equals(BIModelType.Visual))
            {
                Group_Id = Parent.Group_Id;
                Report_Id = Parent.Report_Id;
                Page_Id = Parent.Page_Id;
                Visual_Id = Project_Id;
                this.Name = Project_Id;
                Visual_Type = Weburl;
                Visual_Title = Name;
           
                Paths = Parent.Paths + "/" + this.Name;
                this.Parent = Parent;
                this.Parent.Parent = Parent.Parent;// used for  Group
                DataSetId = Parent.Parent.DataSetId;
                // This runs last so it can use the final Name and Visual_Type. Visual_Type must be
                // non-null because ToLower is called on it.
                Get_Visual_Image(Visual_Type, Visual_Title);
            }


            // Runs for every type. For a Group node created with this constructor, the capacity
            // comes from its parent rather than from an argument.
            Capcity_Id = Parent.Capcity_Id;
        }

        /// <summary>
        /// Sets the display text, tooltip and icon for a visual. A title longer than 30 characters
        /// shows its first 30 characters followed by "...". An empty title shows Name. The tooltip
        /// is the title followed by the type in parentheses, for example "Revenue(piechart)". The
        /// icon path is built from the lower-cased type and replaced by a generic icon when that
        /// name is not listed.
        /// </summary>
        private void Get_Visual_Image(string Visual_Type, string Visual_Title)
        {
            if (!string.IsNullOrEmpty(Visual_Title))
            {
                Visual_display = Visual_Title.Length > 30 ? Visual_Title.Substring(0, 30) + "..." : Visual_Title;
            }
            else
            {
                Visual_display = Name;
            }

            ToolTip = Visual_Title + "(" + Visual_Type + ")";

            // Example: a type of "PieChart" gives ".../Visuals/piechart.png". The list below
            // decides whether this path is kept.
            Image = "/Selvivik.ResourceManager;component/Visuals/" + Visual_Type.ToLower() + ".png";

            // Lower-case type names that have a bundled icon. Matching is exact equality on the
            // lower-cased Visual_Type, so a name must appear here exactly as it does after
            // ToLower.
            string[] lst_visual =
                                    { "actionbutton", "arcgismapsforpowerbi", "areachart", "barchart", "card",
                                      "clusteredbarchart", "clusteredcolumnchart", "columnchart", "decompositiontree", "donutchart",
                                      "filledmap", "funnelchart", "gauge", "hundredpercentstackedbarchart", "hundredpercentstackedcolumnchart",
                                      "keyinfluencers", "kpi", "lineandclusteredcolumnchart", "lineandstackedcolumnchart",
                                      "linechart", "linestackedcolumncombochart", "map", "matrix", "multirowcard", "paginatedreport(preview)",
                                      "path955", "piechart", "powerappsforpowerbi", "pythonvisual", "ribbonchart",
                                      "rscriptvisual", "scatterchart", "slicer", "smartnarrative", "stackedbarchart",
                                      "stackedcolumnchart", "tableex", "textbox", "treemap", "waterfallchart"
            
                                    };
            // An empty match array means no bundled icon exists for this type.
            var Get_Visual_Image_List = Array.FindAll(lst_visual, s => s.Equals(Visual_Type.ToLower()));
            if (Get_Visual_Image_List.Count() == 0)
            {
                //Not Found in the list
                Image = "/Selvivik.ResourceManager;component/Images/visual.png";
            }
        }

        /// <summary>
        /// Copies the software type and the application and token settings from the parent and sets
        /// Parent. It runs after Inherit in the string-id constructor, so these values replace what
        /// Inherit wrote. ExpiresOn comes before Token_Duration here, so the parent's duration
        /// survives rather than the one ExpiresOn's setter derives. ApplicationId comes after
        /// BI_Type, so its POWER_BI check sees the parent's type.
        /// </summary>
        private void Inherit_Parent(BIModel Parent)
        {
            BI_Type = Parent.BI_Type;
            this.Parent = Parent;

            ApplicationSecret = Parent.ApplicationSecret;
            AccessToken = Parent.AccessToken;
            ExpiresOn = Parent.ExpiresOn;
            Token_Duration = Parent.Token_Duration;
            TokenCache = Parent.TokenCache;
            App_Type = Parent.App_Type;
            ApplicationId = Parent.ApplicationId;
        }
        /// <summary>
        /// Needed by XmlHelper.Deserialize in the clone methods and by the composition container
        /// through the Export attribute. Fields keep their initializers.
        /// </summary>
        public BIModel()
        {
           
        }

        public string GetRootUrl(BIModel userdata, bool onlyurl = false)
        {


            string RootHomeUrl = string.Empty;
            // By De Morgan's law this branch is taken unless IsSeleniumConnection and
            // UseCustomCredentials are both true.
            if (!userdata.IsSeleniumConnection || !userdata.UseCustomCredentials)
            {
                RootHomeUrl = (userdata.Url.Split('?').FirstOrDefault()) + "?Dashboard";
                if (userdata.IsActAs || userdata.IsImpersonate)
                {
                    RootHomeUrl = (userdata.Url.Split('?').FirstOrDefault()) + "?BIEEHome";
                }
            }
            else
            {
                // Additional_url is used only for the dashboard form. The act-as and impersonate
                // form below still uses Url.
                RootHomeUrl = (userdata.Additional_url.Split('?').FirstOrDefault()) + "?Dashboard";
                if (userdata.IsActAs || userdata.IsImpersonate)
                {
                    RootHomeUrl = (userdata.Url.Split('?').FirstOrDefault()) + "?BIEEHome";
                }
            }
            // With onlyurl true, or for any version other than Ten_G, the URL carries no
            // credentials.
            if (!onlyurl)
            {
                if (userdata.ModelVersion == BIModelVersion.Ten_G)
                {
                    if (userdata.IsImpersonate)
                    {
                        // Uri.EscapeDataString percent-encodes each value, so a password such as
                        // "p&w" is sent as "p%26w" and cannot split the query. Reading Password
                        // here can trigger a vault fetch.
                        RootHomeUrl += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim()) +
                         "&Impersonate=" + Uri.EscapeDataString(userdata.ImpersonateUserName.Trim());
                    }
                    else if (userdata.IsActAs)
                    {
                        RootHomeUrl += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim()) +
                        "&RUNAS=" + Uri.EscapeDataString(userdata.ActAsUserName.Trim());
                    }
                    else
                    {
                        RootHomeUrl += "&NQUser=" + Uri.EscapeDataString(userdata.UserName.Trim()) + "&NQPassword=" + Uri.EscapeDataString(userdata.Password.Trim());
                    }


                }
            }

            return RootHomeUrl;
        }

        /// <summary>
        /// Returns a cookie jar with repeated cookie names filtered out when the
        /// IncludeDuplicateCookieCheckWebService setting parses as true. Otherwise it returns
        /// Addcookie itself. Filtering reads CookieContainer's non-public m_domainTable by
        /// reflection, walks each domain's cookie lists, and copies the kept cookies into a fresh
        /// container. A null Addcookie gives a new empty container.
        /// </summary>
        internal CookieContainer DuplicateCookieChecker(CookieContainer Addcookie, BIModel userdata)
        {
            bool IncludeDuplicateCookieCheckWebService = false;
            // TryParse leaves false when the setting is missing text or not a boolean, so
            // filtering is off by default.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeDuplicateCookieCheckWebService"].ToString(), out IncludeDuplicateCookieCheckWebService);
            // Upper-cased once for case-insensitive substring tests. It is one string, not a
            // parsed list.
            string SkipDuplicateCookie = ConfigSharedData.Instance.ConfigSettings["SkipDuplicateCookie"].ToString().ToUpper().Trim();

            CookieContainer Container = new CookieContainer();

            if (Addcookie != null)
            {
                if (IncludeDuplicateCookieCheckWebService)
                {
                    #region Duplicate Cookie Checker


                    Logger4Net.Write(LogLevel.Trace, "Duplicate Cookies may exist while using webserver");
                    Logger4Net.Write(LogLevel.Trace, "Attempting to relogin by removing duplicate Cookies in webserver");

                    bool changed=false;


                    // m_domainTable is the non-public domain table of the .NET Framework
                    // CookieContainer. InvokeMember throws MissingFieldException on a runtime
                    // without that field.
                    Hashtable table = (Hashtable)Addcookie.GetType().InvokeMember("m_domainTable", BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic, null, Addcookie, new object[] { });

                    List<string> cookieslist = new List<string>();

                    foreach (var key in table.Keys)
                    {
                        object value;

                        value = table[key];
                        Type type1 = value.GetType();
                        PropertyInfo pi2 = type1.GetProperty("Values");

                        // Each domain entry exposes its cookies through a non-public Values
                        // property whose items are CookieCollection objects. They are reached by
                        // reflection for the same reason as the table.
                        ICollection valueses = (ICollection)pi2.GetGetMethod().Invoke(value, null);
                        foreach (CookieCollection cookies in valueses)
                        {
                            foreach (System.Net.Cookie cook in cookies)
                            {
                                // Cookies whose names are not found in the setting are always
                                // copied, including repeats. The test is a substring search over
                                // the whole setting string, so with "JSESSIONID,TOKEN" a cookie
                                // named "SESSION" also counts as listed.
                                if (!SkipDuplicateCookie.ToUpper().Contains(cook.Name.ToUpper().ToString().Trim()))
                                {
                                    Container.Add(cook);
                                    cookieslist.Add(cook.Name.ToUpper());
                                    changed = true;
                                }
                                else
                                {
                                    // Listed names are copied only the first time they are seen. A
                                    // later cookie with the same upper-cased name, from another
                                    // domain or path, is dropped.
                                    if (!cookieslist.Contains(cook.Name.ToUpper().ToString().Trim()))
                                    {
                                        Container.Add(cook);
                                        cookieslist.Add(cook.Name.ToUpper());
                                        changed = true;
                                    }
                                }

                            }

                        }

                    }
                    // changed stays false only when no cookie was copied at all. In that case the
                    // original container is returned instead of the empty new one.
                    if (!changed)
                    {
                        Container = Addcookie;
                    }


                    #endregion
                }
                else
                {
                    Container = Addcookie;
                }
            }

            return Container;
        }

        /// <summary>
        /// The web service session object. Because it is excluded from XML, every clone method
        /// copies it by hand with its own serialize and deserialize step, and ChildRecursive pushes
        /// it into descendants.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BusinessObjects.DSWS.Session.Session wSession
        {
            get
            {
                return _wSession;
            }
            set
            {
                _wSession = value;
                OnPropertyChanged(() => wSession);
            }
        }

        public int Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                OnPropertyChanged(() => Id);
            }
        }
        /// <summary>
        /// Catalog id. It is copied by Inherit and, unlike the Bi_catalog_* strings, it is also
        /// written to XML.
        /// </summary>
        public int catalog_id
        {
            get
            {
                return this._catalog_id;
            }
            set
            {
                this._catalog_id = value;
                OnPropertyChanged(() => catalog_id);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_prj1
        {
            get
            {
                return this._bi_catalog_prj1;
            }
            set
            {
                this._bi_catalog_prj1 = value;
                OnPropertyChanged(() => Bi_catalog_prj1);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_prj2
        {
            get
            {
                return this._bi_catalog_prj2;
            }
            set
            {
                this._bi_catalog_prj2 = value;
                OnPropertyChanged(() => Bi_catalog_prj2);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_subprj
        {
            get
            {
                return this._bi_catalog_subprj;
            }
            set
            {
                this._bi_catalog_subprj = value;
                OnPropertyChanged(() => Bi_catalog_subprj);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_wrk1
        {
            get
            {
                return this._bi_catalog_wrk1;
            }
            set
            {
                this._bi_catalog_wrk1 = value;
                OnPropertyChanged(() => Bi_catalog_wrk1);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_wrk2
        {
            get
            {
                return this._bi_catalog_wrk2;
            }
            set
            {
                this._bi_catalog_wrk2 = value;
                OnPropertyChanged(() => Bi_catalog_wrk2);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_wrk3
        {
            get
            {
                return this._bi_catalog_wrk3;
            }
            set
            {
                this._bi_catalog_wrk3 = value;
                OnPropertyChanged(() => Bi_catalog_wrk3);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_view1
        {
            get
            {
                return this._bi_catalog_view1;
            }
            set
            {
                this._bi_catalog_view1 = value;
                OnPropertyChanged(() => Bi_catalog_view1);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_view2
        {
            get
            {
                return this._bi_catalog_view2;
            }
            set
            {
                this._bi_catalog_view2 = value;
                OnPropertyChanged(() => Bi_catalog_view2);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public string Bi_catalog_view3
        {
            get
            {
                return this._bi_catalog_view3;
            }
            set
            {
                this._bi_catalog_view3 = value;
                OnPropertyChanged(() => Bi_catalog_view3);
            }
        }
        /// <summary>
        /// Excluded from JSON but included in XML, so the clone methods keep it while JSON output
        /// does not.
        /// </summary>
        [JsonIgnore]
        public int Password_Vault_Id
        {
            get { return this._Password_Vault_Id; }
            set
            {
                this._Password_Vault_Id = value;
                OnPropertyChanged(() => Password_Vault_Id);
            }
        }

        public bool UseDefaultCred
        {
            get
            {
                return _UseDefaultCred;
            }
            set
            {
                _UseDefaultCred = value;
                OnPropertyChanged(() => UseDefaultCred);
            }
        }
        /// <summary>
        /// When true, Password on Connection and User nodes ignores the stored value and returns
        /// the vault secret looked up with Vault_Password.
        /// </summary>
        public bool UsePassword_Vault
        {
            get { return _UsePassword_Vault; }
            set
            {
                _UsePassword_Vault = value;
                OnPropertyChanged(() => UsePassword_Vault);
            }
        }
        public bool UseAccessToken_Tableau
        {
            get { return _UseAccessToken_Tableau; }
            set
            {
                _UseAccessToken_Tableau = value;
                OnPropertyChanged(() => UseAccessToken_Tableau);
            }
        }

        /// <summary>
        /// Turning this on overwrites UserName and Password with the placeholders {LOGINUSERNAME}
        /// and {LOGINPASSWORD}. Their getters replace these with the signed-in user's values only
        /// when SSO_credential_type is Login or Email. Turning it off leaves the placeholders in
        /// place.
        /// </summary>
        public bool UseLoginValues
        {
            get { return _UseLoginValues; }
            set
            {
                _UseLoginValues = value;
                if (value)
                {
                    UserName = "{LOGINUSERNAME}";
                    Password = "{LOGINPASSWORD}";
                }
                OnPropertyChanged(() => UseLoginValues);
            }
        }
        /// <summary>
        /// Null is normalized to empty and the result is trimmed. The stored field keeps any
        /// surrounding whitespace.
        /// </summary>
        public string Project_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_project_id)) { _project_id = string.Empty; }
                return _project_id.Trim();
            }
            set
            {
                _project_id = value;
                OnPropertyChanged(() => Project_Id);
            }
        }
        [JsonIgnore]
        public string Bookmark_Data
        {
            get
            {
                if (string.IsNullOrEmpty(_bookmark_Data)) { _bookmark_Data = string.Empty; }
                return _bookmark_Data.Trim();
            }
            set
            {
                _bookmark_Data = value;
                OnPropertyChanged(() => Bookmark_Data);
            }
        }

        /// <summary>
        /// The plain id properties below return whatever was stored, including null. The
        /// constructors fill them from the parent chain.
        /// </summary>
        public string Report_Id
        {
            get { return _Report_Id; }
            set
            {
                _Report_Id = value;
                OnPropertyChanged(() => Report_Id);
            }
        }
        public string Page_Id
        {
            get { return _Page_Id; }
            set
            {
                _Page_Id = value;
                OnPropertyChanged(() => Page_Id);
            }
        }
        public string Visual_Id
        {
            get { return _Visual_Id; }
            set
            {
                _Visual_Id = value;
                OnPropertyChanged(() => Visual_Id);
            }
        }
        public string Visual_Type
        {
            get { return _Visual_Type; }
            set
            {
                _Visual_Type = value;
                OnPropertyChanged(() => Visual_Type);
            }
        }
        public string Visual_Title
        {
            get { return _Visual_Title; }
            set
            {
                _Visual_Title = value;
                OnPropertyChanged(() => Visual_Title);
            }
        }


        /// <summary>
        /// Trimmed on read. Report, page and visual constructors copy this value from their parent,
        /// so it flows down from the group node.
        /// </summary>
        public string Group_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_Group_Id)) { _Group_Id = string.Empty; }
                return _Group_Id.Trim();
            }
            set { _Group_Id = value; OnPropertyChanged(() => Group_Id); }
        }
        public string Group_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_Group_Name)) { _Group_Name = string.Empty; }
                return _Group_Name.Trim();
            }
            set { _Group_Name = value; OnPropertyChanged(() => Group_Name); }
        }
        /// <summary>
        /// An empty value here also comes from a null Capacity_ID, because
        /// Nullable&lt;Guid&gt;.ToString returns an empty string.
        /// </summary>
        public string Capcity_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_Capcity_Id)) { _Capcity_Id = string.Empty; }
                return _Capcity_Id.Trim();
            }
            set { _Capcity_Id = value; OnPropertyChanged(() => Capcity_Id); }
        }
        public bool Is_On_Capacity
        {
            get { return _Is_On_Capacity; }
            set { _Is_On_Capacity = value; OnPropertyChanged(() => Is_On_Capacity); }
        }
        /// <summary>
        /// Null becomes empty, but unlike Project_Id the value is not trimmed.
        /// </summary>
        public string Project_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_project_Name)) { _project_Name = string.Empty; }
                return _project_Name;
            }
            set
            {
                _project_Name = value;
                OnPropertyChanged(() => Project_Name);
            }
        }
        /// <summary>
        /// Has no setter. Each read builds a fresh array of every SupportedDBType value.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public Array DBTypeList
        {
            get
            {
                _DBTypeList = Enum.GetValues(typeof(SupportedDBType));
                return _DBTypeList;
            }
        }
        public int Port
        {
            get
            {
                return this._port;
            }
            set
            {
                this._port = value;
                OnPropertyChanged(() => Port);
            }
        }

        /// <summary>
        /// Parses the SeleniumBrowserType setting as a Browser member name. Enum.Parse without
        /// ignoreCase is case-sensitive. Any failure, including a missing setting or an unknown
        /// name, returns Browser.Chrome.
        /// </summary>
        private static Browser GetDefaultBrowser()
        {
            try
            {
                string defaultBrowserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                Browser browser = (Browser)Enum.Parse(typeof(Browser), defaultBrowserType);
                return browser;
            }
            catch
            {
                return Browser.Chrome;
            }
        }

        /// <summary>
        /// Reading this property can change state. When the shared browser-changed flag is set and
        /// the configured default differs from the current choice, the getter switches to the
        /// default and disposes every Selenium driver pool. The flag is not cleared here, so each
        /// read repeats the check while it stays set. For POWER_BI nodes, OpenQABrowser is replaced
        /// by IE.
        /// </summary>
        [JsonIgnore]
        public Browser SelectedBrowser
        {
            get
            {
                if (Selvivik.Common.Data.BrowserChange.Instance.Is_browser_Changed)
                {
                    Browser default_browser = GetDefaultBrowser();
                    if (_selectedBrowser.ToString() != default_browser.ToString())
                    {
                        _selectedBrowser = default_browser;
                        SeleniumDriverPoolManager.Instance.DisposeAllPools();
                    }
                }
                if (_selectedBrowser == Browser.OpenQABrowser && BI_Type.softwareType == BISoftware.POWER_BI)
                {
                    _selectedBrowser = Browser.IE;
                }


                return _selectedBrowser;

            }
            set
            {
                _selectedBrowser = value;
                OnPropertyChanged(() => SelectedBrowser);
            }
        }
        /// <summary>
        /// The id properties below return empty for null and are trimmed on read.
        /// </summary>
        public string Workbook_id
        {
            get
            {
                if (string.IsNullOrEmpty(_workbook_id)) { _workbook_id = string.Empty; }
                return _workbook_id.Trim();
            }
            set
            {
                _workbook_id = value;
                OnPropertyChanged(() => Workbook_id);
            }
        }
        public string View_id
        {
            get
            {
                if (string.IsNullOrEmpty(_view_id)) { _view_id = string.Empty; }
                return _view_id.Trim();
            }
            set
            {
                _view_id = value;
                OnPropertyChanged(() => View_id);
            }
        }
        public int Views_count
        {
            get
            {
                return this._views_count;
            }
            set
            {
                this._views_count = value;
                OnPropertyChanged(() => Views_count);
            }
        }
        public string Worksheet_Id
        {
            get
            {
                if (string.IsNullOrEmpty(_worksheet_id)) { _worksheet_id = string.Empty; }
                return _worksheet_id.Trim();
            }
            set
            {
                _worksheet_id = value;
                OnPropertyChanged(() => Worksheet_Id);
            }
        }
        public string Tab_UserId
        {
            get
            {
                if (string.IsNullOrEmpty(_Tab_UserId)) { _Tab_UserId = string.Empty; }
                return _Tab_UserId.Trim();
            }
            set
            {
                _Tab_UserId = value;
                OnPropertyChanged(() => Tab_UserId);
            }
        }
        public string SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_SiteId)) { _SiteId = string.Empty; }
                return _SiteId.Trim();
            }
            set
            {
                _SiteId = value;
                OnPropertyChanged(() => SiteId);
            }
        }
        /// <summary>
        /// Unlike the id properties above, this value is not trimmed.
        /// </summary>
        public string tableau_content_url
        {
            get
            {
                if (string.IsNullOrEmpty(_tableau_content_url)) { _tableau_content_url = string.Empty; }
                return _tableau_content_url;
            }
            set
            {
                _tableau_content_url = value;
                OnPropertyChanged(() => tableau_content_url);
            }
        }
        /// <summary>
        /// Assigning null still gives a new empty collection on the next read, so callers never
        /// receive null.
        /// </summary>
        public PBIBookmarkCollection BookmarksList
        {
            get
            {
                if (_bookmarksList == null) // For insurance
                {
                    _bookmarksList = new PBIBookmarkCollection();

                }
                return _bookmarksList;
            }
            set
            {
                _bookmarksList = value;
                OnPropertyChanged(() => BookmarksList);
            }
        }

        /// <summary>
        /// Null becomes empty but is not trimmed. Visual nodes store their id here, and DisplayName
        /// reads it.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(_name)) { _name = string.Empty; }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }
        public string Tab_Name
        {
            get
            {
                if (string.IsNullOrEmpty(__tab_name)) { __tab_name = string.Empty; }
                return __tab_name;
            }
            set
            {
                __tab_name = value;
                OnPropertyChanged(() => Tab_Name);
            }
        }

        /// <summary>
        /// Written to JSON under the key "Connection Name". A User node with a parent shows the
        /// parent's Name, which is the connection. Any other node shows its own Name. Setting the
        /// value also renames Connection and MyFolder nodes. For other types the assigned value is
        /// stored but the getter does not return it.
        /// </summary>
        [JsonProperty("Connection Name")]
        public string DisplayName
        {
            get
            {
                if (ModelType == BIModelType.User && Parent != null)
                {
                    return Parent.Name;
                }
                return Name;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
                if (ModelType == BIModelType.Connection || ModelType == BIModelType.MyFolder)
                {
                    this.Name = value;
                }
            }
        }
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }
        public string Mapping
        {
            get
            {
                if (string.IsNullOrEmpty(_mapping)) { _mapping = string.Empty; }
                return _mapping.Trim();
            }
            set
            {
                _mapping = value;
                OnPropertyChanged(() => Mapping);
            }
        }
        /// <summary>
        /// Trimmed on read. The clone methods and TreeClone turn it into a Uri to choose the scheme
        /// for cookie copies, so it must then be an absolute URI. GetRootUrl and SetModelVersion
        /// take the part before '?'.
        /// </summary>
        public string Url
        {
            get
            {
                if (string.IsNullOrEmpty(_url)) { _url = string.Empty; }
                return _url.Trim();
            }
            set
            {
                _url = value;
                OnPropertyChanged(() => Url);
            }
        }
        public string SAP_Rest_Url
        {
            get
            {
                if (string.IsNullOrEmpty(_SAP_Rest_url)) { _SAP_Rest_url = string.Empty; }
                return _SAP_Rest_url.Trim();
            }
            set
            {
                _SAP_Rest_url = value;
                OnPropertyChanged(() => SAP_Rest_Url);
            }
        }



        /// <summary>
        /// GetCookiesList passes this value to new Uri, so it must be absolute whenever
        /// Additional_cookie is set.
        /// </summary>
        public string Additional_url
        {
            get
            {
                if (string.IsNullOrEmpty(_Additional_url)) { _Additional_url = string.Empty; }
                return _Additional_url.Trim();
            }
            set
            {
                _Additional_url = value;
                OnPropertyChanged(() => Additional_url);
            }
        }

        /// <summary>
        /// Read-only, and created on first read. Changes go through AddAccessLevel and
        /// RemoveAccessLevel, or by editing the returned list in place.
        /// </summary>
        [JsonIgnore]
        public List<API_ACCESSLEVEL> APIAccess
        {
            get
            {
                if (_apiAccess == null)
                {
                    _apiAccess = new List<API_ACCESSLEVEL>();
                }
                return _apiAccess;
            }

        }

        /// <summary>
        /// Adds a level only if it is not already present. Inherit calls this for each of the
        /// parent's levels, so levels this node already has are kept and none is added twice.
        /// </summary>
        public void AddAccessLevel(API_ACCESSLEVEL access)
        {
            if (_apiAccess == null)
            {
                _apiAccess = new List<API_ACCESSLEVEL>();
            }
            if (!_apiAccess.Contains(access))
            {
                _apiAccess.Add(access);
            }
        }

        /// <summary>
        /// Removes the level if present and writes trace lines on entry, on exit and for each
        /// branch. An absent level leaves the list unchanged.
        /// </summary>
        public void RemoveAccessLevel(API_ACCESSLEVEL access)
        {
            Logger4Net.Write(LogLevel.Trace, string.Format("{0} Method Entry:", MethodInfo.GetCurrentMethod().Name));

            if (_apiAccess == null)
            {
                _apiAccess = new List<API_ACCESSLEVEL>();
            }
            if (_apiAccess.Contains(access))
            {
                _apiAccess.Remove(access);

                Logger4Net.Write(LogLevel.Trace, string.Format("Api Access Level '{0}' Added for BiConnection '{1}'.",
                    access.ToString(), this.Name));
            }
            else
            {

                Logger4Net.Write(LogLevel.Trace, string.Format("Api Access Level '{0}' Exists for BiConnection '{1}'.",
                    access.ToString(), this.Name));
            }

            Logger4Net.Write(LogLevel.Trace, string.Format("{0} Method Exit:", MethodInfo.GetCurrentMethod().Name));

        }

        /// <summary>
        /// Setting true forces BI_Conn_Type to SiteMinder. That setter clears the other flags and
        /// sets this one again. On re-entry the type already matches, so the inequality guard ends
        /// the recursion. Setting false only collapses the panel and leaves BI_Conn_Type unchanged.
        /// </summary>
        public bool IsSiteMinderConnection
        {
            get
            {
                return _IsSiteMinderConnection;
            }
            set
            {
                _IsSiteMinderConnection = value;
                if (value)
                {

                    if (BI_Conn_Type != BIConnectionType.SiteMinder)
                    {
                        BI_Conn_Type = BIConnectionType.SiteMinder;
                    }
                    IsSiteMinderVisibility = System.Windows.Visibility.Visible;

                }
                else
                {
                    IsSiteMinderVisibility = System.Windows.Visibility.Collapsed;
                }

                OnPropertyChanged(() => IsSiteMinderConnection);
            }
        }
        /// <summary>
        /// Setting true while the type is Browser moves BI_Conn_Type to None, not to Browser. Trace
        /// for BI_Conn_Type = Browser: this setter runs with true, switches the type to None, and
        /// the None branch sets IsNormalConnection true and this flag false. The final state is
        /// None. The Browser panel is collapsed for every value.
        /// </summary>
        public bool IsBrowserConnection
        {
            get
            {
                return _IsBrowserConnection;
            }
            set
            {
                _IsBrowserConnection = value;
                if (value)
                {
                    if (BI_Conn_Type == BIConnectionType.Browser)
                    {
                        BI_Conn_Type = BIConnectionType.None;
                    }
                }
                IsBrowserVisibility = System.Windows.Visibility.Collapsed;
                OnPropertyChanged(() => IsBrowserConnection);
            }
        }
        /// <summary>
        /// Setting true forces the type to None. Setting false changes nothing else, so clearing
        /// this flag alone can leave no flag set.
        /// </summary>
        public bool IsNormalConnection
        {
            get
            {
                return _IsNormalConnection;
            }
            set
            {
                _IsNormalConnection = value;
                if (value)
                {

                    if (BI_Conn_Type != BIConnectionType.None)
                    {
                        BI_Conn_Type = BIConnectionType.None;
                    }

                }

                OnPropertyChanged(() => IsNormalConnection);
            }
        }
        /// <summary>
        /// Setting true forces BI_Conn_Type to Selenium and shows the Selenium panel. The re-entry
        /// from BI_Conn_Type stops at the inequality guard. Setting false only hides the panel.
        /// </summary>
        public bool IsSeleniumConnection
        {
            get
            {
                return _IsSeleniumConnection;
            }
            set
            {
                _IsSeleniumConnection = value;
                if (value)
                {
                    if (BI_Conn_Type != BIConnectionType.Selenium)
                    {
                        BI_Conn_Type = BIConnectionType.Selenium;
                    }
                    IsSeleniumVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    IsSeleniumVisibility = System.Windows.Visibility.Collapsed;
                }
                OnPropertyChanged(() => IsSeleniumConnection);
            }
        }
        /// <summary>
        /// Setting true forces ActiveDirectory and shows its panel. Setting false only hides the
        /// panel, the same pattern as the Selenium flag.
        /// </summary>
        public bool IsActiveDirectoryConnection
        {
            get
            {
                return _IsActiveDirectoryConnection;
            }
            set
            {
                _IsActiveDirectoryConnection = value;
                if (value)
                {
                    if (BI_Conn_Type != BIConnectionType.ActiveDirectory)
                    {
                        BI_Conn_Type = BIConnectionType.ActiveDirectory;
                    }
                    IsActiveDirectoryVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    IsActiveDirectoryVisibility = System.Windows.Visibility.Collapsed;
                }
                OnPropertyChanged(() => IsActiveDirectoryConnection);
            }
        }

        /// <summary>
        /// Setting true forces BasicAuthentication and shows its panel. Setting false only hides
        /// the panel.
        /// </summary>
        public bool IsBasicAuthenticationConnection
        {
            get
            {
                return _IsBasicAuthenticationConnection;
            }
            set
            {
                _IsBasicAuthenticationConnection = value;
                if (value)
                {
                    if (BI_Conn_Type != BIConnectionType.BasicAuthentication)
                    {
                        BI_Conn_Type = BIConnectionType.BasicAuthentication;
                    }
                    IsBasicAuthenticationVisibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    IsBasicAuthenticationVisibility = System.Windows.Visibility.Collapsed;
                }
                OnPropertyChanged(() => IsBasicAuthenticationConnection);
            }
        }

        [JsonIgnore]
        public Visibility IsBasicAuthenticationVisibility
        {
            get
            {
                return _IsBasicAuthenticationVisibility;
            }
            set
            {
                _IsBasicAuthenticationVisibility = value;

                OnPropertyChanged(() => IsBasicAuthenticationVisibility);
            }
        }

        [JsonIgnore]
        public Visibility IsSiteMinderVisibility
        {
            get
            {
                return _IsSiteMinderVisibility;
            }
            set
            {
                _IsSiteMinderVisibility = value;

                OnPropertyChanged(() => IsSiteMinderVisibility);
            }
        }

        [JsonIgnore]
        public string Selenium_FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_Selenium_FilePath)) { _Selenium_FilePath = string.Empty; }
                return _Selenium_FilePath;
            }
            set
            {
                _Selenium_FilePath = value;
                OnPropertyChanged(() => Selenium_FilePath);
            }
        }

        [JsonIgnore]
        public double Selenium_BrowserTime
        {
            get
            {
                return _Selenium_BrowserTime;
            }
            set
            {
                _Selenium_BrowserTime = value;
                OnPropertyChanged(() => Selenium_BrowserTime);
            }
        }

        /// <summary>
        /// Created on first read, so it is never null. It is excluded from XML, but Inherit shares
        /// the parent's instance by reference.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public OBIEEAccountsCollection Accounts_Collection
        {
            get
            {
                if (_Accounts_Collection == null)
                {
                    _Accounts_Collection = new OBIEEAccountsCollection();
                }
                return _Accounts_Collection;
            }
            set
            {
                _Accounts_Collection = value;
                OnPropertyChanged(() => Accounts_Collection);
            }
        }

        /// <summary>
        /// Returns true only when Convert.FromBase64String accepts the string and its length
        /// without spaces is a multiple of 4. "QUJD" gives true, and "abc" throws and gives false.
        /// Plain words made of base64 characters in groups of four, such as "test", also pass, so
        /// CreateSeleniumScripts treats them as encoded. A null input throws inside the try and
        /// gives false.
        /// </summary>
        public bool IsBase64Encoded(string str)
        {
            try
            {
                Convert.FromBase64String(str);

                return str.Replace(" ", "").Length % 4 == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a script XML string into Selenium_Scripts. The XML is saved to a uniquely named
        /// temporary file under the app's TEMP folder, read back with DataSet.ReadXml, and the file
        /// is deleted. Each row's Value is then normalized: values that look like base64 go through
        /// SecurityCryptography.Crypt, and TYPE commands that type the stored user name or password
        /// become placeholders. Errors are logged, not thrown.
        /// </summary>
        public void CreateSeleniumScripts(string xml)
        {
            try
            {
                XmlDocument _doc = new XmlDocument();
                _doc.LoadXml(xml);

                string FilePath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }
                // A new GUID per call keeps concurrent calls from writing to the same file.
                string ffpath = Path.Combine(FilePath, Guid.NewGuid() + ".xml").ToString();
                _doc.Save(ffpath);

                DataSet ds = new DataSet();
                ds.ReadXml(ffpath);
                if (ds != null)
                    this.Selenium_Scripts = ds.Tables["SeleniumScripts"];

                foreach (System.Data.DataRow k in Selenium_Scripts.Rows)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(k["Value"].ToString()))
                        {
                            bool encrypt = false;
                            // Values equal to the stored user name or password skip the Crypt
                            // step, so they stay plain text and can be swapped for placeholders
                            // below. Reading Password here can trigger a vault fetch.
                            if (k["Value"].ToString().Trim() != this.UserName.Trim() && k["Value"].ToString().Trim() != this.Password.Trim())
                            {
                                encrypt = IsBase64Encoded(k["Value"].ToString());
                                if (encrypt)
                                {
                                    string value1 = k["Value"].ToString();
                                    // Crypt receives the configured SecurityKey and the flag
                                    // false. An empty result keeps the original text rather than
                                    // blanking the row.
                                    string encryptedvalue = SecurityCryptography.Crypt(k["Value"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                                    if (string.IsNullOrEmpty(encryptedvalue))
                                    {
                                        k["Value"] = value1;
                                    }
                                    else
                                    {
                                        k["Value"] = encryptedvalue;
                                    }
                                }
                            }
                            // This runs after any Crypt step, so a value that comes out equal to
                            // the user name still becomes {USERNAME}. Only rows whose Command is
                            // TYPE, compared after trimming and upper-casing, are rewritten.
                            if (k["Command"].ToString().Trim().ToUpper() == "TYPE" && k["Value"].ToString().Trim() == this.UserName.Trim())
                            {
                                k["Value"] = "{USERNAME}";
                            }
                            else if (k["Command"].ToString().Trim().ToUpper() == "TYPE" && k["Value"].ToString().Trim() == this.Password.Trim())
                            {
                                k["Value"] = "{PASSWORD}";
                            }
                        }
                    }
                    catch // to handle commands w/o value
                    {

                    }
                }

                try
                {
                    // Failure to delete the temporary file is logged, and the parsed table is
                    // kept.
                    File.Delete(ffpath);
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }

            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }


        }

        [XmlIgnore]
        [JsonIgnore]
        public BISAPSdkTypeCollection BISAPSDKTypes
        {
            get
            {
                if (_BISAPSDKTypes == null)
                {
                    _BISAPSDKTypes = new BISAPSdkTypeCollection();
                }
                return _BISAPSDKTypes;
            }
            set
            {
                _BISAPSDKTypes = value;
                OnPropertyChanged(() => BISAPSDKTypes);
            }
        }

        /// <summary>
        /// Defaults on first read to the first SDK type, or null when the list is empty. The setter
        /// records the position of the item with the same description in sap_bi_sdk_index. A null
        /// value must not be assigned while the list has items, because the description is read
        /// from it inside the loop.
        /// </summary>
        [JsonIgnore]
        public BISAPSdkType sap_bi_sdk_type
        {
            get
            {
                if (_sap_bi_sdk_type == null)
                {
                    _sap_bi_sdk_type = BISAPSDKTypes.FirstOrDefault();
                }
                return _sap_bi_sdk_type;
            }
            set
            {
                _sap_bi_sdk_type = value;
                for (int i = 0; i < BISAPSDKTypes.Count(); i++)
                {
                    if (BISAPSDKTypes[i].softwareType_description == _sap_bi_sdk_type.softwareType_description)
                    {
                        sap_bi_sdk_index = i;
                        break;
                    }
                }

                OnPropertyChanged(() => sap_bi_sdk_type);
                OnPropertyChanged(() => sap_bi_sdk_index);

            }
        }

        /// <summary>
        /// Built once, on first read, from the license's comma-separated Soft_type string. Each
        /// token is trimmed and upper-cased and then matched against the recognised spellings. A
        /// match adds one entry with a fixed number from 0 to 6, marked IsSelected. Unknown tokens
        /// are skipped. Example: "OBIEE, Tableau" yields OBIEE (0) and TABLEAU (3). A string with
        /// no tokens yields OBIEE alone.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public BISoftwareTypeCollection BISoftwareTypes
        {
            get
            {
                if (_BISoftwareTypes == null)
                {
                    _BISoftwareTypes = new BISoftwareTypeCollection();
                    _BISoftwareTypes.Clear();

                    string softtypes = LicenseModelData.Instance.LICENSEDATA.Soft_type;
                    string[] splitvaluescomma = new[] { "," };
                    string[] Softwaretypes = softtypes.Split(splitvaluescomma, StringSplitOptions.RemoveEmptyEntries);

                    if (Softwaretypes != null && Softwaretypes.Length > 0)
                    {
                        foreach (string r in Softwaretypes)
                        {
                            if (r.ToString().ToUpper().Trim() == "OBIEE")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));
                            }
                            // Two spellings are accepted for several types, such as with and
                            // without an underscore or space, because each token is compared
                            // literally after trim and upper-casing.
                            if (r.ToString().ToUpper().Trim() == "BUSINESS_OBJECTS" || r.ToString().ToUpper().Trim() == "BUSINESSOBJECTS")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(1, BISoftware.BUSINESS_OBJECTS, "BusinessObjects", true));
                            }
                            if (r.ToString().ToUpper().Trim() == "COGNOS")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(2, BISoftware.COGNOS, "Cognos", true));
                            }
                            if (r.ToString().ToUpper().Trim() == "TABLEAU")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(3, BISoftware.TABLEAU, "Tableau", true));
                            }
                            if (r.ToString().ToUpper().Trim() == "BI_PUBLISHER" || r.ToString().ToUpper().Trim() == "BI PUBLISHER")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(4, BISoftware.BI_PUBLISHER, "BI Publisher", true));
                            }
                            if (r.ToString().ToUpper().Trim() == "MICROSTRATEGY")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(5, BISoftware.MICROSTRATEGY, "MicroStrategy", true));
                            }
                            if (r.ToString().ToUpper().Trim() == "POWER_BI" || r.ToString().ToUpper().Trim() == "POWER BI")
                            {
                                _BISoftwareTypes.Add(new BISoftwareType(6, BISoftware.POWER_BI, "Power BI", true));
                            }
                        }
                    }
                    else
                    {
                        // Reached when the license string contains only commas or is empty, since
                        // RemoveEmptyEntries then leaves no tokens.
                        _BISoftwareTypes.Add(new BISoftwareType(0, BISoftware.OBIEE, "OBIEE", true));

                    }
                }
                return _BISoftwareTypes;
            }
            set
            {
                _BISoftwareTypes = value;
                OnPropertyChanged(() => BISoftwareTypes);
            }
        }

        /// <summary>
        /// When unset, picks the first entry of BISoftwareTypes that is marked IsSelected. Every
        /// built-in entry is created selected, so this is the first licensed type. For a non-null
        /// value, the setter stores the list position of the entry with the same description in
        /// bi_type_index. Example: for [OBIEE, TABLEAU], TABLEAU gets index 1, not its fixed number
        /// 3.
        /// </summary>
        public BISoftwareType BI_Type
        {
            get
            {
                if (_bi_type == null)
                {
                    _bi_type = BISoftwareTypes.Where(r => r.IsSelected == true).FirstOrDefault();
                }
                return _bi_type;
            }
            set
            {
                _bi_type = value;
                if (value != null)
                {
                    for (int i = 0; i < BISoftwareTypes.Count(); i++)
                    {
                        if (BISoftwareTypes[i].softwareType_description == _bi_type.softwareType_description)
                        {
                            bi_type_index = i;
                            break;
                        }
                    }
                }

                OnPropertyChanged(() => BI_Type);
            }
        }

        /// <summary>
        /// None is treated as unset and resolved on first read. OBIEE with Ten_G gives Version5,
        /// and every other combination gives Version6. The result is stored through the setter, so
        /// it is not recomputed if ModelVersion or BI_Type change later.
        /// </summary>
        [JsonIgnore]
        public SupportedOBIEEWebServiceVersion Obiee_webservice_version
        {
            get
            {
                if (_obiee_webservice_version == SupportedOBIEEWebServiceVersion.None)
                {
                    if (BI_Type.softwareType == BISoftware.OBIEE)   // obiee and old version and old webservice version
                    {
                        if (ModelVersion == BIModelVersion.Ten_G)
                        {
                            Obiee_webservice_version = SupportedOBIEEWebServiceVersion.Version5;
                        }
                        else
                        {
                            Obiee_webservice_version = SupportedOBIEEWebServiceVersion.Version6;
                        }
                    }
                    else   //non-obiee and webservice check is not there
                    {
                        Obiee_webservice_version = SupportedOBIEEWebServiceVersion.Version6;
                    }
                }
                return _obiee_webservice_version;
            }
            set
            {
                _obiee_webservice_version = value;
                OnPropertyChanged(() => Obiee_webservice_version);
            }
        }

        [JsonIgnore]
        public int bi_type_index
        {
            get
            {
                return _bi_type_index;
            }
            set
            {
                _bi_type_index = value;
                OnPropertyChanged(() => bi_type_index);
            }
        }

        /// <summary>
        /// Stores the raw XML. A non-empty value also replaces Tab_Sites_dic with its deserialized
        /// content. An empty assignment keeps the previous site dictionary.
        /// </summary>
        public string Site_List
        {
            get
            {
                if (string.IsNullOrEmpty(_Site_List))
                {
                    _Site_List = string.Empty;
                }
                return _Site_List;
            }
            set
            {
                _Site_List = value;
                if (!string.IsNullOrEmpty(value))
                {
                    Tab_Sites_dic = XmlHelper.Deserialize<TableauSiteCollection>(_Site_List);
                }
                OnPropertyChanged(() => Site_List);
            }
        }
        /// <summary>
        /// Created empty on first read. Site_List's setter replaces it whenever non-empty XML is
        /// assigned.
        /// </summary>
        public TableauSiteCollection Tab_Sites_dic
        {
            get
            {
                if (_t_sites_dic == null)
                {
                    _t_sites_dic = new TableauSiteCollection();
                }
                return _t_sites_dic;
            }
            set
            {
                _t_sites_dic = value;
                OnPropertyChanged(() => Tab_Sites_dic);
            }
        }


        [JsonIgnore]
        public int sap_bi_sdk_index
        {
            get
            {
                return _sap_bi_sdk_index;
            }
            set
            {
                _sap_bi_sdk_index = value;
                OnPropertyChanged(() => sap_bi_sdk_index);
            }
        }

        /// <summary>
        /// Returns empty for null and for "DEFAULT" in any letter case. The field itself is
        /// overwritten, so after one read the stored value is empty as well.
        /// </summary>
        public string Bi_namespace
        {
            get
            {
                if (string.IsNullOrEmpty(_bi_namespace))
                {
                    _bi_namespace = string.Empty;
                }
                if (_bi_namespace.ToUpper().Trim() == "DEFAULT")
                {
                    _bi_namespace = string.Empty;
                }
                return _bi_namespace;
            }
            set
            {
                _bi_namespace = value;
                OnPropertyChanged(() => Bi_namespace);
            }
        }

        /// <summary>
        /// The first comma-separated part of Bi_namespace, untrimmed. Split with None always
        /// returns at least one element, so "siteA,extra" gives "siteA" and an empty namespace
        /// gives an empty string.
        /// </summary>
        public string Bi_namespace_display
        {
            get
            {
                string[] splitvaluescomma = new[] { "," };
                string[] namespacearray = Bi_namespace.Split(splitvaluescomma, StringSplitOptions.None);
                if (namespacearray != null && namespacearray.Count() > 0)
                {
                    _bi_namespace_display = namespacearray.FirstOrDefault();

                }


                return _bi_namespace_display;
            }
        }

        [JsonIgnore]
        public int Bi_namespace_index
        {
            get
            {
                return _bi_namespace_index;
            }
            set
            {
                _bi_namespace_index = value;
                OnPropertyChanged(() => Bi_namespace_index);
            }
        }

        [JsonIgnore]
        public List<string> Bi_namespace_List
        {
            get
            {
                if(_bi_namespacelist==null)
                {
                    _bi_namespacelist = new List<string>();
                }
                return _bi_namespacelist;
            }
            set
            {
                _bi_namespacelist = value;
                OnPropertyChanged(() => Bi_namespace_List);
            }
        }


        [JsonIgnore]
        public int sap_bi_auth_index
        {
            get
            {
                return _sap_bi_auth_index;
            }
            set
            {
                _sap_bi_auth_index = value;
                OnPropertyChanged(() => sap_bi_auth_index);
            }
        }
        /// <summary>
        /// Defaults on first read to the first entry of SAP_AuthTypes. The setter copies the
        /// value's i_index into sap_bi_auth_index, clears IsSelected on every entry, and sets it on
        /// the first entry with the same authType. The empty catch covers the case where no entry
        /// matches. A null value throws before the try, because i_index is read first.
        /// </summary>
        public BISAPAuthType Selected_AuthType
        {
            get
            {
                if (_selected_AuthType == null)
                {
                    _selected_AuthType = SAP_AuthTypes.FirstOrDefault();
                }
                return _selected_AuthType;
            }
            set
            {
                _selected_AuthType = value;
                this.sap_bi_auth_index = _selected_AuthType.i_index;

                try
                {
                    foreach (var item in this.SAP_AuthTypes)
                    {
                        item.IsSelected = false;
                    }


                    this.SAP_AuthTypes.Where(r => r.authType == this._selected_AuthType.authType).FirstOrDefault().IsSelected = true;
                }
                catch
                {

                }
                OnPropertyChanged(() => Selected_AuthType);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public BISAPAuthTypeCollection SAP_AuthTypes
        {
            get
            {
                if (_SAP_AuthTypes == null)
                {
                    _SAP_AuthTypes = new BISAPAuthTypeCollection();
                }

                return _SAP_AuthTypes;
            }
            set
            {
                _SAP_AuthTypes = value;
                OnPropertyChanged(() => SAP_AuthTypes);
            }
        }
        public string sap_item_CUID
        {
            get
            {
                if (string.IsNullOrEmpty(_sap_item_cuid))
                {
                    _sap_item_cuid = string.Empty;
                }
                return _sap_item_cuid;
            }
            set
            {
                _sap_item_cuid = value;
                OnPropertyChanged(() => sap_item_CUID);
            }
        }

        [JsonIgnore]
        public int MS_bi_auth_index
        {
            get
            {
                return _ms_bi_auth_index;
            }
            set
            {
                _ms_bi_auth_index = value;
                OnPropertyChanged(() => MS_bi_auth_index);
            }
        }
        /// <summary>
        /// The same selection logic as Selected_AuthType, except that a null value is stored
        /// without touching the index or the entries' IsSelected flags.
        /// </summary>
        public BIMSAuthType Selected_MSAuthType
        {
            get
            {
                if (_selected_MSAuthType == null)
                {
                    _selected_MSAuthType = MS_AuthTypes.FirstOrDefault();
                }
                return _selected_MSAuthType;
            }
            set
            {
                _selected_MSAuthType = value;
                if (value != null)
                {
                    this.MS_bi_auth_index = _selected_MSAuthType.i_index;

                    try
                    {
                        foreach (var item in this.MS_AuthTypes)
                        {
                            item.IsSelected = false;
                        }

                        this.MS_AuthTypes.Where(r => r.authType == this._selected_MSAuthType.authType).FirstOrDefault().IsSelected = true;
                    }
                    catch
                    {

                    }
                }
                OnPropertyChanged(() => Selected_MSAuthType);
            }

        }

        [XmlIgnore]
        [JsonIgnore]
        public BIMSAuthTypeCollection MS_AuthTypes
        {
            get
            {
                if (_MS_AuthTypes == null)
                {
                    _MS_AuthTypes = new BIMSAuthTypeCollection();
                }
                return _MS_AuthTypes;
            }
            set
            {
                _MS_AuthTypes = value;
                OnPropertyChanged(() => MS_AuthTypes);
            }
        }

        [JsonIgnore]
        public Visibility IsBrowserVisibility
        {
            get
            {
                return _IsBrowserVisibility;
            }
            set
            {
                _IsBrowserVisibility = value;

                OnPropertyChanged(() => IsBrowserVisibility);
            }
        }

        [JsonIgnore]
        public Visibility IsSeleniumVisibility
        {
            get
            {
                return _IsSeleniumVisibility;
            }
            set
            {
                _IsSeleniumVisibility = value;

                OnPropertyChanged(() => IsSeleniumVisibility);
            }
        }
        [JsonIgnore]
        public Visibility IsActiveDirectoryVisibility
        {
            get
            {
                return _IsActiveDirectoryVisibility;
            }
            set
            {
                _IsActiveDirectoryVisibility = value;

                OnPropertyChanged(() => IsActiveDirectoryVisibility);
            }
        }

        /// <summary>
        /// Null becomes empty. The string-id constructor builds this path by appending "/" and the
        /// node's name or id to the parent's path.
        /// </summary>
        public string Paths
        {
            get
            {
                if (string.IsNullOrEmpty(_paths))
                {
                    _paths = string.Empty;
                }
                return _paths;
            }
            set
            {
                _paths = value;

                OnPropertyChanged(() => Paths);
            }
        }

        public string Parent_Paths
        {
            get
            {
                if (string.IsNullOrEmpty(_parent_paths))
                {
                    _parent_paths = string.Empty;
                }
                return _parent_paths;
            }
            set
            {
                _parent_paths = value;
                OnPropertyChanged(() => Parent_Paths);
            }
        }

        public string Absolute_paths
        {
            get
            {
                if (string.IsNullOrEmpty(_Absolute_paths))
                {
                    _Absolute_paths = string.Empty;
                }
                return _Absolute_paths;
            }
            set
            {
                _Absolute_paths = value;
                OnPropertyChanged(() => Absolute_paths);
            }
        }

        public bool FromDashboard
        {
            get
            {
                return _fromDashboard;
            }
            set
            {
                _fromDashboard = value;

                OnPropertyChanged(() => FromDashboard);
            }
        }

        /// <summary>
        /// Recomputed on every read from the user mode, in priority order: act-as name,
        /// impersonated name, then UserName. For TABLEAU connections the suffix "-_-" plus the
        /// first namespace part is appended. "Default" is used instead when the namespace equals
        /// the DefaultTableauContentUrl setting and has no first part. Example: user "ann" with
        /// namespace "sales" gives "ann-_-sales".
        /// </summary>
        public string ActualUserName
        {
            get
            {
                if (string.IsNullOrEmpty(_ActualUserName))
                {
                    _ActualUserName = string.Empty;
                }
                if (IsActAs)
                {
                    _ActualUserName = ActAsUserName;
                }
                else if (IsImpersonate)
                {
                    _ActualUserName = ImpersonateUserName;
                }
                else
                {
                    _ActualUserName = UserName;
                }

                if (BI_Type.softwareType == BISoftware.TABLEAU)
                {

                    string defaultContentUrl = ConfigSharedData.Instance.ConfigSettings["DefaultTableauContentUrl"].ToString();
                    // Both sides are trimmed and upper-cased. Bi_namespace has already turned
                    // "DEFAULT" into empty, so a setting of "DEFAULT" compares against an empty
                    // namespace.
                    if (Bi_namespace.ToUpper().Trim() == defaultContentUrl.ToUpper().Trim())
                    {
                        if (string.IsNullOrEmpty(Bi_namespace_display))
                        {
                            _ActualUserName = _ActualUserName + "-_-" + "Default"; // Default Content Url doesnt have Site
                        }
                        else
                        {
                            _ActualUserName = _ActualUserName + "-_-" + Bi_namespace_display; // Default Content Url doesnt have Site
                        }
                    }
                    else
                    {
                        // The field was reset at the top of this read, so this guard matters only
                        // when the source user name already ends with the same suffix. In that
                        // case the suffix is not added twice.
                        if (!_ActualUserName.Trim().EndsWith(("-_-" + Bi_namespace_display)))
                        {
                            _ActualUserName = _ActualUserName + "-_-" + Bi_namespace_display;
                        }
                    }
                }
                return _ActualUserName.Trim();
            }
            set
            {
                _ActualUserName = value;

                OnPropertyChanged(() => ActualUserName);
            }
        }

        [JsonIgnore]
        public BIModelUserTypeCollection UserTypeCollection
        {
            get
            {
                if (_userTypeCollection == null)
                {
                    _userTypeCollection = new BIModelUserTypeCollection();
                }
                return _userTypeCollection;
            }
            set
            {
                _userTypeCollection = value;
                OnPropertyChanged(() => UserTypeCollection);
            }

        }

        public string ActAsUserName
        {
            get
            {
                if (string.IsNullOrEmpty(_actasUserName))
                {
                    _actasUserName = string.Empty;
                }
                return _actasUserName.Trim();
            }
            set
            {
                _actasUserName = value;
                OnPropertyChanged(() => ActAsUserName);
            }
        }

        /// <summary>
        /// The placeholder {LOGINUSERNAME}, in any letter case, is replaced by the signed-in user's
        /// name when SSO_credential_type is Login or Email. The field itself is overwritten, so the
        /// placeholder is gone after that read. Other credential types return the stored name,
        /// trimmed.
        /// </summary>
        public string UserName
        {
            get
            {
                if (string.IsNullOrEmpty(_userName)) { _userName = string.Empty; }


                if (SSO_credential_type == BICustomSSOCredentials.Login)
                {
                    if (_userName.ToString().ToUpper().Trim() == "{LOGINUSERNAME}")
                    {
                        _userName = GlobalSharedData.Instance.LoginUserName;
                    }
                }
                if (SSO_credential_type == BICustomSSOCredentials.Email)
                {
                    if (_userName.ToString().ToUpper().Trim() == "{LOGINUSERNAME}")
                    {
                        _userName = GlobalSharedData.Instance.LoginUserName;
                    }
                }

                return _userName.Trim();
            }
            set
            {
                _userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Fetches a secret over HTTP GET from the vault entry whose Id equals
        /// model.Password_Vault_Id, with pswrd as the id query parameter, and returns the secret
        /// member of the JSON reply. Request credentials, headers, user agent, redirect and
        /// keep-alive handling come from configuration and the vault entry. No matching entry, or
        /// any exception, gives an empty string, because errors are only logged.
        /// </summary>
        public string GetBIPasswordfromVault(BIModel model,string pswrd)
        {
            string reString = string.Empty;

            // The shared In_SSO_Call flag is set for the duration of the call. The catch does not
            // rethrow, so the reset at the end always runs.
            Selvivik.Common.ConfigSharedData.Instance.In_SSO_Call = true;

            try
            {

                // ServicePointManager settings are process-wide, so these assignments affect every
                // later HTTP request in the application, not just this one.
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 48;
                //https://stackoverflow.com/questions/4926676/mono-https-webrequest-fails-with-the-authentication-or-decryption-has-failed/15656460#15656460
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                int MaxServicePointIdleTime = 100;
                // The setting is in seconds. For example, 30 becomes 30000 ms. TryParse writes 0
                // when the text does not parse, which replaces the initial 100.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
                ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;


                int TimeOut = 0;
                // The timeout is in seconds and is applied below as TimeOut * 1000 ms. A missing
                // or unparsable value leaves 0, which gives a zero-millisecond timeout.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out TimeOut);

                var to = ConfigSharedData.Instance.SSOConnectionCollection.Where(r => r.Id == (model.Password_Vault_Id)).FirstOrDefault();
                if (to != null)
                {
                    string url = string.Empty; // send the url
                    url = to.conjur_service_url;

                    url = url + "?id=" + pswrd;// send the password
                    // Only the base service URL is logged. The id parameter added above is not.
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + to.conjur_service_url);

                    HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(url);
                    try
                    {
                        string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                        // An unknown NetworkCredentialsType name makes Enum.Parse throw. The inner
                        // catch logs it, and the request continues without explicit credentials.
                        NetWorkConnectionType connectionType = (NetWorkConnectionType)(
                                                                Enum.Parse(
                                                                     typeof(NetWorkConnectionType),
                                                                     type));
                        if ((int)connectionType == (int)NetWorkConnectionType.DefaultCredentials)
                        {
                            WebReq.Credentials = CredentialCache.DefaultCredentials;
                        }
                        if ((int)connectionType == (int)NetWorkConnectionType.DefaultNetworkCredentials)
                        {
                            WebReq.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        if ((int)connectionType == (int)NetWorkConnectionType.CustomNetworkCredentials)
                        {
                            string _userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();// Selenium and obiee connect to proxy and different user hence this user should be given here
                            string _password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                            string _domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                            WebReq.Credentials = new NetworkCredential(_userName, _password, _domain);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Logger4Net.WriteException(Ex);
                    }


            

                    WebReq.Method = "GET";

                    WebReq.Accept = "*/*";
                    WebReq.Timeout = TimeOut * 1000;

   


                    // Deal with headers
                    if (!string.IsNullOrEmpty(to.conjur_account))
                    {
                        // Each vault header is sent only when its value is non-empty, so an entry
                        // can leave any of them out.
                        WebReq.Headers.Add("CONJUR_ACCOUNT", to.conjur_account);

                    }
                    if (!string.IsNullOrEmpty(to.conjur_auth_login))
                    {
                        WebReq.Headers.Add("CONJUR_AUTHN_LOGIN", to.conjur_auth_login);

                    }
                    if (!string.IsNullOrEmpty(to.conjur_auth_apikey))
                    {
                        WebReq.Headers.Add("CONJUR_AUTHN_API_KEY", to.conjur_auth_apikey);

                    }
                    if (!string.IsNullOrEmpty(to.conjur_app_url))
                    {
                        WebReq.Headers.Add("CONJUR_APPLIANCE_URL", to.conjur_app_url);

                    }
                    if (!string.IsNullOrEmpty(to.conjur_auth_url))
                    {
                        WebReq.Headers.Add("CONJUR_AUTHN_URL", to.conjur_auth_url);

                    }
                    if (!string.IsNullOrEmpty(to.conjur_sslcert_base64))
                    {
                        WebReq.Headers.Add("CONJUR_SSL_CERT_B64", to.conjur_sslcert_base64);

                    }




                    WebReq.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString(); //Dont give IE as User Agent will result in exception

                    bool includeWebRedirects = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out includeWebRedirects);
                    // When redirects are enabled, HttpWebRequest rejects a
                    // MaximumAutomaticRedirections of 0 or less with ArgumentException. A missing
                    // redirect count therefore sends the whole call to the outer catch, which
                    // returns an empty string.
                    WebReq.AllowAutoRedirect = includeWebRedirects;
                    if (includeWebRedirects)
                    {
                        WebReq.AllowAutoRedirect = includeWebRedirects;
                        int noOfRedirects = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noOfRedirects);
                        WebReq.MaximumAutomaticRedirections = noOfRedirects;
                    }
                    bool KeepAlive = false;
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out KeepAlive);
                    WebReq.KeepAlive = KeepAlive;


                    // HttpWebRequest throws WebException for error status codes, so a refused or
                    // failed lookup ends in the outer catch.
                    HttpWebResponse response = (HttpWebResponse)WebReq.GetResponse();

                    StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                    reString = sr.ReadToEnd().ToString();

                    // A reply without a secret member deserializes with a null secret, so the
                    // method then returns null rather than an empty string.
                    SSOKey lr = JsonConvert.DeserializeObject<SSOKey>(reString);
                    reString = lr.secret;
                }



            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }

            Selvivik.Common.ConfigSharedData.Instance.In_SSO_Call = false;

            return reString;
        }
        /// <summary>
        /// The vault key that identifies the secret, not the password itself. Password passes it to
        /// GetBIPasswordfromVault.
        /// </summary>
        public string Vault_Password
        {
            get
            {
                return _Vault_Password;
            }
            set
            {
                _Vault_Password = value;
                OnPropertyChanged(() => Vault_Password);
            }
        }

        /// <summary>
        /// The last secret fetched from the vault. Password reuses it until AutoRefreshVaultTime
        /// seconds have passed since Temp_Password_Time.
        /// </summary>
        public string Temp_Password
        {
            get
            {
                return _temp_Password;
            }
            set
            {
                _temp_Password = value;
                OnPropertyChanged(() => Temp_Password);
            }
        }

        public DateTime Temp_Password_Time
        {
            get
            {
                return _temp_Password_time;
            }
            set
            {
                _temp_Password_time = value;
                OnPropertyChanged(() => Temp_Password_Time);
            }
        }

        /// <summary>
        /// For Connection and User nodes with UsePassword_Vault, the stored password is discarded
        /// and the cached vault secret is returned. The secret is fetched again when the cache is
        /// empty or stale, and the result is empty when there is no Vault_Password. Other nodes
        /// resolve {LOGINPASSWORD} the same way UserName resolves its placeholder. A read can
        /// therefore block on a network request.
        /// </summary>
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(_password)) { _password = string.Empty; }

                if (UsePassword_Vault)
                {
                    if (ModelType == BIModelType.Connection || ModelType == BIModelType.User)
                    {
                        _password = string.Empty;
                        if (!string.IsNullOrEmpty(Vault_Password))
                        {
                            if (ConfigSharedData.Instance.In_SSO_Call)
                            {
                                Task.Run(async () =>
                                {
                                    await Task.Delay(2000);
                                });
                            }
                            

                            int AutoRefreshVaultTime = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoRefreshVaultTime"], out AutoRefreshVaultTime);

                            // Example: with AutoRefreshVaultTime 300 and a fetch at 10:00:00,
                            // reads until 10:05:00 reuse the cache. A value of 0, or an unparsable
                            // one, makes every read fetch again, because the test uses <=.
                            if (string.IsNullOrEmpty(Temp_Password) || Temp_Password_Time.AddSeconds(AutoRefreshVaultTime) <= DateTime.Now)
                            {
                                Temp_Password = GetBIPasswordfromVault(this, Vault_Password);
                                Temp_Password_Time = DateTime.Now;
                            }

                            _password = Temp_Password;
                        }
                        return _password.Trim();
                    }
                }

              
                // Reached for nodes that do not use the vault. Login and Email both substitute the
                // signed-in user's password for the placeholder and overwrite the field.
                if (SSO_credential_type == BICustomSSOCredentials.Login)
                {
                    if (_password.ToString().ToUpper().Trim() == "{LOGINPASSWORD}")
                    {
                        _password = GlobalSharedData.Instance.LoginPassword;
                    }
                }
                if (SSO_credential_type == BICustomSSOCredentials.Email)
                {
                    if (_password.ToString().ToUpper().Trim() == "{LOGINPASSWORD}")
                    {
                        _password = GlobalSharedData.Instance.LoginPassword;
                    }
                }

                return _password.Trim();


            }
            set
            {
                _password = value;
                OnPropertyChanged(() => Password);
            }
        }

        // AccountManager Changes - Start
        public string SSO_UserName
        {
            get
            {
                if (string.IsNullOrEmpty(_sso_userName)) { _sso_userName = string.Empty; }

                return _sso_userName.Trim();
            }
            set
            {
                _sso_userName = value;
                OnPropertyChanged(() => SSO_UserName);
            }
        }

        public string SSO_Password
        {
            get
            {
                if (string.IsNullOrEmpty(_sso_password)) { _sso_password = string.Empty; }

                return _sso_password.Trim();

            }
            set
            {
                _sso_password = value;
                OnPropertyChanged(() => SSO_Password);
            }
        }
        // AccountManager Changes - End

        #region Basic Authentication Model

        public string BasicAuth_UserName
        {
            // Null becomes empty and the result is trimmed. Inherit copies these credentials from
            // the parent without running any other cascade.
            get
            {
                if (string.IsNullOrEmpty(_basicAuth_userName)) { _basicAuth_userName = string.Empty; }

                return _basicAuth_userName.Trim();
            }
            set
            {
                _basicAuth_userName = value;
                OnPropertyChanged(() => BasicAuth_UserName);
            }
        }

        public string BasicAuth_Password
        {
            get
            {
                if (string.IsNullOrEmpty(_basicAuth_password)) { _basicAuth_password = string.Empty; }

                return _basicAuth_password.Trim();

            }
            set
            {
                _basicAuth_password = value;
                OnPropertyChanged(() => BasicAuth_Password);
            }
        }

        #endregion Basic Authentication Model

        public string ImpersonateUserName
        {
            get
            {
                if (string.IsNullOrEmpty(_impersonateUserName)) { _impersonateUserName = string.Empty; }
                return _impersonateUserName.Trim();
            }
            set
            {
                _impersonateUserName = value;
                OnPropertyChanged(() => ImpersonateUserName);
            }
        }
        public string Parent_Id
        {
            get
            {
                return this._Parent_Id;
            }
            set
            {
                this._Parent_Id = value;
                OnPropertyChanged(() => Parent_Id);
            }
        }
        public string Parent_CUID
        {
            get
            {
                if (_parent_CUID == null)
                {
                    _parent_CUID = string.Empty;
                }
                return _parent_CUID;
            }
            set
            {
                _parent_CUID = value;
                OnPropertyChanged(() => Parent_CUID);
            }
        }

        /// <summary>
        /// Setting true clears act-as and impersonation and sets SelectedUserType to None. That
        /// setter sees IsActualUser already true and stops, so the recursion ends. Setting false
        /// changes nothing else, so IsActAs or IsImpersonate must be set to pick another mode.
        /// </summary>
        public bool IsActualUser
        {
            get { return _IsActualUser; }
            set
            {
                _IsActualUser = value;
                if (value)
                {
                    IsActAs = false;
                    IsImpersonate = false;
                    SelectedUserType = BIUserType.None;
                }
                OnPropertyChanged(() => IsActualUser);
            }
        }

        /// <summary>
        /// Sets exactly one of the four Use...Credentials flags to match the value, with members
        /// compared by name. Each flag setter, given true, calls back here only when the type
        /// differs. The field is stored first, so the chain ends after one step. A value outside
        /// the four names changes no flag.
        /// </summary>
        public BICustomSSOCredentials SSO_credential_type
        {
            get { return _SSO_credential_type; }
            set
            {
                _SSO_credential_type = value;
                if (value.ToString() == BICustomSSOCredentials.Default.ToString())
                {
                    UseDefaultCredentials = true;
                    UseCustomCredentials = false;
                    UseLoginCredentials = false;
                    UseLoginUserEmail = false;
                }
                else if (value.ToString() == BICustomSSOCredentials.Custom.ToString())
                {
                    UseDefaultCredentials = false;
                    UseCustomCredentials = true;
                    UseLoginCredentials = false;
                    UseLoginUserEmail = false;
                }
                else if (value.ToString() == BICustomSSOCredentials.Login.ToString())
                {
                    UseDefaultCredentials = false;
                    UseCustomCredentials = false;
                    UseLoginCredentials = true;
                    UseLoginUserEmail = false;
                }
                else if (value.ToString() == BICustomSSOCredentials.Email.ToString())
                {
                    UseDefaultCredentials = false;
                    UseCustomCredentials = false;
                    UseLoginCredentials = false;
                    UseLoginUserEmail = true;
                }
                OnPropertyChanged(() => SSO_credential_type);
            }
        }



        /// <summary>
        /// Setting true collapses the custom-credential fields and switches the type to Default.
        /// The int comparison is equivalent to comparing the enum values. Setting false leaves the
        /// type unchanged.
        /// </summary>
        public bool UseDefaultCredentials
        {
            get { return _UseDefaultCredentials; }
            set
            {
                _UseDefaultCredentials = value;
                if (value)
                {
                    IsCustomCredVisibility = System.Windows.Visibility.Collapsed;
                    if ((int)SSO_credential_type != (int)BICustomSSOCredentials.Default)
                    {
                        SSO_credential_type = BICustomSSOCredentials.Default;
                    }
                }
                OnPropertyChanged(() => UseDefaultCredentials);
            }
        }

        /// <summary>
        /// This is the only credential flag whose false value also collapses the custom-credential
        /// fields. Setting true shows them and switches the type to Custom.
        /// </summary>
        public bool UseCustomCredentials
        {
            get { return _UseCustomCredentials; }
            set
            {
                _UseCustomCredentials = value;
                if (value)
                {
                    IsCustomCredVisibility = System.Windows.Visibility.Visible;
                    if (SSO_credential_type != BICustomSSOCredentials.Custom)
                    {
                        SSO_credential_type = BICustomSSOCredentials.Custom;
                    }
                }
                else
                {
                    IsCustomCredVisibility = System.Windows.Visibility.Collapsed;

                }
                OnPropertyChanged(() => UseCustomCredentials);
            }
        }

        /// <summary>
        /// Setting true hides the custom fields and switches the type to Login. Both UserName and
        /// Password then resolve the login placeholders. Setting false changes nothing else.
        /// </summary>
        public bool UseLoginCredentials
        {
            get { return _UseLoginCredentials; }
            set
            {
                _UseLoginCredentials = value;
                if (value)
                {
                    IsCustomCredVisibility = System.Windows.Visibility.Collapsed;
                    if (SSO_credential_type != BICustomSSOCredentials.Login)
                    {
                        SSO_credential_type = BICustomSSOCredentials.Login;
                    }
                }
                OnPropertyChanged(() => UseLoginCredentials);
            }
        }

        /// <summary>
        /// Setting true switches the type to Email. The UserName and Password getters resolve
        /// placeholders for Email the same way as for Login.
        /// </summary>
        public bool UseLoginUserEmail
        {
            get { return _UseLoginUserEmail; }
            set
            {
                _UseLoginUserEmail = value;
                if (value)
                {
                    IsCustomCredVisibility = System.Windows.Visibility.Collapsed;
                    if (SSO_credential_type != BICustomSSOCredentials.Email)
                    {
                        SSO_credential_type = BICustomSSOCredentials.Email;
                    }
                }
                OnPropertyChanged(() => UseLoginUserEmail);
            }
        }

        /// <summary>
        /// Setting true makes act-as the only mode: it clears impersonation and the actual-user
        /// flag and sets SelectedUserType to ActAs, which finds IsActAs already true and stops.
        /// Setting false only hides the act-as field, so all three user flags can end up false.
        /// </summary>
        public bool IsActAs
        {
            get { return _isActAs; }
            set
            {
                _isActAs = value;
                if (value)
                {
                    IsActAsVisibility = System.Windows.Visibility.Visible;
                    IsImpersonate = false;
                    IsActualUser = false;
                    SelectedUserType = BIUserType.ActAs;
                }
                else
                {
                    IsActAsVisibility = System.Windows.Visibility.Collapsed;
                }

                OnPropertyChanged(() => IsActAs);
            }
        }

        [JsonIgnore]
        public Visibility IsCustomCredVisibility
        {
            get { return _IsCustomCredVisibility; }
            set
            {
                _IsCustomCredVisibility = value;

                OnPropertyChanged(() => IsCustomCredVisibility);
            }
        }

        [JsonIgnore]
        public Visibility IsActAsVisibility
        {
            get { return _IsActAsVisibility; }
            set
            {
                _IsActAsVisibility = value;

                OnPropertyChanged(() => IsActAsVisibility);
            }
        }
        [JsonIgnore]
        public Visibility IsImpersonateVisibility
        {
            get { return _IsImpersonateVisibility; }
            set
            {
                _IsImpersonateVisibility = value;

                OnPropertyChanged(() => IsImpersonateVisibility);
            }
        }
        /// <summary>
        /// Mirrors IsActAs. Setting true clears act-as and the actual-user flag and sets
        /// SelectedUserType to Impersonate. Setting false only hides the field.
        /// </summary>
        public bool IsImpersonate
        {
            get { return _isImpersonate; }
            set
            {
                _isImpersonate = value;
                if (value)
                {
                    IsImpersonateVisibility = Visibility.Visible;
                    IsActAs = false;
                    IsActualUser = false;
                    SelectedUserType = BIUserType.Impersonate;
                }
                else
                {
                    IsImpersonateVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged(() => IsImpersonate);
            }
        }

        public string DataSetId
        {
            get { return _dataSetIdr; }
            set
            {
                _dataSetIdr = value;
                OnPropertyChanged(() => DataSetId);
            }
        }
        public string PageOrder
        {
            get { return _pageOrder; }
            set
            {
                _pageOrder = value;

                OnPropertyChanged(() => PageOrder);
            }
        }

        public string WebUrl
        {
            get { return _webUrl; }
            set
            {
                _webUrl = value;
                OnPropertyChanged(() => WebUrl);
            }
        }

        public string Embed_Token
        {
            get { return _Embed_Token; }
            set
            {
                _Embed_Token = value;

                OnPropertyChanged(() => Embed_Token);
            }
        }
        public string EmbedUrl
        {
            get
            {
                return _EmbedUrl;
            }
            set
            {
                _EmbedUrl = value;
                OnPropertyChanged(() => EmbedUrl);
            }
        }

        /// <summary>
        /// Sets panel visibilities for each app type. Service_Principal shows the auth-type and
        /// secret panels. Interactive_Login hides the auth-type, secret and credentials panels.
        /// Power_Shell hides those three and the PowerShell panel. Any other value shows only the
        /// credentials panel. The field is stored first because the two visibility setters below
        /// read App_Type.
        /// </summary>
        public PowerBiAppType App_Type
        {
            get
            {
                return this._App_Type;
            }
            set
            {
                _App_Type = value;
                // Powershell_visibility's own setter forces Visible for every type except
                // Power_Shell, so only the Power_Shell branch below ends with it collapsed.
                Powershell_visibility = Visibility.Visible;
                if (value == PowerBiAppType.Service_Principal)
                {
                    Auth_Type_Visibility = Visibility.Visible;
                    PBI_Credentials_Visibility = Visibility.Collapsed;
                    App_Secret_Visibility = Visibility.Visible;
                }
                else if (value == PowerBiAppType.Interactive_Login)
                {
                    Auth_Type_Visibility = Visibility.Collapsed;
                    PBI_Credentials_Visibility = Visibility.Collapsed;
                    App_Secret_Visibility = Visibility.Collapsed;
                }
                else if (value == PowerBiAppType.Power_Shell)
                {
                    Auth_Type_Visibility = Visibility.Collapsed;
                    App_Secret_Visibility = Visibility.Collapsed;
                    PBI_Credentials_Visibility = Visibility.Collapsed;
                    Powershell_visibility = Visibility.Collapsed;
                }
                else
                {
                    Auth_Type_Visibility = Visibility.Collapsed;
                    App_Secret_Visibility = Visibility.Collapsed;
                    PBI_Credentials_Visibility = Visibility.Visible;
                }
                OnPropertyChanged(() => App_Type);
            }
        }
        [JsonIgnore]
        public Visibility Auth_Type_Visibility
        {
            get { return _Auth_Type_Visibility; }
            set
            {
                _Auth_Type_Visibility = value;
                OnPropertyChanged(() => Auth_Type_Visibility);
            }
        }
        /// <summary>
        /// Any assigned value is replaced by Visible unless App_Type is Power_Shell. Only that type
        /// can collapse the panel.
        /// </summary>
        [JsonIgnore]
        public Visibility Powershell_visibility
        {
            get { return _Powershell_visibility; }
            set
            {
                if (App_Type != PowerBiAppType.Power_Shell)
                {
                    value = Visibility.Visible;
                }

                _Powershell_visibility = value;
                OnPropertyChanged(() => Powershell_visibility);
            }
        }
        /// <summary>
        /// While App_Type is Master_User, any assigned value is replaced by Visible. Assigning
        /// Collapsed in that state still shows the panel.
        /// </summary>
        [JsonIgnore]
        public Visibility PBI_Credentials_Visibility
        {
            get { return _PBI_Credentials_Visibility; }
            set
            {
                if (App_Type == PowerBiAppType.Master_User)
                {
                    value = Visibility.Visible;
                }
                _PBI_Credentials_Visibility = value;
                OnPropertyChanged(() => PBI_Credentials_Visibility);
            }
        }
        [JsonIgnore]
        public Visibility App_Secret_Visibility
        {
            get { return _App_Secret_Visibility; }
            set
            {
                _App_Secret_Visibility = value;
                OnPropertyChanged(() => App_Secret_Visibility);
            }
        }
        /// <summary>
        /// For POWER_BI nodes, a non-empty id also becomes Url. It also fills UserName when that is
        /// empty, and reading UserName here can resolve the login placeholder. BI_Type must resolve
        /// to a non-null entry because softwareType is read from it.
        /// </summary>
        public string ApplicationId
        {
            get { return _applicationId; }
            set
            {
                _applicationId = value;
                if (BI_Type.softwareType.Equals(BISoftware.POWER_BI) && !string.IsNullOrEmpty(_applicationId))
                {
                    Url = _applicationId;
                }
                if (string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(_applicationId))
                {
                    UserName = _applicationId;
                }
                OnPropertyChanged(() => ApplicationId);
            }
        }

        /// <summary>
        /// Raw token cache bytes. Inherit and Inherit_Parent assign the parent's array, so parent
        /// and child share one array.
        /// </summary>
        public byte[] TokenCache
        {
            get { return _tokenCache; }
            set
            {
                _tokenCache = value;
                OnPropertyChanged(() => TokenCache);
            }
        }

        public bool Is_AD_Generated
        {
            get { return _is_AD_Generated; }
            set
            {
                _is_AD_Generated = value;
                OnPropertyChanged(() => Is_AD_Generated);
            }
        }

        public string AccessToken
        {
            get { return _accessToken; }
            set
            {
                _accessToken = value;
                OnPropertyChanged(() => AccessToken);
            }
        }

        public int Token_Duration
        {
            get { return _Token_Duration; }
            set
            {
                _Token_Duration = value;
                OnPropertyChanged(() => Token_Duration);
            }
        }
        public DateTime Token_Generated
        {
            get
            {
                return _token_Generated;
            }
            set
            {
                _token_Generated = value;
                OnPropertyChanged(() => Token_Generated);
            }
        }
        /// <summary>
        /// Also sets Token_Duration to the whole minutes from now plus 15 minutes until the expiry,
        /// truncated toward zero. Example: set at 10:00:00 with expiry 11:00:00 gives 45, and set
        /// at 10:10:00 with expiry 10:20:00 gives -5. A Token_Duration assigned before ExpiresOn,
        /// as Inherit does, is therefore replaced.
        /// </summary>
        public DateTime ExpiresOn
        {
            get { return _expiresOn; }
            set
            {
                _expiresOn = value;
                try
                {
                    DateTime timevariable = DateTime.Now.AddMinutes(15);
                    Token_Duration = (int)(value - timevariable).TotalMinutes;
                }
                catch (Exception)
                {

                }
                OnPropertyChanged(() => ExpiresOn);
            }
        }
        public string ApplicationSecret
        {
            get { return _applicationSecret; }
            set
            {
                _applicationSecret = value;
                OnPropertyChanged(() => ApplicationSecret);
            }
        }
        public string Tenant_Id
        {
            get
            {
                return _Tenant_Id;
            }
            set
            {
                _Tenant_Id = value;
                OnPropertyChanged(() => Tenant_Id);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;

                OnPropertyChanged(() => IsSelected);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;

                OnPropertyChanged(() => IsEnabled);
            }
        }

        [JsonIgnore]
        public Visibility ShowInTree
        {
            get
            {
                return _ShowInTree;
            }
            set
            {
                _ShowInTree = value;

                OnPropertyChanged(() => ShowInTree);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
            set
            {
                _IsExpanded = value;
                OnPropertyChanged(() => IsExpanded);
            }
        }

        public bool HasChildren
        {
            get
            {
                return _hasChildren;
            }
            set
            {
                _hasChildren = value;
                OnPropertyChanged(() => HasChildren);
            }
        }

        /// <summary>
        /// Image path for the tree item. Null becomes empty. Get_Visual_Image sets it for visuals
        /// and the constructors set it from the lookup for other types.
        /// </summary>
        public string Image
        {
            get
            {
                if (string.IsNullOrEmpty(_image)) { _image = string.Empty; }
                return _image;
            }
            set
            {
                _image = value;

                OnPropertyChanged(() => Image);
            }
        }

        public bool DisableConName
        {
            get
            {
                return _disableConName;
            }
            set
            {
                _disableConName = value;

                OnPropertyChanged(() => DisableConName);
            }
        }

        public bool DisableBi_namespace
        {
            get
            {
                return _disableBi_namespace;
            }
            set
            {
                _disableBi_namespace = value;

                OnPropertyChanged(() => DisableBi_namespace);
            }
        }

        public bool DisableURL
        {
            get
            {
                return _disableURL;
            }
            set
            {
                _disableURL = value;

                OnPropertyChanged(() => DisableURL);
            }
        }

        public bool EnableUserType
        {
            get
            {
                return _EnableUserType;
            }
            set
            {
                _EnableUserType = value;

                OnPropertyChanged(() => EnableUserType);
            }
        }

        public bool EnableConnectionType
        {
            get
            {
                return _EnableConnectionType;
            }
            set
            {
                _EnableConnectionType = value;

                OnPropertyChanged(() => EnableConnectionType);
            }
        }

        /// <summary>
        /// Raw node type. DisplayName, Password, the constructors and both menu builders branch on
        /// it.
        /// </summary>
        public BIModelType ModelType
        {
            get
            {
                return _modelType;
            }
            set
            {
                _modelType = value;
                OnPropertyChanged(() => ModelType);
            }
        }

        /// <summary>
        /// Excluded from JSON, so a node rebuilt from JSON falls back to Eleven_G until
        /// SetModelVersion or Inherit sets it.
        /// </summary>
        [JsonIgnore]
        public BIModelVersion ModelVersion
        {
            get
            {
                return _modelVersion;
            }
            set
            {
                _modelVersion = value;
                OnPropertyChanged(() => ModelVersion);
            }
        }

        /// <summary>
        /// Keeps the six connection flags mutually exclusive. For each member, matched by name,
        /// exactly one flag is set true and the rest false. Flag setters re-enter here only when
        /// the type differs, so the chain stops after one level. Browser is the exception:
        /// IsBrowserConnection's setter switches the type on to None, so assigning Browser ends
        /// with None and IsNormalConnection true.
        /// </summary>
        public BIConnectionType BI_Conn_Type
        {
            get { return _bi_conn_type; }
            set
            {
                _bi_conn_type = value;
                if (value.ToString() == BIConnectionType.None.ToString())
                {
                    IsNormalConnection = true;
                    IsSiteMinderConnection = false;
                    IsBrowserConnection = false;
                    IsSeleniumConnection = false;
                    IsActiveDirectoryConnection = false;
                    IsBasicAuthenticationConnection = false;
                }
                else if (value.ToString() == BIConnectionType.SiteMinder.ToString())
                {
                    IsNormalConnection = false;
                    IsSiteMinderConnection = true;
                    IsBrowserConnection = false;
                    IsSeleniumConnection = false;
                    IsActiveDirectoryConnection = false;
                    IsBasicAuthenticationConnection = false;
                }
                else if (value.ToString() == BIConnectionType.Browser.ToString())
                {
                    IsNormalConnection = false;
                    IsSiteMinderConnection = false;
                    IsBrowserConnection = true;
                    IsSeleniumConnection = false;
                    IsActiveDirectoryConnection = false;
                    IsBasicAuthenticationConnection = false;
                }
                else if (value.ToString() == BIConnectionType.Selenium.ToString())
                {
                    IsNormalConnection = false;
                    IsSiteMinderConnection = false;
                    IsBrowserConnection = false;
                    IsSeleniumConnection = true;
                    IsActiveDirectoryConnection = false;
                    IsBasicAuthenticationConnection = false;
                }
                else if (value.ToString() == BIConnectionType.ActiveDirectory.ToString())
                {
                    IsNormalConnection = false;
                    IsSiteMinderConnection = false;
                    IsBrowserConnection = false;
                    IsSeleniumConnection = false;
                    IsActiveDirectoryConnection = true;
                    IsBasicAuthenticationConnection = false;
                }
                else if (value.ToString() == BIConnectionType.BasicAuthentication.ToString())
                {
                    IsNormalConnection = false;
                    IsSiteMinderConnection = false;
                    IsBrowserConnection = false;
                    IsSeleniumConnection = false;
                    IsActiveDirectoryConnection = false;
                    IsBasicAuthenticationConnection = true;
                }
                OnPropertyChanged(() => BI_Conn_Type);

            }
        }

        /// <summary>
        /// Free-text type string. Null becomes empty, and it is independent of ModelType.
        /// </summary>
        public string Type
        {
            get
            {
                if (string.IsNullOrEmpty(_type)) { _type = string.Empty; }
                return _type;
            }
            set
            {
                _type = value;

                OnPropertyChanged(() => Type);
            }
        }

        [JsonIgnore]
        public string SessionId
        {
            get
            {
                if (String.IsNullOrEmpty(_sessionId))
                {
                    _sessionId = String.Empty;
                }
                return _sessionId;
            }
            set
            {
                _sessionId = value;
                this.OnPropertyChanged(() => SessionId);
            }
        }

        /// <summary>
        /// Returns an empty string object when unset, so binding code never receives null.
        /// </summary>
        [JsonIgnore]
        public object Tag
        {
            get
            {
                if (_tag == null)
                {
                    _tag = String.Empty;
                }

                return _tag;
            }
            set
            {
                _tag = value;
                this.OnPropertyChanged(() => Tag);
            }
        }

        /// <summary>
        /// Setting a non-null parent copies its sap_item_CUID into Parent_CUID. Setting null leaves
        /// Parent_CUID as it was. Excluded from XML, so the clone methods rebuild the parent copy
        /// themselves.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public BIModel Parent
        {
            get
            {
                return this._parent;
            }
            set
            {
                this._parent = value;
                if (value != null)
                {
                    Parent_CUID = value.sap_item_CUID;
                }
                this.OnPropertyChanged(() => Parent);
            }
        }

        /// <summary>
        /// Read-only. It is refreshed from Parent when one exists. Otherwise it keeps the last
        /// value it cached, or empty.
        /// </summary>
        public string Parent_type
        {
            get
            {
                if (Parent != null)
                {
                    _parent_type = Parent.ModelType.ToString();
                }

                if (_parent_type == null)
                {
                    _parent_type = string.Empty;
                }

                return _parent_type;
            }
        }
        /// <summary>
        /// Same caching rule as Parent_type: after Parent is set to null, the last parent's name is
        /// still returned.
        /// </summary>
        public string Parent_Name
        {
            get
            {
                if (Parent != null)
                {
                    _parent_Name = Parent.Name;
                }
                if (_parent_Name == null)
                {
                    _parent_Name = string.Empty;
                }
                return _parent_Name;
            }
        }
        /// <summary>
        /// Excluded from XML, so a plain Clone produces a node with no children. Clone(true)
        /// serializes this collection separately.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection Children
        {
            get
            {
                if (this._children == null)
                {
                    this._children = new BIModelCollection();
                }

                return this._children;
            }
            set
            {
                this._children = value;
                this.OnPropertyChanged(() => Children);
            }
        }
        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection Additional_Children
        {
            get
            {
                if (this._additional_children == null)
                {
                    this._additional_children = new BIModelCollection();
                }

                return this._additional_children;
            }
            set
            {
                this._additional_children = value;
                this.OnPropertyChanged(() => Additional_Children);
            }
        }

        public int FavoruiteId
        {
            get
            {
                return _favouriteId;
            }
            set
            {
                _favouriteId = value;
                OnPropertyChanged(() => FavoruiteId);
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public BIModelCollection Favourites
        {
            get
            {
                if (this._favourites == null)
                {
                    this._favourites = new BIModelCollection();
                }

                return this._favourites;
            }
            set
            {
                this._favourites = value;
                this.OnPropertyChanged(() => Favourites);
            }
        }

        /// <summary>
        /// The setter raises no change notification, so bindings see a replaced collection only
        /// after they read the property again.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public MenuItemCollection ContextMenuCollection
        {
            get
            {
                return this._contextMenuCollection;
            }

            set
            {
                this._contextMenuCollection = value;
            }
        }

        [JsonIgnore]
        [XmlIgnore]
        public MenuItemCollection ContextMenuCollection_Group
        {
            get
            {
                return this._contextMenuCollection_Group;
            }

            set
            {
                this._contextMenuCollection_Group = value;
            }
        }
        [JsonIgnore]
        public Repository Repository
        {
            get
            {
                return this._repository;
            }

            set
            {
                this._repository = value;
                this.OnPropertyChanged(() => this.Repository);
            }


        }
        public string Owner
        {
            get
            {
                if (string.IsNullOrEmpty(_owner))
                {
                    _owner = string.Empty;
                }
                return _owner;
            }
            set
            {
                _owner = value;

                OnPropertyChanged(() => Owner);
            }
        }

        [JsonIgnore]
        public DateTime? CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;

                OnPropertyChanged(() => CreatedDate);
            }
        }

        [JsonIgnore]
        public DateTime? AccessedDate
        {
            get
            {
                return _accessedDate;
            }
            set
            {
                _accessedDate = value;

                OnPropertyChanged(() => AccessedDate);
            }
        }

        [JsonIgnore]
        public DateTime? ModifiedDate
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                _modifiedDate = value;

                OnPropertyChanged(() => ModifiedDate);
            }
        }

        public string ToolTip
        {
            get
            {
                if (string.IsNullOrEmpty(_toolTip))
                {
                    _toolTip = string.Empty;
                }
                return _toolTip;
            }
            set
            {
                _toolTip = value;

                OnPropertyChanged(() => ToolTip);
            }
        }
        public string Visual_display
        {
            get
            {
                if (string.IsNullOrEmpty(_Visual_display))
                {
                    _Visual_display = string.Empty;
                }
                return _Visual_display;
            }
            set
            {
                _Visual_display = value;

                OnPropertyChanged(() => Visual_display);
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;

                OnPropertyChanged(() => IsChecked);
            }
        }
        public bool has_AdvancedDBDetails
        {
            get
            {
                return _has_AdvancedDBDetails; ;
            }
            set
            {
                _has_AdvancedDBDetails = value;
                OnPropertyChanged(() => has_AdvancedDBDetails);
            }
        }
        /// <summary>
        /// Preset to a new Repository per instance. Inherit replaces it with the parent's instance
        /// by reference, so edits on one node show up on the other.
        /// </summary>
        public Repository AdvancedDetails_DBConnection
        {
            get
            {
                return this._AdvancedDetails_DBConnection;
            }

            set
            {
                this._AdvancedDetails_DBConnection = value;
                this.OnPropertyChanged(() => AdvancedDetails_DBConnection);
            }


        }

        /// <summary>
        /// Neither timestamp setter raises change notification. Inherit copies both from the
        /// parent, and ChildRecursive pushes CookieSession_CreatedTime down a cloned tree.
        /// </summary>
        [JsonIgnore]
        public DateTime CookieSession_CreatedTime
        {
            get
            {
                return _CookieSession_CreatedTime;
            }
            set
            {
                _CookieSession_CreatedTime = value;
            }
        }

        [JsonIgnore]
        public DateTime AddtionalSSOSession_CreatedTime
        {
            get
            {
                return _AddtionalSSOSession_CreatedTime;
            }
            set
            {
                _AddtionalSSOSession_CreatedTime = value;
            }
        }


        System.Timers.Timer AdditionalCookie_timer;

        /// <summary>
        /// Starts a repeating System.Timers.Timer that refreshes Additional_cookie every
        /// AdditionalSSORefreshInterval seconds, so 600 becomes 600000 ms. The setting must parse
        /// to a positive number, because System.Timers.Timer throws ArgumentException for an
        /// interval of 0.
        /// </summary>
        public void AdditionalCookieTimer()
        {
            double AdditionalSSORefreshInterval = 0;
            double.TryParse(ConfigSharedData.Instance.ConfigSettings["AdditionalSSORefreshInterval"].ToString(), out AdditionalSSORefreshInterval);

            AdditionalCookie_timer = new System.Timers.Timer((AdditionalSSORefreshInterval) * 1000);
            AdditionalCookie_timer.Elapsed += OnAdditionalCookieTimer_Elapsed;
            AdditionalCookie_timer.Start();
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread. The refresh is dispatched to the UI thread
        /// because NavigateWebBrowser creates a WPF WebBrowser control, which must be created and
        /// used on that thread.
        /// </summary>
        private async void OnAdditionalCookieTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
            {

                NavigateWebBrowser(this);
            });
        }

        /// <summary>
        /// Sets the underlying ActiveX browser's Silent property so that script errors do not open
        /// dialogs. The COM object lives in WebBrowser's non-public _axIWebBrowser2 field and is
        /// reached by reflection.
        /// </summary>
        public void HideScriptErrors(WebBrowser webBrowser, bool hide)
        {
            FieldInfo fi;

            if (webBrowser != null)
            {
                fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fi == null)
                {
                    return; // cast to WebBrowser failed
                }

                object browser = fi.GetValue(webBrowser);
                if (browser == null)
                {
                    // Not fully initialized yet, wait for the "Loaded" event
                    webBrowser.Loaded += (o, s) => HideScriptErrors(webBrowser, hide);
                    return;
                }

                browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { hide });
            }
        }
        /// <summary>
        /// Refreshes model.Additional_cookie. A new WebBrowser that is not placed in any window
        /// loads the root URL, messages are pumped for AdditionalSSOSleepInterval seconds so the
        /// page can load, and then Cookie_Container.GetWebBrowserCookieContainer returns the jar to
        /// store. Only a non-empty jar updates AddtionalSSOSession_CreatedTime. A null or empty jar
        /// keeps the old timestamp.
        /// </summary>
        internal void NavigateWebBrowser(BIModel model)
        {



            WebBrowser webBrowser = new WebBrowser();
            bool hideScriptErrors = false;


            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["HideScriptErrors"].ToString(), out hideScriptErrors);
            if (hideScriptErrors)
            {
                HideScriptErrors(webBrowser, true);
            }



            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

            // The root URL includes credentials for Ten_G models, because GetRootUrl is called
            // without onlyurl.
            string rootHomeurl = Cookie_Container.GetRootUrl(model);

            string keys = ConfigSharedData.Instance.ConfigSettings["AdditionalHeadersForBrowserEmulation"].ToString();


            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Re-pinging for obiee url for user : " + model.ActualUserName);
            webBrowser.Navigate(new Uri(rootHomeurl));

            
            int additionalSSOSleepInterval=0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["AdditionalSSOSleepInterval"], out additionalSSOSleepInterval);

            // The seconds come from an int setting. An unparsable value gives 0, which ends the
            // wait almost at once and leaves little time for the page to load.
            Wait(additionalSSOSleepInterval);


            // Assigning through the property runs DuplicateCookieChecker on a non-empty result
            // before it is stored.
            model.Additional_cookie = Cookie_Container.GetWebBrowserCookieContainer(webBrowser, model);

            if(model.Additional_cookie!=null)
            {
                if(model.Additional_cookie.Count>0)
                {
                    model.AddtionalSSOSession_CreatedTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Runs a nested dispatcher frame until a helper thread has slept for the given seconds and
        /// ends it. Input, rendering and other queued UI work keep running in the meantime, so
        /// re-entrant UI events can fire during the wait. The call must be made on a thread with a
        /// running Dispatcher.
        /// </summary>
        private static void Wait(double seconds)
        {
            var frame = new DispatcherFrame();
            new Thread((ThreadStart)(() =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(seconds));
                frame.Continue = false;
            })).Start();
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Starts a repeating refresh timer only when EnableAutoRefreshCookie parses as true. The
        /// interval is AutoRefreshCookieTime seconds and must be positive, for the same reason as
        /// in AdditionalCookieTimer.
        /// </summary>
        public void CookieTimer()
        {
            bool cookietimer = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EnableAutoRefreshCookie"].ToString(), out cookietimer);
            if (cookietimer)
            {
                double AutoRefreshCookieTime = 0;
                double.TryParse(ConfigSharedData.Instance.ConfigSettings["AutoRefreshCookieTime"].ToString(), out AutoRefreshCookieTime);
                timer = new System.Timers.Timer((AutoRefreshCookieTime) * 1000);

                timer.Elapsed += OnTimer_Elapsed;
                timer.Start();
            }
        }


        /// <summary>
        /// Only BISoftware.OBIEE nodes act on each tick: this model alone is passed to
        /// Cookie_Container.CreateUsersCookie with the CommonTimeOut seconds. An exception escaping
        /// an async void handler would be raised on the thread pool, so every exception is caught
        /// and logged at Fatal level.
        /// </summary>
        private async void OnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                int TimeOut = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out TimeOut);
                List<BIModel> DistinctUsers_to_CreateCookie = new List<BIModel>();
                if (BI_Type.softwareType == BISoftware.OBIEE)
                {
                    DistinctUsers_to_CreateCookie.Add(this);
                    await Cookie_Container.CreateUsersCookie(DistinctUsers_to_CreateCookie, TimeOut, false);

                }

            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(LogLevel.Fatal, Ex);
            }
        }

        #region For JSON and SeleniumIDE





        [JsonIgnore]
        public string selenium_cookiestring
        {
            get
            {
                return this._selenium_cookiestring;
            }
            set
            {
                this._selenium_cookiestring = value;
            }
        }

        /// <summary>
        /// Assigning non-blank XML while is_inherit is false parses it into Selenium_Scripts and
        /// appends one Command per row to Selenium_Json. While is_inherit is true the text is only
        /// stored. The setter trims the raw value before checking, so null must not be assigned
        /// here. Both the XML and the table raise change notifications.
        /// </summary>
        [JsonIgnore]
        public string Selenium_Scripts_XML
        {
            get
            {
                if (string.IsNullOrEmpty(_Selenium_Scripts_XML))
                {
                    _Selenium_Scripts_XML = string.Empty;
                }
                return _Selenium_Scripts_XML;
            }
            set
            {
                _Selenium_Scripts_XML = value;

                if (!string.IsNullOrWhiteSpace(_Selenium_Scripts_XML.Trim()) && !is_inherit)
                {
                    CreateSeleniumScripts(_Selenium_Scripts_XML.Trim());
                    CreateJsonSelenium(Selenium_Scripts);
                }

                OnPropertyChanged(() => Selenium_Scripts_XML);
                OnPropertyChanged(() => Selenium_Scripts);
            }
        }
        /// <summary>
        /// Maps each row's Command, Target and Value columns to a new Command object and appends it
        /// to Selenium_Json. A missing column throws, which is logged and stops the loop with the
        /// earlier rows already added.
        /// </summary>
        private void CreateJsonSelenium(DataTable Selenium_Scripts)
        {
            Command commands = null;
            try
            {
                foreach (DataRow dr in Selenium_Scripts.Rows)
                {
                    commands = new Command();
                    commands.command = dr["Command"].ToString();
                    commands.target = dr["Target"].ToString();
                    commands.value = dr["Value"].ToString();
                    Selenium_Json.Add(commands); // Populate data inside the datatable Selenium_Scripts to populate the json
                }
            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }

        }

        /// <summary>
        /// Created empty on first read. It is excluded from XML and JSON, so Inherit assigns the
        /// parent's collection by reference.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ObservableCollection<Command> Selenium_Json
        {
            get
            {
                if (_scriptsjson == null)
                {
                    this._scriptsjson = new ObservableCollection<Command>();
                }
                return _scriptsjson;
            }
            set
            {
                this._scriptsjson = value;
                OnPropertyChanged(() => Selenium_Json);
            }
        }

        /// <summary>
        /// Never null on read. A missing table is replaced by an empty SeleniumScripts table with
        /// Command, Target and Value columns, and Clone copies only that schema. A table assigned
        /// here is renamed SeleniumScripts, the name CreateSeleniumScripts looks up in its DataSet.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public DataTable Selenium_Scripts
        {
            get
            {
                if (this._Selenium_Scripts == null)
                {
                    DataTable dt = new DataTable("SeleniumScripts");
                    dt.Columns.Add(new DataColumn("Command"));
                    dt.Columns.Add(new DataColumn("Target"));
                    dt.Columns.Add(new DataColumn("Value"));
                    this._Selenium_Scripts = dt.Clone();
                }
                return this._Selenium_Scripts;
            }
            set
            {
                this._Selenium_Scripts = value;
                if (_Selenium_Scripts != null)
                {
                    this._Selenium_Scripts.TableName = "SeleniumScripts";
                }
                OnPropertyChanged(() => Selenium_Scripts);
                OnPropertyChanged(() => Selenium_Scripts_DataView);
            }
        }

        /// <summary>
        /// The getter returns the live DefaultView of the current table. The setter copies the
        /// given view into a new table with ToTable, so later edits through that view do not reach
        /// Selenium_Scripts. Assigning null makes the next read build an empty table.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public DataView Selenium_Scripts_DataView
        {
            get
            {
                return Selenium_Scripts.DefaultView;
            }
            set
            {
                _Selenium_Scripts_DataView = value;
                if (value != null)
                {
                    Selenium_Scripts = _Selenium_Scripts_DataView.ToTable();
                }
                else
                {
                    Selenium_Scripts = null;
                }

                OnPropertyChanged(() => Selenium_Scripts);
                OnPropertyChanged(() => Selenium_Scripts_DataView);
            }
        }
        #endregion

        /// <summary>
        /// Copies connection-level settings from model into this node and makes model the Parent.
        /// is_inherit stays true during the copy, so Selenium_Scripts_XML does not reparse, and the
        /// table and JSON commands are assigned directly instead. Cookies, repository, collections
        /// and the token cache are shared by reference. Many setters cascade, so the order of the
        /// assignments below determines the final values.
        /// </summary>
        public void Inherit(BIModel model)
        {
            this.is_inherit = true;

            this.Id = model.Id;
            this.Url = model.Url.Trim();
            this.UserName = model.UserName.Trim();
            this.ImpersonateUserName = model.ImpersonateUserName.Trim();
            this.SessionId = model.SessionId;
            // Impersonation is copied before act-as. Setting either flag true clears the other, so
            // if the source has both set, act-as wins.
            this.IsImpersonate = model.IsImpersonate;
            this.Parent = model;
            this.Repository = model.Repository;
            this.Mapping = model.Mapping;
            this.ModelVersion = model.ModelVersion;
            this.IsSelected = model.IsSelected;
            this.IsActAs = model.IsActAs;
            this.ActAsUserName = model.ActAsUserName.Trim();
            this.AdvancedDetails_DBConnection = model.AdvancedDetails_DBConnection;
            this.has_AdvancedDBDetails = model.has_AdvancedDBDetails;
            // Both jars go through their setters, so duplicate filtering runs again and this node
            // can end up with a different container object from the parent's.
            this.Cookie = model.Cookie;
            this.Additional_cookie = model.Additional_cookie;
            // The setter rewrites all six connection flags to match, so the flags do not need to
            // be copied one by one.
            this.BI_Conn_Type = model.BI_Conn_Type;
            this.Additional_url = model.Additional_url.Trim();
            this.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
            this.AddtionalSSOSession_CreatedTime = model.AddtionalSSOSession_CreatedTime;
            this.Selenium_Scripts = model.Selenium_Scripts;
            // Assigned while is_inherit is true, so the text is stored without reparsing. The
            // table and JSON list come from the lines around it.
            this.Selenium_Scripts_XML = model.Selenium_Scripts_XML;
            this.Selenium_Json = model.Selenium_Json;
            // The software list is copied before BI_Type, so the BI_Type setter computes
            // bi_type_index against the parent's list.
            this.BISoftwareTypes = model.BISoftwareTypes;
            this.BI_Type = model.BI_Type;
            this.Bi_namespace = model.Bi_namespace;
            this.Selected_AuthType = model.Selected_AuthType;
            this.SAP_Rest_Url = model.SAP_Rest_Url;
            this.Selenium_BrowserTime = model.Selenium_BrowserTime;
            this.bi_type_index = model.bi_type_index;
            this.sap_bi_sdk_type = model.sap_bi_sdk_type;
            this.Obiee_webservice_version = model.Obiee_webservice_version;
            this.Accounts_Collection = model.Accounts_Collection;
            this.wSession = model.wSession;
            this.SiteId = model.SiteId;
            this.Tab_UserId = model.Tab_UserId;
            this.Project_Id = model.Project_Id;
            this.Project_Name = model.Project_Name;
            this.Port = model.Port;
            this.Workbook_id = model.Workbook_id;
            this.tableau_content_url = model.tableau_content_url;
            this.View_id = model.View_id;
            this.Worksheet_Id = model.Worksheet_Id;
            this.SessionId = model.SessionId;
            this.Selected_MSAuthType = model.Selected_MSAuthType;
            this.BasicAuth_UserName = model.BasicAuth_UserName;
            this.BasicAuth_Password = model.BasicAuth_Password;
            this.SSO_UserName = model.SSO_UserName;
            this.SSO_Password = model.SSO_Password;
            // This cascade sets the four credential flags. UseDefaultCred, a separate flag, is
            // copied further down.
            this.SSO_credential_type = model.SSO_credential_type;
            this.Project_Name = model.Project_Name;

            this.IsChecked = model.IsChecked;

            // Merges the parent's access levels without duplicates. Levels this node already had
            // are kept.
            foreach (var k in model.APIAccess)
            {
                AddAccessLevel(k);
            }

            this.FavoruiteId = model.FavoruiteId;
            this.Favourites = model.Favourites;


            this.UseDefaultCred = model.UseDefaultCred;
            this.UseAccessToken_Tableau = model.UseAccessToken_Tableau;
            // If the parent uses login values, this overwrites the UserName copied earlier with
            // the {LOGINUSERNAME} placeholder. Password is copied again at the end, so it ends as
            // the parent's resolved password.
            this.UseLoginValues = model.UseLoginValues;
            this.UsePassword_Vault = model.UsePassword_Vault;

            // Parent was set to model above, so this reads the same token as model.AccessToken.
            this.AccessToken = Parent.AccessToken;
            this.ApplicationSecret = model.ApplicationSecret;
            this.Token_Duration = model.Token_Duration;
            // ExpiresOn's setter recomputes Token_Duration, so the value copied on the previous
            // line does not survive.
            this.ExpiresOn = model.ExpiresOn;
            this.TokenCache = model.TokenCache;
            this.Tenant_Id = model.Tenant_Id;
            this.App_Type = model.App_Type;
            // Runs after App_Type and BI_Type, so its POWER_BI check can overwrite Url with the
            // application id and fill an empty UserName.
            this.ApplicationId = model.ApplicationId;
            // The vault fields are copied before Password. Reading model.Password can itself fetch
            // from the vault, and for vault-backed Connection and User nodes this node's getter
            // ignores the stored value.
            this.Temp_Password = model.Temp_Password;
            this.Temp_Password_Time = model.Temp_Password_Time;
            this.Password_Vault_Id = model.Password_Vault_Id;
            this.Vault_Password = model.Vault_Password;
            this.Password = model.Password.Trim();
            // From here on, assignments to Selenium_Scripts_XML on this node reparse the scripts
            // again.
            this.is_inherit = false;
            this.Parent_Id = model.Parent_Id;
            this.catalog_id = model.catalog_id;
            this.Bi_catalog_prj1 = model.Bi_catalog_prj1;
            this.Bi_catalog_prj2 = model.Bi_catalog_prj2;
            this.Bi_catalog_wrk1 = model.Bi_catalog_wrk1;
            this.Bi_catalog_wrk2 = model.Bi_catalog_wrk2;
            this.Bi_catalog_wrk3 = model.Bi_catalog_wrk3;
            this.Bi_catalog_view1 = model.Bi_catalog_view1;
            this.Bi_catalog_view2 = model.Bi_catalog_view2;
            this.Bi_catalog_view3 = model.Bi_catalog_view3;
            this.ContextMenuCollection = model.ContextMenuCollection;
            this.ContextMenuCollection_Group = model.ContextMenuCollection_Group;
        }

        /// <summary>
        /// Builds the context menu for one tree node by type. Root gets the add-connection item.
        /// Connection gets edit, refresh and reset. User gets edit, plus site editing for TABLEAU,
        /// cache purge for OBIEE, and reconnect for browser or Selenium connections. Dashboard,
        /// DashboardPage and TableauWorkbook get add-to or remove-from favourites depending on
        /// is_favourite. Other types get an empty menu.
        /// </summary>
        public MenuItemCollection GetMenuItems(BIModel model, bool is_favourite = false)
        {
            MenuItemCollection contextCollection = new MenuItemCollection();

            try
            {
                // Every item in both menu builders uses this one relative icon path, shown at 15
                // by 15 pixels.
                string str = "/Selvivik.Controls;component/Resources/Icons/Folder.png";

                switch (model.ModelType)
                {
                    case BIModelType.Root:
                        RadMenuItem mnuAddBIConnection = new RadMenuItem
                        {
                            Name = "AddBIConnection",
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV085").ToString(),

                            Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            }
                        };
                        RadMenuItem mnuRefreshConnections = new RadMenuItem
                        {
                            Name = "RefreshConnections",
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV086").ToString()

                        };

                        mnuRefreshConnections.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        RadMenuItem mnuEditGroups = new RadMenuItem
                        {
                            Name = "EditGroups",
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV087").ToString()

                        };

                        mnuEditGroups.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        // Only the add-connection item is added to the Root menu.
                        contextCollection.Add(mnuAddBIConnection);

                        break;
                    case BIModelType.Connection:

                        RadMenuItem mnuRefreshUser = new RadMenuItem
                        {
                            Name = "RefreshUser",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV089").ToString()

                        };
                        mnuRefreshUser.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        RadMenuItem mnuEditConnection = new RadMenuItem
                        {
                            Name = "EditConnection",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV090").ToString()

                        };

                        mnuEditConnection.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        RadMenuItem mnuResetConnection = new RadMenuItem
                        {
                            Name = "ResetConnection",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1112").ToString()

                        };

                        mnuResetConnection.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        contextCollection.Add(mnuEditConnection);
                        contextCollection.Add(mnuRefreshUser);
                        contextCollection.Add(mnuResetConnection);
                        break;
                    case BIModelType.User:

                        RadMenuItem mnuEditUser = new RadMenuItem
                        {
                            Name = "EditUser",
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV092").ToString()

                        };

                        mnuEditUser.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        contextCollection.Add(mnuEditUser);

                        // Reading BI_Type here can trigger the lazy build of BISoftwareTypes on
                        // this model.
                        if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            RadMenuItem mnuEditSite = new RadMenuItem
                            {
                                Name = "EditSite",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV417").ToString()

                            };

                            mnuEditSite.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuEditSite);
                        }

                        if (model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            RadMenuItem mnuPurgeCache = new RadMenuItem
                            {
                                Name = "PurgeCache",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV339").ToString()

                            };
                            mnuPurgeCache.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuPurgeCache);
                        }
                        if (model.IsBrowserConnection || model.IsSeleniumConnection)
                        {
                            RadMenuItem mnuReconnect = new RadMenuItem
                            {
                                Name = "Reconnect",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV336").ToString()

                            };
                            mnuReconnect.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuReconnect);
                        }
                        break;
                    case BIModelType.Dashboard:
                        if (is_favourite)
                        {
                            RadMenuItem mnuRemoveFav = new RadMenuItem
                            {
                                Name = "RemoveFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1062").ToString()

                            };
                            mnuRemoveFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuRemoveFav);
                        }
                        else
                        {
                            RadMenuItem mnuAddFav = new RadMenuItem
                            {
                                Name = "AddToFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1061").ToString()

                            };
                            mnuAddFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuAddFav);
                        }
                        break;
                    case BIModelType.DashboardPage:
                        if (is_favourite)
                        {
                            RadMenuItem mnuRemoveFav = new RadMenuItem
                            {
                                Name = "RemoveFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1062").ToString()

                            };
                            mnuRemoveFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuRemoveFav);
                        }
                        else
                        {
                            RadMenuItem mnuAddFav = new RadMenuItem
                            {
                                Name = "AddToFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1061").ToString()

                            };
                            mnuAddFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuAddFav);
                        }
                        break;
                    case BIModelType.TableauWorkbook:
                        if (is_favourite)
                        {
                            RadMenuItem mnuRemoveFav = new RadMenuItem
                            {
                                Name = "RemoveFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1062").ToString()

                            };
                            mnuRemoveFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuRemoveFav);
                        }
                        else
                        {
                            RadMenuItem mnuAddFav = new RadMenuItem
                            {
                                Name = "AddToFavourites",
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1061").ToString()

                            };
                            mnuAddFav.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuAddFav);
                        }
                        break;
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including a header lookup failure, is logged, and the items added
                // so far are returned.
                Logger4Net.WriteException(Ex);
            }

            return contextCollection;
        }

        /// <summary>
        /// Builds the same Root, Connection and User menus as GetMenuItems, but every item carries
        /// the node in Tag. There are no favourites items. MyFolder, SharedFolder, Folder, Report
        /// and all other types return an empty collection.
        /// </summary>
        public MenuItemCollection GetMenuItemsGroup(BIModel model, bool is_favourite = false)
        {
            MenuItemCollection contextCollection = new MenuItemCollection();
            try
            {
                string str = "/Selvivik.Controls;component/Resources/Icons/Folder.png";

                switch (model.ModelType)
                {
                    case BIModelType.Root:
                        RadMenuItem mnuAddBIConnection = new RadMenuItem
                        {
                            Name = "AddBIConnection",
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV085").ToString(),
                            Tag = model
                        };

                        mnuAddBIConnection.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        RadMenuItem mnuRefreshConnections = new RadMenuItem
                        {
                            Name = "RefreshConnections",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV086").ToString()

                        };

                        mnuRefreshConnections.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        RadMenuItem mnuEditGroups = new RadMenuItem
                        {
                            Name = "EditGroups",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV087").ToString()

                        };

                        mnuEditGroups.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        contextCollection.Add(mnuAddBIConnection);

                        break;
                    case BIModelType.Connection:
                        RadMenuItem mnuEditConnection = new RadMenuItem
                        {
                            Name = "EditConnection",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV090").ToString()

                        };

                        mnuEditConnection.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        RadMenuItem mnuRefreshUser = new RadMenuItem
                        {
                            Name = "RefreshUser",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV089").ToString()

                        };
                        mnuRefreshUser.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        RadMenuItem mnuResetConnection = new RadMenuItem
                        {
                            Name = "ResetConnection",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1112").ToString()

                        };

                        mnuResetConnection.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };

                        contextCollection.Add(mnuEditConnection);
                        contextCollection.Add(mnuRefreshUser);
                        contextCollection.Add(mnuResetConnection);
                        break;
                    case BIModelType.User:

                        RadMenuItem mnuEditUser = new RadMenuItem
                        {
                            Name = "EditUser",
                            Tag = model,
                            Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV092").ToString()

                        };

                        mnuEditUser.Icon = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                            Margin = new System.Windows.Thickness(0, 0, 6, 0),
                            Height = 15,
                            Width = 15
                        };
                        contextCollection.Add(mnuEditUser);
                        if (model.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            RadMenuItem mnuEditSite = new RadMenuItem
                            {
                                Name = "EditSite",
                                Tag = model,
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV417").ToString()

                            };

                            mnuEditSite.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuEditSite);
                        }
                        if (model.BI_Type.softwareType == BISoftware.OBIEE)
                        {
                            RadMenuItem mnuPurgeCache = new RadMenuItem
                            {
                                Name = "PurgeCache",
                                Tag = model,
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV339").ToString()

                            };
                            mnuPurgeCache.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuPurgeCache);
                        }
                        if (model.IsBrowserConnection || model.IsSeleniumConnection)
                        {
                            RadMenuItem mnuReconnect = new RadMenuItem
                            {
                                Name = "Reconnect",
                                Tag = model,
                                Header = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV336").ToString()

                            };
                            mnuReconnect.Icon = new System.Windows.Controls.Image
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(str, UriKind.Relative)),
                                Margin = new System.Windows.Thickness(0, 0, 6, 0),
                                Height = 15,
                                Width = 15
                            };
                            contextCollection.Add(mnuReconnect);
                        }

                        break;
                    case BIModelType.MyFolder:
                        break;
                    case BIModelType.SharedFolder:
                        break;
                    case BIModelType.Folder:

                        break;
                    case BIModelType.Report:
                        break;

                }
            }

            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }

            return contextCollection;
        }

        /// <summary>
        /// Decides between Eleven_G and Ten_G by requesting the server's WSDL path. Cookie setup
        /// runs on a Clone of this node, so the cookie helpers' assignments land on the copy, and
        /// its Additional_cookie is attached to the request. A successful response means Eleven_G.
        /// On any exception, the message is searched for the configured check strings: a match
        /// keeps Eleven_G, and no match means Ten_G.
        /// </summary>
        public void SetModelVersion()
        {
            string m_Url = Url.Split('?').FirstOrDefault() + "/wsdl/v6";
            BIModel userName = (BIModel)this.Clone();

            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 48;
            //https://stackoverflow.com/questions/4926676/mono-https-webrequest-fails-with-the-authentication-or-decryption-has-failed/15656460#15656460
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            int MaxServicePointIdleTime = 100;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxServicePointIdleTime"].ToString(), out MaxServicePointIdleTime);
            ServicePointManager.MaxServicePointIdleTime = MaxServicePointIdleTime * 1000;

            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Requesting Url : " + m_Url);
            HttpWebRequest WebReq = (HttpWebRequest)WebRequest.Create(m_Url);
            try
            {
                string type = ConfigSharedData.Instance.ConfigSettings["NetworkCredentialsType"].ToString();
                NetWorkConnectionType connectionType = (NetWorkConnectionType)(
                                                                        Enum.Parse(
                                                                             typeof(NetWorkConnectionType),
                                                                             type));
                if ((int)connectionType == (int)NetWorkConnectionType.DefaultCredentials)
                {
                    WebReq.Credentials = CredentialCache.DefaultCredentials;
                }
                if ((int)connectionType == (int)NetWorkConnectionType.DefaultNetworkCredentials)
                {
                    WebReq.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                if ((int)connectionType == (int)NetWorkConnectionType.CustomNetworkCredentials)
                {
                    string _userName = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsUserName"].ToString();// Selenium and obiee connect to proxy and different user hence this user should be given here
                    string _password = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsPassword"].ToString();
                    string _domain = ConfigSharedData.Instance.ConfigSettings["CustomNetworkCredentialsDomain"].ToString();
                    WebReq.Credentials = new NetworkCredential(_userName, _password, _domain);
                }
            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }

            WebReq.UserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString(); //Dont give IE as User Agent will result in exception

            bool includeWebRedirects = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestAutoRedirect"].ToString(), out includeWebRedirects);
            WebReq.AllowAutoRedirect = includeWebRedirects;
            if (includeWebRedirects)
            {
                WebReq.AllowAutoRedirect = includeWebRedirects;
                int noOfRedirects = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["WebRequestMaxNoOfRedirects"], out noOfRedirects);
                WebReq.MaximumAutomaticRedirections = noOfRedirects;
            }
            bool KeepAlive = false;
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["IncludeKeepAlive"].ToString(), out KeepAlive);
            WebReq.KeepAlive = KeepAlive;

            // Eleven_G is set before the probe so that a successful response and a matched error
            // give the same result.
            ModelVersion = BIModelVersion.Eleven_G;

            try
            {
                double result = 0;

                // Cookie creation sits inside the same try, so a failure while building cookies is
                // judged by the same message test as a failed request.
                if (userName.BI_Conn_Type == BIConnectionType.SiteMinder)
                {
                    Cookie_Container.CreateSiteMinderCookie(userName, true);
                    WebReq.CookieContainer = userName.Additional_cookie;
                }
                else if (userName.BI_Conn_Type == BIConnectionType.Browser)
                {
                    Cookie_Container.CreateBrowserBasedCookie(userName);
                    WebReq.CookieContainer = userName.Additional_cookie;
                }
                else if (userName.BI_Conn_Type == BIConnectionType.Selenium || userName.BI_Conn_Type == BIConnectionType.ActiveDirectory)
                {
                    Cookie_Container.CheckSeleniumConnection(userName, ref result, true, false, false);
                    WebReq.CookieContainer = userName.Additional_cookie;
                }

                // Only whether the request succeeds matters. The response body is not read.
                WebReq.GetResponse();
                ModelVersion = BIModelVersion.Eleven_G;
            }
            catch (WebException wex)
            {
                string[] splitvaluescomma = new[] { "," };
                string splitstring = ConfigSharedData.Instance.ConfigSettings["10GConnectionCheckString"].ToString().ToLower();
                string[] checkstrings = splitstring.Split(splitvaluescomma, StringSplitOptions.RemoveEmptyEntries);

                bool found = false;
                foreach (string str in checkstrings)
                {
                    ///"The remote server returned an error: (403) Forbidden."

                    if (wex.Message.ToLower().Contains(str.ToLower()))
                    {
                        found = true;
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Exception occured while checking for obiee version:- Original Exception" + wex.Message.ToString() + " --Found String : -- " + str);

                    }
                }

                if (!found)
                {
                    ModelVersion = BIModelVersion.Ten_G;
                    Selvivik.Common.Logging.Logger4Net.WriteException(wex);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Cannot Connect to server while creating Connection.");
                }
                else
                {
                    ModelVersion = BIModelVersion.Eleven_G;
                    Selvivik.Common.Logging.Logger4Net.WriteException(wex);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Cannot Connect to server while creating Connection.");
                }

            }
            catch (Exception ex)
            {
                string[] splitvaluescomma = new[] { "," };
                string splitstring = ConfigSharedData.Instance.ConfigSettings["10GConnectionCheckString"].ToString().ToLower();
                string[] checkstrings = splitstring.Split(splitvaluescomma, StringSplitOptions.RemoveEmptyEntries);

                bool found = false;
                foreach (string str in checkstrings)
                {
                    ///"The remote server returned an error: (403) Forbidden."

                    if (ex.Message.ToLower().Contains(str.ToLower()))
                    {
                        found = true;
                        Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "Exception occured while checking for obiee version:- Original Exception" + ex.Message.ToString() + " --Found String : --" + str);

                    }
                }

                if (!found)
                {
                    ModelVersion = BIModelVersion.Ten_G;
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Cannot Connect to server while creating Connection.");
                }
                else
                {
                    ModelVersion = BIModelVersion.Eleven_G;
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Cannot Connect to server while creating Connection.");
                }

            }
            // This line reads UserName and ActualUserName, which can resolve placeholders and, for
            // TABLEAU nodes, add the site suffix.
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Trace, "BIModel Version for Connection :" + this.Mapping + " -- User :" + this.UserName + " -- UserName :" + this.ActualUserName + " is Version : " + ModelVersion.ToString());
        }

        /// <summary>
        /// Copies this node through an XML round trip. is_inherit is set on this node, and on
        /// Parent, only while they are serialized. Because it is a public read-write property, it
        /// is written to the XML as true and the copies keep that value. Cookie copies need Url to
        /// be an absolute URI, since its scheme is passed to DeepClone. The copy gets no children,
        /// and a copy of the immediate parent only.
        /// </summary>
        public object TreeClone()
        {
            this.is_inherit = true;
            string ls_serialXml = XmlHelper.Serialize(this);
            BIModel newModel = XmlHelper.Deserialize<BIModel>(ls_serialXml);


            if (Cookie != null && !string.IsNullOrEmpty(Url))
            {
                newModel.Cookie = XmlHelper.DeepClone(Cookie, new Uri(this.Url).Scheme);
            }
            if (Additional_cookie != null && !string.IsNullOrEmpty(Url))
            {
                newModel.Additional_cookie = XmlHelper.DeepClone(Additional_cookie, new Uri(this.Url).Scheme);
            }
            newModel.Additional_url = Additional_url;

            // The session is first shared by reference and then replaced by an XML copy when
            // possible. If serialization fails, the copy keeps the shared reference.
            newModel.wSession = wSession;
            try
            {
                if (wSession != null && !string.IsNullOrEmpty(Url))
                {
                    string serializedData = XmlHelper.Serialize(wSession);
                    newModel.wSession = XmlHelper.Deserialize<Session>(serializedData);
                }
            }
            catch
            {
            }



            newModel.Children.Clear();

            if (this.Parent != null)
            {
                Parent.is_inherit = true;
                string ls_serialXml1 = XmlHelper.Serialize(Parent);
                // The parent copy is made without its own Parent, which is excluded from XML, so
                // the cloned chain stops one level up.
                newModel.Parent = XmlHelper.Deserialize<BIModel>(ls_serialXml1);
                if (this.Parent.Cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Cookie = XmlHelper.DeepClone(Parent.Cookie, new Uri(this.Url).Scheme);
                }
                if (this.Parent.Additional_cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Additional_cookie = XmlHelper.DeepClone(Parent.Additional_cookie, new Uri(this.Url).Scheme);
                }
                Parent.is_inherit = false;
            }
            this.is_inherit = false;
            return newModel;
        }
        BIUserType _selectedUserType;


        /// <summary>
        /// Pushes the chosen type into the matching flag, whose setter clears the other modes. The
        /// guards on the current flag values end the mutual recursion. Unknown values fall back to
        /// the actual user, the same as None.
        /// </summary>
        public BIUserType SelectedUserType
        {
            get
            {

                return _selectedUserType;
            }
            set
            {
                _selectedUserType = value;

                switch (value)
                {
                    case BIUserType.None:
                        if (!IsActualUser)
                        {
                            IsActualUser = true;
                        }
                        break;
                    case BIUserType.Impersonate:
                        if (!(IsImpersonate))
                        {
                            IsImpersonate = true;
                        }
                        break;
                    case BIUserType.ActAs:
                        if (!(IsActAs))
                        {
                            IsActAs = true;
                        }
                        break;
                    default:
                        if (!IsActualUser)
                        {
                            IsActualUser = true;
                        }
                        break;
                }
                OnPropertyChanged(() => SelectedUserType);
            }
        }
        /// <summary>
        /// Same XML-based copy as TreeClone, but is_inherit is left alone, so the deserializer's
        /// assignment of Selenium_Scripts_XML can rebuild the script table on the copy. When Url is
        /// not an absolute URI, cookie copying falls back to Additional_url's scheme. For
        /// Additional_cookie, a second failure is ignored. POWER_BI nodes also get a copy of their
        /// grandparent.
        /// </summary>
        public object Clone()
        {
            string ls_serialXml = XmlHelper.Serialize(this);
            BIModel newModel = XmlHelper.Deserialize<BIModel>(ls_serialXml);

            if (Cookie != null && !string.IsNullOrEmpty(Url))
            {
                try
                {
                    newModel.Cookie = XmlHelper.DeepClone(Cookie, new Uri(this.Url).Scheme);
                }
                catch
                {
                    newModel.Cookie = XmlHelper.DeepClone(Cookie, new Uri(this.Additional_url).Scheme);
                }
            }
            if (Additional_cookie != null && !string.IsNullOrEmpty(Url))
            {
                try
                {
                    newModel.Additional_cookie = XmlHelper.DeepClone(Additional_cookie, new Uri(this.Url).Scheme);
                }
                catch
                {
                    try
                    {
                        newModel.Additional_cookie = XmlHelper.DeepClone(Additional_cookie, new Uri(this.Additional_url).Scheme);
                    }
                    catch //cookie can be null // No point throwing this exception
                    {
                    }
                }
            }
            newModel.Additional_url = Additional_url;

            newModel.wSession = wSession;
            try
            {
                if (wSession != null && !string.IsNullOrEmpty(Url))
                {
                    string serializedData = XmlHelper.Serialize(wSession);
                    newModel.wSession = XmlHelper.Deserialize<Session>(serializedData);
                }
            }
            catch
            {
            }

            newModel.Children.Clear();

            if (Parent != null)
            {
                string ls_serialXml1 = XmlHelper.Serialize(Parent);
                newModel.Parent = XmlHelper.Deserialize<BIModel>(ls_serialXml1);

                if (Parent.Cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Cookie = XmlHelper.DeepClone(Parent.Cookie, new Uri(this.Url).Scheme);
                }
                if (Parent.Additional_cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Additional_cookie = XmlHelper.DeepClone(Parent.Additional_cookie, new Uri(this.Url).Scheme);
                }
            }

            // POWER_BI nodes need two ancestor levels: the string-id constructor reads
            // Parent.Parent for Group_Name and DataSetId.
            if (Parent != null && Parent.Parent != null && BI_Type.softwareType == BISoftware.POWER_BI)
            {
                string ls_serialXml2 = XmlHelper.Serialize(Parent.Parent);
                newModel.Parent.Parent = XmlHelper.Deserialize<BIModel>(ls_serialXml2);

                if (Parent.Parent.Cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Parent.Cookie = XmlHelper.DeepClone(Parent.Parent.Cookie, new Uri(this.Url).Scheme);
                }
                if (Parent.Parent.Additional_cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Parent.Additional_cookie = XmlHelper.DeepClone(Parent.Parent.Additional_cookie, new Uri(this.Url).Scheme);
                }
            }


            return newModel;
        }

        /// <summary>
        /// Walks a cloned subtree depth-first. Each child gets its parent's cookies, cookie
        /// timestamp, session id, session and Additional_url by reference. When the node being
        /// cloned has a session and a Url, each child instead gets its own XML copy of that node's
        /// wSession. Null entries are skipped.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel item in parent.Children)
            {
                if (item != null)
                {
                    item.Additional_cookie = parent.Additional_cookie;
                    item.Cookie = parent.Cookie;
                    item.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                    item.SessionId = parent.SessionId;
                    item.wSession = parent.wSession;
                    item.Additional_url = parent.Additional_url;

                    try
                    {
                        if (wSession != null && !string.IsNullOrEmpty(Url))
                        {
                            string serializedData = XmlHelper.Serialize(wSession);
                            item.wSession = XmlHelper.Deserialize<Session>(serializedData);
                        }
                    }
                    catch
                    {
                    }

                    ChildRecursive(item);



                }
            }

        }
        /// <summary>
        /// Like Clone, but with includeChildren the Children collection is copied through its own
        /// XML round trip, and ChildRecursive then pushes the copy's cookies and session down the
        /// tree. Without it the copy has no children. The round trip does not restore the
        /// children's Parent links, which are excluded from XML. There is no Additional_url
        /// fallback for cookie schemes here.
        /// </summary>
        public object Clone(bool includeChildren)
        {
            string ls_serialXml = XmlHelper.Serialize(this);
            BIModel newModel = XmlHelper.Deserialize<BIModel>(ls_serialXml);

            if (Cookie != null && !string.IsNullOrEmpty(Url))
            {
                newModel.Cookie = XmlHelper.DeepClone(Cookie, new Uri(this.Url).Scheme);
            }
            if (Additional_cookie != null && !string.IsNullOrEmpty(Url))
            {
                newModel.Additional_cookie = XmlHelper.DeepClone(Additional_cookie, new Uri(this.Url).Scheme);
            }
            newModel.Additional_url = Additional_url;

            newModel.wSession = wSession;
            try
            {
                if (wSession != null && !string.IsNullOrEmpty(Url))
                {
                    string serializedData = XmlHelper.Serialize(wSession);
                    newModel.wSession = XmlHelper.Deserialize<Session>(serializedData);
                }
            }
            catch
            {
            }

            if (!includeChildren)
            {
                newModel.Children.Clear();
            }



            if (includeChildren)
            {
                if (Children != null)
                {
                    string ls_serialXml1 = XmlHelper.Serialize(Children);

                    newModel.Children = XmlHelper.Deserialize<BIModelCollection>(ls_serialXml1);
                }

                if (newModel.Children != null)
                {
                    ChildRecursive(newModel);
                }

            }

            if (Parent != null)
            {
                string ls_serialXml2 = XmlHelper.Serialize(Parent);
                newModel.Parent = XmlHelper.Deserialize<BIModel>(ls_serialXml2);
                if (Parent.Cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Cookie = XmlHelper.DeepClone(Parent.Cookie, new Uri(this.Url).Scheme);
                }
                if (Parent.Additional_cookie != null && !string.IsNullOrEmpty(Url))
                {
                    newModel.Parent.Additional_cookie = XmlHelper.DeepClone(Parent.Additional_cookie, new Uri(this.Url).Scheme);
                }
            }
            return newModel;
        }
        /// <summary>
        /// Reads the XML into a DataSet and returns its first table. Invalid XML, or XML that
        /// yields no tables, gives an empty DataTable, because parse errors are swallowed.
        /// </summary>
        public DataTable ConvertXMLToDatatable(string xmlstring)
        {
            DataSet ds_XML = new DataSet();
            DataTable dt_XML = new DataTable();
            try
            {
                StringReader theReader = new StringReader(xmlstring);
                ds_XML.ReadXml(theReader);
            }
            catch (Exception)
            {
                //to prevent null reference exception, if some parameters are empty its is inserted as empty
            }
            if (ds_XML.Tables.Count > 0)
            {
                dt_XML = ds_XML.Tables[0];
            }
            return dt_XML;
        }


        /// <summary>
        /// Serializes dt to XML text through a temporary file in the app's TEMP folder. An unnamed
        /// table is first given "Table_" plus a new GUID, because DataTable.WriteXml needs a table
        /// name. That rename stays on the caller's table. Errors are logged and give an empty
        /// string.
        /// </summary>
        public string ConvertDatatableToXML(DataTable dt)
        {
            String strData = String.Empty;
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            try
            {
                string FilePath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                if (!Directory.Exists(FilePath))
                {
                    Directory.CreateDirectory(FilePath);
                }
                string ffpath = Path.Combine(FilePath, Guid.NewGuid() + ".xml").ToString();
                dt.WriteXml(ffpath);

                StreamReader stream = new StreamReader(ffpath);

                strData = stream.ReadToEnd();

                try
                {
                    stream.Dispose();
                    stream.Close();
                    File.Delete(ffpath);
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }
            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
            }

            return strData;
        }

        /// <summary>
        /// Neither accessor raises change notification, and it is not copied by Inherit.
        /// </summary>
        public string SSOTemplate
        {
            get
            {
                return _ssoTemplate;
            }
            set
            {
                _ssoTemplate = value;
            }
        }

        /// <summary>
        /// Returns SSOTemplate, so anything that shows a BIModel as text, such as a list without a
        /// template, displays the template rather than the node's name.
        /// </summary>
        public override string ToString()
        {
            return SSOTemplate;
        }

        /// <summary>
        /// Uses only the first '|'-separated field as SSOTemplate. Later fields are ignored, and an
        /// empty first field leaves the template unchanged. Example: "tplA|x|y" sets "tplA".
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!String.IsNullOrEmpty(settings))
                {
                    string[] words = settings.Split('|');
                    if (words != null && words.Length > 0)
                    {
                        if (!String.IsNullOrEmpty(words[0]))
                        {
                            SSOTemplate = words[0];

                        }

                    }

                }
            }
            catch (Exception e)
            {

                Logger4Net.WriteException(e);
            }
        }


        /// <summary>
        /// Returns the Additional_cookie entries that CookieContainer.GetCookies matches for
        /// Additional_url. Additional_url must be an absolute URI whenever that jar is set, or new
        /// Uri throws.
        /// </summary>
        public List<System.Net.Cookie> GetCookiesList()
        {
            List<System.Net.Cookie> list = new List<System.Net.Cookie>();
            if (Additional_cookie != null)
            {
                foreach (System.Net.Cookie c in Additional_cookie.GetCookies(new Uri(Additional_url)))
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the same list followed by Cookie's entries for Url. A cookie held in both jars
        /// appears twice, and Url must also be an absolute URI when Cookie is set.
        /// </summary>
        public List<System.Net.Cookie> GetCookiesListFull()
        {
            List<System.Net.Cookie> list = new List<System.Net.Cookie>();
            if (Additional_cookie != null)
            {
                foreach (System.Net.Cookie c in Additional_cookie.GetCookies(new Uri(Additional_url)))
                {
                    list.Add(c);
                }
            }
            if (Cookie != null)
            {
                foreach (System.Net.Cookie c in Cookie.GetCookies(new Uri(Url)))
                {
                    list.Add(c);
                }
            }
            return list;
        }
    }
}
