/*
 * Exposes bindable properties and commands for a Power BI run screen. These cover the run-result
 * collections for reports, pages, visuals and visual data rules, visibility flags for the
 * connection-mapping grid, and per-report mapping state. Most collection and command getters
 * create their object on first read and reuse it afterward, so bindings get a live instance.
 * Assigning ReportsCollection picks a TargetConnection from the first mapped report, or falls back
 * to the context matching BIModel.Id. The TargetConnection setter then calls
 * Change_Connections_Tree. RemoveMappingAction clears one report's mapping and recomputes grid
 * visibility; DisplayVisualRule_ResultAction opens a modal window with a rule's results.
 */
namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Common.Command;
    using Common.Behaviors;
    using Common.Logging;
    using CommonControls.Model;
    using CommonControls.Model.PowerBI;
    using Lib;
    using Entities;
    using Data;
    using Selvivik.Data;
    using Telerik.Windows.Controls;
    using Selvivik.CommonControls.Views.PowerBI;
    using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The backing field is stored without checks, and every assignment raises a change
        /// notification, even when the value is unchanged.
        /// </summary>
        public string VisualwithDataText
        {
            get { return _VisualwithDataText; }
            set
            {
                _VisualwithDataText = value;
                OnPropertyChanged(() => VisualwithDataText);
            }
        }

        public string VisualwithoutDataText
        {
            get { return _VisualwithoutDataText; }
            set
            {
                _VisualwithoutDataText = value;
                OnPropertyChanged(() => VisualwithoutDataText);
            }
        }

        /// <summary>
        /// The getter creates an empty collection on first read, so it never returns null.
        /// Assigning null through the setter only makes the next read build a fresh empty
        /// collection.
        /// </summary>
        public PBITestCaseRunModelCollection ReportRunCollection
        {
            get
            {
                if (this._ReportRunCollection == null)
                {
                    this._ReportRunCollection = new PBITestCaseRunModelCollection();
                }
                return this._ReportRunCollection;
            }
            set
            {
                this._ReportRunCollection = value;
                this.OnPropertyChanged(() => this.ReportRunCollection);
            }
        }
        /// <summary>
        /// Uses the same lazy-creation and notify pattern as ReportRunCollection.
        /// </summary>
        public PBITestCaseRunModelCollection PageRunCollection
        {
            get
            {
                if (this._PageRunCollection == null)
                {
                    this._PageRunCollection = new PBITestCaseRunModelCollection();
                }
                return this._PageRunCollection;
            }
            set
            {
                this._PageRunCollection = value;
                this.OnPropertyChanged(() => this.PageRunCollection);
            }
        }
        /// <summary>
        /// Uses the same lazy-creation and notify pattern as ReportRunCollection.
        /// </summary>
        public PBITestCaseRunModelCollection VisualWithNoDataCollection
        {
            get
            {
                if (this._VisualWithNoDataCollection == null)
                {
                    this._VisualWithNoDataCollection = new PBITestCaseRunModelCollection();
                }
                return this._VisualWithNoDataCollection;
            }
            set
            {
                this._VisualWithNoDataCollection = value;
                this.OnPropertyChanged(() => this.VisualWithNoDataCollection);
            }
        }
        /// <summary>
        /// Uses the same lazy-creation and notify pattern as ReportRunCollection.
        /// </summary>
        public PBITestCaseRunModelCollection VisualRunCollection
        {
            get
            {
                if (this._VisualRunCollection == null)
                {
                    this._VisualRunCollection = new PBITestCaseRunModelCollection();
                }
                return this._VisualRunCollection;
            }
            set
            {
                this._VisualRunCollection = value;
                this.OnPropertyChanged(() => this.VisualRunCollection);
            }
        }
        /// <summary>
        /// Uses the same lazy creation, but holds VisualDataRulesRunCollection items instead of PBI
        /// run models.
        /// </summary>
        public VisualDataRulesRunCollection Visual_Rule_Run_Collection
        {
            get
            {
                if (this._Visual_Rule_Run_Collection == null)
                {
                    this._Visual_Rule_Run_Collection = new VisualDataRulesRunCollection();
                }
                return this._Visual_Rule_Run_Collection;
            }
            set
            {
                this._Visual_Rule_Run_Collection = value;
                this.OnPropertyChanged(() => this.Visual_Rule_Run_Collection);
            }
        }
        /// <summary>
        /// No default is set here, so the value is whatever the backing field holds until something
        /// assigns it.
        /// </summary>
        public Visibility ConnectionMappingVisibility
        {
            get
            {
                return _ConnectionMappingVisibility;
            }
            set
            {
                this._ConnectionMappingVisibility = value;
                this.OnPropertyChanged(() => this.ConnectionMappingVisibility);
            }
        }
        /// <summary>
        /// The getter lazily creates an empty collection. The setter also chooses the target
        /// connection whenever a non-null collection is assigned.
        /// </summary>
        public PBITestCaseBaseCollection ReportsCollection
        {
            get
            {
                if (this._ReportsCollection == null)
                {
                    this._ReportsCollection = new PBITestCaseBaseCollection();
                }
                return this._ReportsCollection;
            }
            set
            {
                this._ReportsCollection = value;
                if (value != null)
                {
                    try
                    {
                        // Finds the first report with both a non-empty mapping name and a positive
                        // connection id. Items are read through an as-cast to PBIReport, so an
                        // item of another type raises inside the query. The empty catch then
                        // leaves TargetConnection as it was.
                        var report = _ReportsCollection.Where(p => !String.IsNullOrEmpty((p as PBIReport).Mapping_Name) && (p as PBIReport).Mapping_ConnectionId > 0).FirstOrDefault() as PBIReport;
                        // With a mapped report whose Mapping_ConnectionId is 7, the target becomes
                        // the context with Id 7. Otherwise it is the context whose Id equals
                        // BIModel.Id. If either lookup finds nothing, it yields null, and the
                        // TargetConnection setter then skips the tree refresh.
                        if (report != null && report.Mapping_ConnectionId > 0)
                            TargetConnection = BIContextCollection.Where(p => p.Id.Equals(report.Mapping_ConnectionId)).FirstOrDefault();
                        else
                            TargetConnection = BIContextCollection.Where(p => p.Id.Equals(BIModel.Id)).FirstOrDefault();
                    }
                    catch { }
                }
                // The notification is raised after TargetConnection has already been updated, so
                // listeners reacting to it see the new connection.
                this.OnPropertyChanged(() => this.ReportsCollection);
            }
        }
        /// <summary>
        /// Show  Visual Data Rule Results
        /// </summary>        
        public DelegateCommand<object> DisplayVisualRule_ResultCommand
        {
            get
            {
                if (this._DisplayVisualRule_ResultCommand == null)
                {
                    this._DisplayVisualRule_ResultCommand = new DelegateCommand<object>(new Action<object>(this.DisplayVisualRule_ResultAction));
                }
                return this._DisplayVisualRule_ResultCommand;
            }
        }
        private void DisplayVisualRule_ResultAction(object obj)
        {
            try
            {
                // This is a direct cast, so a parameter of another type throws
                // InvalidCastException. The catch below logs it and shows it to the user.
                var obj1 = (Visual_Rule_Run)obj;
                var visualResultWindow = new RadWindow();
                visualResultWindow.Header = "Results";
                visualResultWindow.Height = 700;
                visualResultWindow.Width = 900;
                // Owning the dialog by the main window and using CenterOwner places it over the
                // application. ShowDialog blocks until the user closes it.
                visualResultWindow.Owner = Application.Current.MainWindow;
                visualResultWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                visualResultWindow.ResizeMode = ResizeMode.CanResize;
                // The result view receives both the selected rule run and the current TestPlan,
                // and stretches to fill the resizable window.
                var view = new Visual_Rule_Results(obj1,TestPlan);
                view.HorizontalAlignment = HorizontalAlignment.Stretch;
                view.VerticalAlignment = VerticalAlignment.Stretch;
                visualResultWindow.Content = view;
                visualResultWindow.ShowDialog();
            }
            catch (Exception exception)
            {
                // The exception is logged first, then its message appears in an alert whose text
                // wraps at 350 pixels wide.
                Logger4Net.WriteException(exception);
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = TextWrapping.Wrap,
                        Text = exception.Message.ToString(),
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Each of the three parameterless commands below is built on first read and the same
        /// instance is returned afterward.
        /// </summary>
        public DelegateCommand OpenConnectionMappingCommand
        {
            get
            {
                if (this._openConnectionMappingCommand == null)
                {
                    this._openConnectionMappingCommand = new DelegateCommand(new Action(this.OpenConnectionMappingAction));
                }
                return this._openConnectionMappingCommand;
            }
        }
        public DelegateCommand BacktoRunCommand
        {
            get
            {
                if (this._BacktoRunCommand == null)
                {
                    this._BacktoRunCommand = new DelegateCommand(new Action(this.BacktoRunAction));
                }
                return this._BacktoRunCommand;
            }
        }
        public DelegateCommand SaveMappingCommand
        {
            get
            {
                if (this._SaveMappingCommand == null)
                {
                    this._SaveMappingCommand = new DelegateCommand(new Action(this.SaveMappingAction));
                }
                return this._SaveMappingCommand;
            }
        }
        /// <summary>
        /// When nothing has been assigned, reading falls back to the first available Power BI
        /// context. Any exception is swallowed, so the getter then returns null instead of
        /// throwing.
        /// </summary>
        public BIModel TargetConnection
        {
            get
            {
                try
                {
                    if (_targetConnection == null)
                    {
                        _targetConnection = BIContextCollection.FirstOrDefault();
                    }
                }
                catch { }
                return _targetConnection;
            }
            set
            {
                // The field is stored before Change_Connections_Tree runs, so that call sees the
                // new target. Assigning null clears the target without refreshing the tree.
                _targetConnection = value;
                if (value != null)
                {
                    Change_Connections_Tree(value);
                }
                this.OnPropertyChanged(() => this.TargetConnection);
            }
        }
        public BIModelCollection BIContextCollection
        {
            get
            {
                // Each read builds a new collection from the Power BI children of the first root
                // in TreeModelData.Instance.Collection, so two reads return different objects. For
                // example, children of types SSRS, Power BI A and Power BI B give a collection of
                // A and B. With no roots, the result is an empty collection.
                if (TreeModelData.Instance.Collection.Count > 0)
                    return new BIModelCollection(TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.POWER_BI).ToList<BIModel>());
                else
                    return new BIModelCollection();
            }
        }

        /// <summary>
        /// Plain visibility flag, recomputed by RemoveMappingAction from how many reports remain
        /// mapped.
        /// </summary>
        public Visibility MappingGridVisibility
        {
            get
            {
                {
                    return _MappingGridVisibility;
                }
            }
            set
            {
                _MappingGridVisibility = value;
                this.OnPropertyChanged(() => this.MappingGridVisibility);
            }
        }

        /// <summary>
        /// Created once and reused. The parameter is passed straight to MoveupClickAction.
        /// </summary>
        public DelegateCommand<object> MoveupClickCommand
        {
            get
            {
                if (this._MoveupClickCommand == null)
                {
                    this._MoveupClickCommand = new DelegateCommand<object>(new Action<object>(this.MoveupClickAction));
                }
                return this._MoveupClickCommand;
            }
        }

        /// <summary>
        /// Created once and reused. The parameter is expected to be the PBIReport whose mapping
        /// should be cleared.
        /// </summary>
        public DelegateCommand<object> RemoveMappingCommand
        {
            get
            {
                if (this._RemoveMappingCommand == null)
                {
                    this._RemoveMappingCommand = new DelegateCommand<object>(new Action<object>(this.RemoveMappingAction));
                }
                return this._RemoveMappingCommand;
            }
        }

        private void RemoveMappingAction(object Value)
        {
            try
            {
                // The as-cast gives null for a missing or non-report parameter. The next line then
                // throws, and the catch only logs it, so nothing changes on screen.
                var orginal_Report = Value as PBIReport;
                orginal_Report.Mapping_ReportId = string.Empty;
                orginal_Report.Mapping_Name = string.Empty;
                orginal_Report.Mapping_GroupId = string.Empty;
                orginal_Report.Mapping_EmbedUrl = string.Empty;
                orginal_Report.Mapping_WorkspaceName = string.Empty;
                orginal_Report.Mapping_ConnectionId = 0;
                // The mapping connection is replaced with a new empty BIModel, not null, and the
                // connection id is reset to 0. This stops the ReportsCollection setter from
                // treating the report as mapped.
                orginal_Report.Mapping_Connection = new BIModel();
                orginal_Report.IconVisibility_Edit = System.Windows.Visibility.Hidden;
                // The grid stays visible while any report still has a mapping name. With two
                // mapped reports, removing one leaves one, so the grid stays Visible; removing the
                // last one collapses it.
                if (ReportsCollection.Where(p => !String.IsNullOrEmpty((p as PBIReport).Mapping_Name)).Count() > 0)
                    MappingGridVisibility = System.Windows.Visibility.Visible;
                else
                    MappingGridVisibility = System.Windows.Visibility.Collapsed;
                // Page-level fields are cleared through the application dispatcher, not directly
                // on the calling path.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Only children whose ModelType is ReportPage are touched, and each is treated
                    // as a PBIPage. The first pass clears the mapped page name and the second
                    // clears the mapped page id. ToList takes a snapshot before ForEach runs.
                    orginal_Report.Children.Where(p => p.ModelType.Equals(BIModelType.ReportPage)).ToList().ForEach(p =>
                    {
                        (p as PBIPage).Mapping_Page_Name = string.Empty;
                    });
                    orginal_Report.Children.Where(p => p.ModelType.Equals(BIModelType.ReportPage)).ToList().ForEach(p =>
                    {
                        (p as PBIPage).Mapping_Page_Id = string.Empty;
                    });
                });
            }
            catch (Exception exc)
            {
                Logger4Net.WriteException(exc);                
            }
        }

        /// <summary>
        /// Created once and reused. The parameter is passed straight to MovedownClickAction.
        /// </summary>
        public DelegateCommand<object> MovedownClickCommand
        {
            get
            {
                if (this._MovedownClickCommand == null)
                {
                    this._MovedownClickCommand = new DelegateCommand<object>(new Action<object>(this.MovedownClickAction));
                }
                return this._MovedownClickCommand;
            }
        }
    }
}
