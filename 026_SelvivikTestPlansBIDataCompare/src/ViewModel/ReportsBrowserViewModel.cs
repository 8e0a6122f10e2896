/*
 * Hosts a WPF WebBrowser that opens the chosen BI connection's portal and keeps Url in step with
 * the page actually loaded. On Capture, that URL is parsed into a new DataCompareModel and added
 * to Collection. Setting BIModel starts navigation unless ControlsVisibility was made non-visible
 * first, so visibility must be set before the connection. The Add and Close commands raise
 * RequestClose with true or false as the sender for the host to act on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The reports browser of a data-compare test case: the connection's portal opens in a browser,
    /// and each captured page becomes a report (a DataCompareModel) of the test case.
    /// </summary>
    public class ReportsBrowserViewModel : SelvivikViewModelBase
    {
        private WebBrowser _contentControl = new WebBrowser();
        /// <summary>
        /// Appended directly to the connection's server URL, so that URL must not already carry a
        /// query string of its own.
        /// </summary>
        public string urlToken = "?Answers";
        /// <summary>
        /// Copied into TestplanId of every captured report.
        /// </summary>
        public int Test_Plan_Id;

        /// <summary>
        /// The sender is a boxed bool: true from AddCommand, false from CloseCommand.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// The handler is attached once, to the browser created with the field, so that Url tracks
        /// redirects and link clicks before a capture reads it.
        /// </summary>
        public ReportsBrowserViewModel()
        {
            ContentControl.LoadCompleted += ContentControl_LoadCompleted;
        }

        public string Url
        {
            // A null URL reads as empty, which Navigate(string) then ignores.
            get { return _url ?? string.Empty; }
            set { _url = value; OnPropertyChanged(() => Url); }
        }

        public WebBrowser ContentControl
        {
            get { return _contentControl; }
            set { _contentControl = value; OnPropertyChanged(() => ContentControl); }
        }

        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
                // Navigation happens inside the setter, so ControlsVisibility must already be set
                // when the connection is assigned.
                Navigate();
            }
        }

        public Visibility ControlsVisibility
        {
            get { return _controlsVisibility; }
            set { _controlsVisibility = value; OnPropertyChanged(() => ControlsVisibility); }
        }

        public DataCompareModelCollection Collection
        {
            get { return _collection; }
            set { _collection = value; OnPropertyChanged(() => Collection); }
        }

        public DelegateCommand<string> GoCommand
        {
            // Each command is built once on first read, and its string argument is ignored.
            get { return _goCommand ?? (_goCommand = new DelegateCommand<string>(s => Navigate(Url))); }
        }

        public DelegateCommand<string> CaptureCommand
        {
            get { return _captureCommand ?? (_captureCommand = new DelegateCommand<string>(s => Capture())); }
        }

        public DelegateCommand<string> AddCommand
        {
            get { return _addCommand ?? (_addCommand = new DelegateCommand<string>(s => Close(true))); }
        }

        public DelegateCommand<string> CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new DelegateCommand<string>(s => Close(false))); }
        }

        /// <summary>
        /// Opens the connection's portal (its server URL and the url token) unless the controls
        /// are hidden, which is the case when the browser edits a report already chosen.
        /// </summary>
        public void Navigate()
        {
            if (BIModel != null && ControlsVisibility == Visibility.Visible)
            {
                Navigate(BIModel.Url + urlToken);
            }
        }

        private void Navigate(string url)
        {
            try
            {
                // Url is set before the Uri is built, so a malformed address stays in the box. The
                // UriFormatException that results is logged rather than thrown.
                if (!string.IsNullOrEmpty(url))
                {
                    Url = url;
                    ContentControl.Navigate(new Uri(url));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void ContentControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (e.Uri != null)
            {
                // OriginalString keeps the address as the browser reported it, so after a redirect
                // Url holds the final page.
                Url = e.Uri.OriginalString;
            }
        }

        /// <summary>
        /// The page shown becomes a report: its path, page and dashboard parameters.
        /// </summary>
        private void Capture()
        {
            try
            {
                KeyValCollection parameters = HttpWebUtility.ParseUrl(Url, true);
                AddToReportsCollection(parameters);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The report shown: an analysis by its path, a dashboard page by its catalog path (the
        /// dashboard's portal path and the page, KeyValCollection.Path).
        /// </summary>
        public void AddToReportsCollection(KeyValCollection kvCollection)
        {
            // Keys are matched trimmed and case-insensitively, and the first match wins; a missing
            // key gives null.
            string portalPath = kvCollection.Where(k => k.Key.ToString().Trim().ToLower() == "portalpath").Select(s => s.Value).FirstOrDefault();
            string page = kvCollection.Where(k => k.Key.ToString().Trim().ToLower() == "page").Select(s => s.Value).FirstOrDefault();
            // With a portalpath key, the parsed collection's Path is used. Otherwise the "path"
            // value is used, and failing that the whole current Url.
            string path = portalPath != null ? kvCollection.Path : kvCollection.Where(k => k.Key.ToString().Trim().ToLower() == "path").Select(s => s.Value).FirstOrDefault() ?? Url;
            DataCompareModel item = new DataCompareModel
            {
                BICONN_ID_ONE = BIModel,
                Source_Path = path,
                Source_Name = string.IsNullOrEmpty(page) ? path : page,
                Source_Page_Name = page,
                Source_Parameters = kvCollection.DashboardParameters,
                TestplanId = Test_Plan_Id,
                Is_New = true,
            };
            // The report is only added to Collection here; nothing is saved until the host acts on
            // RequestClose.
            Collection.Add(item);
        }

        private void Close(bool flag)
        {
            // With no subscriber the call does nothing, and the view model stays open.
            RequestClose?.Invoke(flag, EventArgs.Empty);
        }

        private string _url;
        private BIModel _bIModel;
        /// <summary>
        /// Starts visible, so assigning BIModel navigates unless the host hides the controls first.
        /// </summary>
        private Visibility _controlsVisibility = Visibility.Visible;
        /// <summary>
        /// Starts as an empty collection so that captures can add to it before the host assigns
        /// one.
        /// </summary>
        private DataCompareModelCollection _collection = new DataCompareModelCollection();
        private DelegateCommand<string> _goCommand;
        private DelegateCommand<string> _captureCommand;
        private DelegateCommand<string> _addCommand;
        private DelegateCommand<string> _closeCommand;
    }
}
