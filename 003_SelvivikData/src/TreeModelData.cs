/*
 * Holds one shared view model for the application's tree and browser data: tab models, embedded
 * browser views, BI software types, favourites, ALM and LDAP connections, the BI catalog and a
 * nested dictionary of BI models. Every collection property except BISoftwareTypes_Selected
 * creates an empty collection on first read, and its setter raises a change notification. Because
 * of this, assigning null resets the property, and the next read returns a fresh empty collection.
 * ShowBrowserAction opens a browser view in a themed Telerik RadWindow.
 * ReInitialize_BrowserCollection disposes the browser views and resets the collection.
 * NotifyCollectionChange lets callers push test-plan change notifications to bindings and
 * subscribers.
 */
namespace Selvivik.Data {
    using Selvivik.Common;
    using Selvivik.Common.Data;
    using Selvivik.Common.Logging;
    using Selvivik.Controls.EdgeBrowser.Views;
    using Selvivik.Entities;
    using Microsoft.PowerBI.Api.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Windows;
    using Telerik.Windows.Controls;
    
    public partial class TreeModelData : SelvivikViewModelBase
    {
        /// <summary>
        /// Raised by NotifyCollectionChange with both sender and arguments set to null, so handlers
        /// must not read either one.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> OnTestPlanPropertyChanged;

        /// <summary>
        /// Backing field for the lazily created singleton; it stays null until Instance is first
        /// read.
        /// </summary>
        private static TreeModelData instance = null;
        /// <summary>
        /// Lock object used only for creating the singleton.
        /// </summary>
        private static readonly object sysobj = new object();

        public static TreeModelData Instance
        {
            get
            {
                // This first check lets reads after creation skip the lock entirely.
                if (instance == null)
                {
                    lock (sysobj)
                    {
                        // This second check, inside the lock, stops two threads that both saw null
                        // from each creating their own instance.
                        if (instance == null)
                            instance = new TreeModelData();
                    }
                }

                return instance;
            }
        }
        public ObservableCollection<TabModel> TabsData
        {
            get
            {
                if (_tabsData == null)
                {
                    _tabsData = new ObservableCollection<TabModel>();
                }
                return _tabsData;
            }
            set
            {
                // Null may be assigned here, and the getter will replace it with a new empty
                // collection on the next read.
                _tabsData = value;
                OnPropertyChanged(() => TabsData);
            }
        }

        /// <summary>
        /// Only eModel.TestPlan raises anything; every other value does nothing.
        /// </summary>
        public void NotifyCollectionChange(eModel Type)
        {
            
            // Only the test-plan case is handled, so passing other enum values is a silent no-op.
            switch (Type)
            {
                case eModel.TestPlan:
                    // Refreshes bindings on TestPlan_Collection_List before raising the custom
                    // event.
                    OnPropertyChanged(() => TestPlan_Collection_List);
                    OnTestPlanPropertyChanged?.Invoke(null, null);
                    break;
            }
        }


        public void ReInitialize_BrowserCollection()
        {
            try
            {
                // Iterates over a List snapshot of the collection. The snapshot is taken once,
                // before any browser is disposed.
                BrowserCollection.ToList().ForEach(b =>
                {
                    if (b.Content != null)
                    {
                        // Declared dynamic so that EdgeBrowserControl and CefBrowserView contents
                        // can both be disposed through one Dispose call. Content of any other type
                        // is left undisposed and is simply dropped from the collection.
                        dynamic d = null;
                        if (b.Content is EdgeBrowserControl)
                        {
                            d = b.Content as EdgeBrowserControl;
                        }
                        else if (b.Content is Selvivik.Controls.Browser.Views.CefBrowserView)
                        {
                            d = (b.Content as Selvivik.Controls.Browser.Views.CefBrowserView);
                        }
                        if (d != null)
                        {
                            d.Dispose();
                        }
                    }
                });
                // Setting null raises a change notification for BrowserCollection, and the lazy
                // getter then gives bindings a new empty collection.
                BrowserCollection = null;
            }
            catch (Exception ex)
            {
                // If a Dispose call throws partway through, the remaining browsers are not
                // disposed. The collection is still reset here, and the error is logged.
                BrowserCollection = null;
                Logger4Net.WriteException(ex);
            }
        }

