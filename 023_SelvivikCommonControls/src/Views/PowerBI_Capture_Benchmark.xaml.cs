/*
 * Hosts a window where the user browses a lazily loaded tree of BI models and captures benchmark
 * reports through PowerBI_Capture_Benchmark_ViewModel. The constructor builds that view model from
 * the given model, test plan and format and sets it as DataContext. Expanding a node keeps its
 * login session in line with its parent and its capture-mode ancestor, refreshes an expired Power
 * BI token and fetches children on a background task, except for the report types that act as
 * leaves. Double-clicking one of those leaf types asks the view model to capture it, and the task
 * name and format decide which type counts. The close, done and capture buttons set ReportsSave,
 * shut the view model's browser and close the window, and GetSelectedReports hands back the view
 * model's collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.ViewModel;
using RadWindowConfirmation = Selvivik.CommonControls.ViewModel.RadWindowConfirmation;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.Common.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Telerik.Windows;
using System.Threading.Tasks;
using Selvivik.Common.Data;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for PowerBI_Capture_Benchmark.xaml
    /// </summary>
    public partial class PowerBI_Capture_Benchmark : Window
    {
        BIModel bIModel;
        /// <summary>
        /// Its TaskName, together with Format, decides which node types are expanded on demand and
        /// which are captured on double-click; "DataCompare" is the only task name treated
        /// specially.
        /// </summary>
        TestPlan testPlan;
        /// <summary>
        /// Compared only against "PDF", and only when the task is DataCompare.
        /// </summary>
        string Format;
        /// <summary>
        /// Passed on to child loading and report capture; it may be null, since the constructor
        /// parameter defaults to null.
        /// </summary>
        UserandRoles _UserRoles;
        /// <summary>
        /// Starts false; within this class only Done and Capture &amp; Add Report set it true, and
        /// a confirmed Close sets it false.
        /// </summary>
        public bool ReportsSave = false;

        /// <summary>
        /// Owner is set to the application's main window. Every handler below casts DataContext
        /// back to PowerBI_Capture_Benchmark_ViewModel, so it must stay that type.
        /// </summary>
        public PowerBI_Capture_Benchmark(BIModel bIModel, TestPlan testPlan, string format, UserandRoles userRoles = null)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.bIModel = bIModel;
            this.testPlan = testPlan;
            this._UserRoles = userRoles;
            this.Format = format;
            PowerBI_Capture_Benchmark_ViewModel viewmodel = new PowerBI_Capture_Benchmark_ViewModel(bIModel,testPlan, Format);
            DataContext = viewmodel;
        }

        /// <summary>
        /// Runs when a tree node is expanded, in a fixed order: sync the session from the parent,
        /// ensure a token, fetch children, then spread the newest session across the capture-mode
        /// subtree. The outer catch turns any escaping exception into an alert and stops the
        /// loading indicator.
        /// </summary>
        private async void RadTreeView_LoadOnDemand(object sender, RadRoutedEventArgs e)
        {
            var item = (RadTreeViewItem)e.OriginalSource;
            try
            {
                if (item != null && item.Item is BIModel model)
                {
                    try
                    {
                        // A node directly under a software-type node keeps its own session
                        // untouched.
                        if (model.Parent != null && model.Parent.ModelType != BIModelType.SoftwareType)
                        {
                            // The parent's login session is copied down only when it is at least
                            // as new as this node's. Otherwise this node's session fields and their
                            // timestamp are cleared, so the emptied session is never taken as the
                            // newest one and the capture node's session is spread back to it.
                            if (model.Parent.CookieSession_CreatedTime >= model.CookieSession_CreatedTime)
                            {
                                // Example: the parent is stamped 10:05 and the node 10:00, so all
                                // five session fields are copied and the node now carries 10:05.
                                // Equal stamps also copy.
                                model.Additional_cookie = model.Parent.Additional_cookie;
                                model.Cookie = model.Parent.Cookie;
                                model.CookieSession_CreatedTime = model.Parent.CookieSession_CreatedTime;
                                model.SessionId = model.Parent.SessionId;
                                model.wSession = model.Parent.wSession;
                            }
                            else
                            {
                                model.SessionId = string.Empty;
                                model.wSession = null;
                                model.Additional_cookie = null;
                                model.Cookie = null;
                                // MinValue is older than any real stamp. In the upward walk below,
                                // the capture node takes this emptied session only if its own
                                // stamp is also MinValue, and ChildRecursive later refills this
                                // node whenever the capture node's stamp is newer.
                                model.CookieSession_CreatedTime = DateTime.MinValue;
                            }
                        }
                        // User nodes skip token handling and child loading, but they still take
                        // part in the session walk below.
                        if (model.ModelType != BIModelType.User)
                        {
                            // Get_Token runs on a thread-pool task so the UI thread is not
                            // blocked. Its result is written to the same model object, because
                            // BIModel is just another reference to it.
                            if (model.BI_Type.softwareType == BISoftware.POWER_BI && !PowerBIServiceContext.Instance.IsTokenAlive(model))
                            {
                                BIModel BIModel = model;
                                BIModel.AccessToken = await Task.Run(() => PowerBIServiceContext.Instance.Get_Token(model));
                            }
                            // An empty token ends the expansion. The alert and the log use the
                            // same configured message, the loading indicator is cleared, and
                            // returning here also skips the session walk below.
                            if (string.IsNullOrEmpty(model.AccessToken) && model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                                {
                                    Content = new TextBlock
                                    {
                                        MaxWidth = 350,
                                        TextWrapping = TextWrapping.Wrap,
                                        Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString()
                                    },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                                item.IsLoadingOnDemand = false;
                                return;
                            }

                            GetBIModelUser(model);
                        }

                        // Starts empty, so a skipped fetch leaves nothing to add.
                        var childModel = new List<BIModel>();
                        if (model.ModelType != BIModelType.User)
                        {
                            if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                            {
                                // For DataCompare, the leaf type depends on the format: PDF stops
                                // at Reports nodes and any other format stops at PowerBIUserReport
                                // nodes. Other tasks always stop at Reports. These are the same
                                // types xTreeView_ItemDoubleClick captures.
                                if (testPlan.TaskName.Equals("DataCompare"))
                                {
                                    string datasetId = string.Empty;
                                    // Only Report nodes pass a dataset id, taken from the parent's
                                    // DataSetId; every other node type in this branch sends an
                                    // empty string.
                                    if(BIModelType.Report.Equals(model.ModelType))
                                    {
                                        datasetId = model.Parent.DataSetId;
                                    }
                                    if (Format != "PDF")
                                    {
                                        if (!model.ModelType.Equals(BIModelType.PowerBIUserReport))
                                        {
                                            childModel = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, _UserRoles));
                                        }
                                    }
                                    else
                                    {
                                        if (!model.ModelType.Equals(BIModelType.Reports))
                                        {
                                            childModel = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, _UserRoles));

                                        }
                                    }

                                }
                                else
                                {
                                    string datasetId = string.Empty;
                                    if (BIModelType.Report.Equals(model.ModelType))
                                    {
                                        datasetId = model.Parent.DataSetId;
                                    }
                                    if (!model.ModelType.Equals(BIModelType.Reports))
                                    {
                                        childModel = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, _UserRoles));
                                    }
                                       
                                }
                                // Fetched children are appended to any existing Children. A null
                                // or empty result leaves Children as it is.
                                if (childModel != null && childModel.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    childModel.ForEach(f =>
                                    {
                                        model.Children.Add(f);
                                    });
                                }

                                // HasChildren is recomputed from the final Children count rather
                                // than from this fetch alone, so a node with earlier children
                                // stays marked as having children after an empty fetch.
                                if (model.Children != null && model.Children.Count > 0)
                                {
                                    model.HasChildren = true;
                                }
                                else
                                {
                                    model.HasChildren = false;
                                }
                            }
                            else if (model.ModelType != BIModelType.User
                            && model.ModelType != BIModelType.Reports
                            && model.ModelType != BIModelType.ReportFoler
                            && model.ModelType != BIModelType.PublicRoot
                            && model.ModelType != BIModelType.Dashboard)
                            {
                                if (model.BI_Type.softwareType == BISoftware.POWER_BI)
                                {
                                    if (testPlan.TaskName.Equals("DataCompare"))
                                    {
                                        string datasetId = string.Empty;
                                        // Unlike the branch above, a non-Report node sends its own
                                        // DataSetId instead of an empty string.
                                        if (BIModelType.Report.Equals(model.ModelType))
                                        {
                                            datasetId = model.Parent.DataSetId;
                                        }
                                        // Datasets was throwing error message.
                                        else
                                        {
                                            datasetId = model.DataSetId;
                                        }
                                        if (!model.ModelType.Equals(BIModelType.PowerBIUserReport))
                                        {
                                            childModel = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, _UserRoles));
                                        }

                                    }
                                    else
                                    {
                                        string datasetId = string.Empty;
                                        if (BIModelType.Report.Equals(model.ModelType))
                                        {
                                            datasetId = model.Parent.DataSetId;
                                        }
                                        // Datasets was throwing error message.
                                        else
                                        {
                                            datasetId = model.DataSetId;
                                        }
                                        if (!model.ModelType.Equals(BIModelType.Reports))
                                        {
                                            childModel = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(model, datasetId, _UserRoles));
                                        }
                                    }
                                }
                                if (childModel != null && childModel.Count > 0)
                                {
                                    if (model.Children == null)
                                    {
                                        model.Children = new BIModelCollection();
                                    }
                                    childModel.ForEach(f =>
                                    {
                                        model.Children.Add(f);
                                    });
                                }

                                // As above, HasChildren reflects whatever Children the model holds
                                // after this step.
                                if (model.Children != null && model.Children.Count > 0)
                                {
                                    model.HasChildren = true;
                                }
                                else
                                {
                                    model.HasChildren = false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Loading failures are only logged, so the session walk below still runs
                        // for this node.
                        Logger4Net.WriteException(ex);
                    }

                    // A node left without children gets its loading indicator turned off here; a
                    // node with children is left as the tree has it.
                    if (model.Children == null || model.Children.Count == 0)
                    {
                        item.IsLoadingOnDemand = false;
                    }

                    // Walks up from the expanded node to the nearest ancestor that is a
                    // CaptureMode node with the same Mapping. If no such ancestor exists,
                    // capturemodnode stays the expanded node itself and the session is spread from
                    // there.
                    BIModel BIModel_ = model;
                    BIModel capturemodnode = model;
                    while (BIModel_.Parent != null)
                    {
                        if (BIModel_.Parent.Mapping == model.Mapping && BIModel_.Parent.ModelType == BIModelType.CaptureMode)
                        {
                            // Example: the capture node is stamped 10:00 and this node was
                            // refreshed at 10:05, so the capture node takes the 10:05 session.
                            // Equal stamps also copy.
                            if (BIModel_.Parent.CookieSession_CreatedTime <= model.CookieSession_CreatedTime)
                            {
                                BIModel_.Parent.Additional_cookie = model.Additional_cookie;
                                BIModel_.Parent.Cookie = model.Cookie;
                                BIModel_.Parent.CookieSession_CreatedTime = model.CookieSession_CreatedTime;
                                BIModel_.Parent.SessionId = model.SessionId;
                                BIModel_.Parent.wSession = model.wSession;

                            }
                            capturemodnode = BIModel_.Parent;
                            break;
                        }
                        // The walk stops at the first match. Non-matching ancestors, including
                        // CaptureMode nodes with a different Mapping, are passed over.
                        BIModel_ = BIModel_.Parent;
                    }
                    if (capturemodnode.Children != null)
                    {
                        // Pushes the capture node's session down to every descendant holding an
                        // older one, so nodes opened later start from the newest login.
                        ChildRecursive(capturemodnode);
                    }
                }
            }
            catch (Exception ex)
            {
                item.IsLoadingOnDemand = false;
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = ex.Message.ToString()
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Works depth-first over the whole subtree. A child takes all five session fields only
        /// when its stamp is strictly older than its parent's, so equal stamps are left alone. The
        /// recursion also enters children that were not updated, and their own children are
        /// compared against them rather than against the top node. Null entries are skipped, and
        /// parent.Children must not be null.
        /// </summary>
        private void ChildRecursive(BIModel parent)
        {
            foreach (BIModel child in parent.Children)
            {
                if (child != null)
                {
                    if (child.CookieSession_CreatedTime < parent.CookieSession_CreatedTime)
                    {
                        child.Additional_cookie = parent.Additional_cookie;
                        child.Cookie = parent.Cookie;
                        child.CookieSession_CreatedTime = parent.CookieSession_CreatedTime;
                        child.SessionId = parent.SessionId;
                        child.wSession = parent.wSession;
                    }
                    ChildRecursive(child);
                }
            }
        }

        /// <summary>
        /// Follows Parent links upward, starting with the model itself, and returns the first
        /// CaptureMode node. It returns null when the chain ends without one.
        /// </summary>
        private BIModel GetBIModelUser(BIModel model)
        {
            BIModel userModel = null;
            if (model.ModelType == BIModelType.CaptureMode)
            {
                userModel = model;
            }
            else if (model.Parent != null)
            {
                userModel = GetBIModelUser(model.Parent);
            }
            return userModel;
        }

        /// <summary>
        /// Only the node type that load-on-demand leaves unexpanded is captured: PowerBIUserReport
        /// for DataCompare in non-PDF formats, and Reports in every other case. Double-clicks on
        /// other nodes do nothing.
        /// </summary>
        private void xTreeView_ItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            BIModel model = (BIModel)(sender as RadTreeView).SelectedItem;
            PowerBI_Capture_Benchmark_ViewModel viewModel = DataContext as PowerBI_Capture_Benchmark_ViewModel;
            if (testPlan.TaskName.Equals("DataCompare"))
            {
                if (Format != "PDF")
                {
                    if (model.ModelType.Equals(BIModelType.PowerBIUserReport))
                    {
                        viewModel.CaptureReport(model, _UserRoles);
                    }
                }
                else
                {
                    if (model.ModelType.Equals(BIModelType.Reports))
                    {
                        viewModel.CaptureReport(model, _UserRoles);
                    }
                }
            }
            else
            {
                if (model.ModelType.Equals(BIModelType.Reports))
                {
                    viewModel.CaptureReport(model, _UserRoles);
                }
            }
        }

        /// <summary>
        /// Returns the view model's Collection reference. It returns null only when DataContext is
        /// not the expected view model.
        /// </summary>
        public ObservableCollection<BIModel> GetSelectedReports()
        {
            PowerBI_Capture_Benchmark_ViewModel viewModel = DataContext as PowerBI_Capture_Benchmark_ViewModel;
            if(viewModel != null)
            {
                return viewModel.Collection;
            }
            return null;
        }

        /// <summary>
        /// Asks for confirmation first; declining leaves the window open and ReportsSave unchanged.
        /// Kill_Browser is called before Close.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            bool confirm = RadWindowConfirmation.Confirm($"Do you want to discard selected report(s)?");
            if (confirm)
            {
                ReportsSave = false;
                PowerBI_Capture_Benchmark_ViewModel viewmodel = DataContext as PowerBI_Capture_Benchmark_ViewModel;
                viewmodel.Kill_Browser();
                Close();
            }
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ReportsSave is set before Kill_Browser, so it is already true even if shutting
                // the browser throws. In that case the exception is logged and the window stays
                // open.
                ReportsSave = true;
                PowerBI_Capture_Benchmark_ViewModel viewmodel = DataContext as PowerBI_Capture_Benchmark_ViewModel;
                viewmodel.Kill_Browser();
                Close();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The button text selects the mode. Exactly "Capture &amp; Add Report" awaits the combined
        /// capture, marks ReportsSave and closes like Done. Any other text runs CaptureCommand with
        /// an empty parameter and leaves the window open.
        /// </summary>
        private async void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PowerBI_Capture_Benchmark_ViewModel;

            if(btnCapture.Content.Equals("Capture & Add Report"))
            {
                // The following steps wait for this await, so the window closes only after the
                // capture finishes. An exception here skips them.
                await vm.Capture_Report_Add_Report();
                ReportsSave = true;
                vm.Kill_Browser();
                this.Close();
            }
            else
            {
                vm.CaptureCommand.Execute("");
            }
        }
    }
}
