/*
 * Helpers for the physical query view model, in four kinds. Static predicates test a KeyVal
 * entry's key against a fixed name, ignoring case, and paired accessors return the entry's value
 * unchanged; their bool and object signatures fit LINQ filter and projection delegates. Alert
 * helpers show a Telerik alert whose text is looked up by error code, and most also log that text.
 * The other members clear the busy flag, raise change notification for PhyQuery_ModelCollection,
 * or pass a snapshot of that collection to the list-taking save overload.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The stored key is upper-cased and compared with an upper-case literal, so "path", "Path"
        /// and "PATH" all match. Key must not be null, because ToUpper is called on it directly.
        /// </summary>
        private static bool IsPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PATH";
        }

        /// <summary>
        /// Returns Value exactly as stored, typed as object, with no conversion; the caller casts
        /// or formats it.
        /// </summary>
        private static object GetPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPATH";
        }

        private static object GetDashboardPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsDashboardPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "DASHBOARDPAGE";
        }

        private static object GetDashboardPageValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsReportNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "REPORTNAME";
        }

        private static object GetReportNameValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Compares against the view model's own BIModel using string equality, which is ordinal
        /// and case-sensitive, so "Admin" and "admin" count as different users. The argument itself
        /// must not be null.
        /// </summary>
        private bool IsSameUser(BIModel u)
        {
            return u.ActualUserName == BIModel.ActualUserName;
        }

        private static bool IsPortalPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PORTALPATH";
        }

        private static object GetPortalPathValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Only an exact "PAGE" matches after upper-casing; a "DashboardPage" key fails here and is
        /// matched by IsDashboardPageKey instead.
        /// </summary>
        private static bool IsPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGE";
        }

        private static object GetPageValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// The alert is owned by the application main window. MaxWidth with wrapping keeps long
        /// messages within a 350-pixel column. The same message text is then written to the error
        /// log.
        /// </summary>
        private static void ShowBIV368Alert()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString() },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
        }

        /// <summary>
        /// Clears the shared busy model so the busy indicator goes away; nothing else is reset.
        /// </summary>
        private void HideBusyIndicator()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// The lambda names the property for the notification, so bindings on
        /// PhyQuery_ModelCollection read it again; the collection itself is not changed.
        /// </summary>
        private void NotifyPhyQueryCollectionChanged()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private void NotifyPhyQueryCollectionReloaded()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        /// <summary>
        /// Only writes the log entry; no alert is shown for this code.
        /// </summary>
        private static void LogBIV270Error()
        {
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV270").ToString());
        }

        private void HideBusyIndicatorOnRefresh()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void NotifyPhyQueryCollectionRefreshed()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private void NotifyPhyQueryCollectionRestored()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private static void LogBIV270ErrorOnRefresh()
        {
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV270").ToString());
        }

        private void HideBusyIndicatorOnUpdate()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void NotifyPhyQueryCollectionUpdated()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private void NotifyPhyQueryCollectionReset()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private static void LogBIV270ErrorOnUpdate()
        {
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV270").ToString());
        }

        private void HideBusyIndicatorOnReload()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void NotifyPhyQueryCollectionLoaded()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        private void NotifyPhyQueryCollectionUnloaded()
        {
            this.OnPropertyChanged(() => PhyQuery_ModelCollection);
        }

        /// <summary>
        /// ToList copies the current items into a new list before the save starts. Items added to
        /// or removed from the collection afterwards do not change what this call saves, and the
        /// Task comes straight from the overload.
        /// </summary>
        private System.Threading.Tasks.Task SaveReportsCollection()
        {
            return SaveReportsCollection(PhyQuery_ModelCollection.ToList());
        }

        /// <summary>
        /// Unlike the other alert helpers, this one shows the alert without writing to the log.
        /// </summary>
        private static void ShowBIV273Alert()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
        }

        /// <summary>
        /// The alert is raised and the message logged before the busy indicator is cleared.
        /// </summary>
        private void ShowBIV034AlertAndHideBusyIndicator()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString() },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Returns the model's IsSelected flag, in the shape of a filter that keeps only the
        /// checked queries.
        /// </summary>
        private static bool IsModelSelected(PhysicalQueryModel b)
        {
            return b.IsSelected;
        }
    }
}