        public void ShowBrowserAction(object _browserView,string name)
        {
            try
            {                
                // A null view does nothing; no window is created.
                if (_browserView != null)
                {
                    if (_browserView is EdgeBrowserControl)
                    {
                        _browserView = _browserView as EdgeBrowserControl;
                    }
                    else if (_browserView is Selvivik.Controls.Browser.Views.CefBrowserView)
                    {
                        _browserView = (_browserView as Selvivik.Controls.Browser.Views.CefBrowserView);
                    }

                    if (_browserView != null)
                    {
                        // Each call creates a new window, so showing the same view twice opens two
                        // windows that try to host one content object.
                        RadWindow win = new RadWindow();
                        win.Content = _browserView;
                        // The window is sized to three quarters of the primary screen. For
                        // example, a 1920×1080 screen gives a 1440×810 window.
                        win.Height = SystemParameters.PrimaryScreenHeight * 0.75;
                        win.Width = SystemParameters.PrimaryScreenWidth * 0.75;
                        win.ResizeMode = ResizeMode.CanResizeWithGrip;
                        win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        win.Header = name + " - Browser";
                        // Makes the application's main window the owner of the browser window.
                        win.Owner = Application.Current.MainWindow;
                        // Applies the Fluent theme to this window only; other windows keep their
                        // own theme.
                        Telerik.Windows.Controls.StyleManager.SetTheme(win, new Telerik.Windows.Controls.FluentTheme());
                        // Show is non-modal, so the method returns while the window remains open.
                        win.Show();
                        win.Closed += (s, f) =>
                        {
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private ObservableCollection<ValueSelectionPair<object>> _browserCollection;
        public ObservableCollection<ValueSelectionPair<object>> BrowserCollection
        {
            get
            {
                if (_browserCollection == null)
                {
                    _browserCollection = new ObservableCollection<ValueSelectionPair<object>>();
                }
                return _browserCollection;
            }
            set
            {
                _browserCollection = value;
                OnPropertyChanged(() => BrowserCollection);
            }
        }

        private BISoftwareTypeCollection _BISoftwareTypes_Selected;
        public BISoftwareTypeCollection BISoftwareTypes_Selected
        {
            get
            {
                // Builds a new collection on every read from
                // LicenseModelData.Instance.BISoftwareTypes. The _BISoftwareTypes_Selected field
                // is not involved.
                BISoftwareTypeCollection collection = new BISoftwareTypeCollection();
                // Selected OBIEE and Tableau entries come first, compared case-insensitively
                // through ToUpper, and keep their source order. For example, selected [Power BI,
                // tableau, OBIEE] becomes [tableau, OBIEE, Power BI].
                collection = new BISoftwareTypeCollection(LicenseModelData.Instance.BISoftwareTypes.Where(p => (p.softwareType_description.ToUpper() == "OBIEE" || p.softwareType_description.ToUpper() == "TABLEAU") && p.IsSelected).ToList());

                // Then appends every other selected entry, also in source order. Unselected
                // entries never appear in the result.
                foreach (var item in LicenseModelData.Instance.BISoftwareTypes.Where(p => p.softwareType_description.ToUpper() != "OBIEE" && p.softwareType_description.ToUpper() != "TABLEAU" && p.IsSelected))
                    collection.Add(item);
                return collection;
            }
        }
        /// <summary>
        /// Backing field for BISoftwareTypes. It is separate from the license list that
        /// BISoftwareTypes_Selected reads.
        /// </summary>
        private BISoftwareTypeCollection _BISoftwareTypes;
        public BISoftwareTypeCollection BISoftwareTypes
        {
            get
            {
                if (_BISoftwareTypes == null)
                {
                    _BISoftwareTypes = new BISoftwareTypeCollection();
                }
                return _BISoftwareTypes;
            }
            set
            {
                _BISoftwareTypes = value;
                OnPropertyChanged(() => BISoftwareTypes);
            }
        }

        private BIFavouriteCollection _FavouritesCollection;
        public BIFavouriteCollection FavouritesCollection
        {
            get
            {
                if (_FavouritesCollection == null)
                {
                    _FavouritesCollection = new BIFavouriteCollection();
                }
                return _FavouritesCollection;
            }
            set
            {
                _FavouritesCollection = value;
                OnPropertyChanged(() => FavouritesCollection);
            }
        }

        private AlmConnectionModelCollection _almConnectionCollection;
        public AlmConnectionModelCollection AlmConnectionCollection
        {
            get
            {
                if (_almConnectionCollection == null)
                    _almConnectionCollection = new AlmConnectionModelCollection();
                return _almConnectionCollection;
            }
            set
            {
                _almConnectionCollection = value;
                OnPropertyChanged(() => AlmConnectionCollection);
            }
        }

        private LdapConnectionModelCollection _ldapConnectionCollection;
        public LdapConnectionModelCollection LDAPConnectionCollection
        {
            get
            {
                if (_ldapConnectionCollection == null)
                    _ldapConnectionCollection = new LdapConnectionModelCollection();
                return _ldapConnectionCollection;
            }
            set
            {
                _ldapConnectionCollection = value;
                OnPropertyChanged(() => LDAPConnectionCollection);
            }
        }

        private BICatalogCollection _BICatalog_Collection;
        public BICatalogCollection BICatalog_Collection
        {
            get
            {
                if (_BICatalog_Collection == null)
                    _BICatalog_Collection = new BICatalogCollection();
                return _BICatalog_Collection;
            }
            set
            {
                _BICatalog_Collection = value;
                OnPropertyChanged(() => BICatalog_Collection);
            }
        }

        /// <summary>
        /// Outer key is a string; each value maps a BIModelType to its list of BIModel items. Only
        /// the outer dictionary is created lazily, so inner dictionaries and lists must be created
        /// by whoever fills it.
        /// </summary>
        private Dictionary<string, Dictionary<BIModelType, List<BIModel>>> _BI_Model_Collection_Data;
        public Dictionary<string, Dictionary<BIModelType, List<BIModel>>> BI_Model_Collection_Data
        {
            get
            {
                if (_BI_Model_Collection_Data == null)
                    _BI_Model_Collection_Data = new Dictionary<string, Dictionary<BIModelType, List<BIModel>>>();
                return _BI_Model_Collection_Data;
            }
            set
            {
                _BI_Model_Collection_Data = value;
                OnPropertyChanged(() => BI_Model_Collection_Data);
            }
        }

        private RLS_PowerBI_ModelCollection _securityPowerbiCollection;
        private ObservableCollection<TestPlan> _PlanData;
        private TestPlan _SelectedPlan;

        /// <summary>
        /// Public field with no change notification, so bindings are not told when it is
        /// reassigned.
        /// </summary>
        public DataTable dResultRecentTps;

        private MAPPING_TYPECollection _Mapping_collection;
        private ConversionFormatCollection _Format_collection;
        private AllowedFormatCollection _Export_Format_collection;
        private KeywordsCollection _Keywords_collection;
        private DBModelCollection _DB_collection;
        private RLS_PowerBI_ModelCollection _RLS_PowerBI_Collection;
        private DBModelCollection _DB_collection_List;
        private BIModelCollection _Bi_collection_list;
        private RuleDataModelCollection _Rule_Data_Models;
        private RuleItemCollection _Rule_Views;
        private RuleItemCollection _Rule_Models;
        private TestPlan_Collection _TestPlan_Collection_list;
        private TestPlan_Collection _TestPlan_Collection_Label_list;
        private Repository _selectedRepository;
        private WorkschemaModel _currentWorkschema;
        private BIModel _bIConnections;

        private List<ODBCMngr.ODBCDSN> _odbcDSN;

        private DBModel _DBConnections;

        /// <summary>
        /// Backing state for a busy flag.
        /// </summary>
        private bool _isBusy;

        private string _versionInfo;

        private bool _autobenchmarkorverify;

        /// <summary>
        /// Token source kept on the shared instance, so every user of Instance sees the same one.
        /// </summary>
        private CancellationTokenSource _Task_Canceller;

        private OBIEEAccountsCollection _OBIEE_ACCOUNTS;

    }
}
