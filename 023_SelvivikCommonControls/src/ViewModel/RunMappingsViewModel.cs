/*
 * Lets the user pair each non-workbook functional test case with a target view on a second
 * connection, then writes those pairings into the test plan's JSON settings. OnViewModelLoaded
 * reads the test plan, test cases and any earlier mappings from CurrentStep.Parameters, so
 * CurrentStep must be set before it runs. SourceViewsCollection and TargetViewsCollection are
 * paired by index. MoveMappingPosition reorders only the target side, and SearchWorkbookAction
 * replaces that side with views from a Tableau search dialog. The TargetConnectionR,
 * TargetConnection and Tab_Site setters call each other and all write TestPlan.Site_Name_Two, so
 * assigning one can change the others. SaveMappingAction builds the mappings, updates the plan and
 * raises the save and add events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.CommonControls.Model;
using Newtonsoft.Json;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;


namespace Selvivik.CommonControls.ViewModel
{
    public class RunMappingsViewModel : Telerik.Windows.Controls.ViewModelBase, IViewModel
    {
        private IsBusyModel _busyModel;
        public event EventHandler<CommonEventArgs> OnMappingClose;
        /// <summary>
        /// Disposes the base view model and logs any exception instead of letting it reach the
        /// caller.
        /// </summary>
        public void DisposeViewModel()
        {
            try
            {
                base.Dispose();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Fills the view from the step parameters: test plan, workbook names, site, target
        /// connection, source test cases and, if present, target views rebuilt from earlier
        /// mappings. Any exception is logged, and the rest of that pass is skipped.
        /// </summary>
        public void OnViewModelLoaded()
        {

            try
            {
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                // Errors in the settings JSON are logged here only, so the site, connection and
                // test case setup below still runs.
                try
                {
                    // The custom binder and TypeNameHandling.Auto let polymorphic objects stored
                    // in the settings deserialize to their concrete types.
                    var settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                    this.BenchmarkWorkbook = settings.Workbook != null ? settings.Workbook.Name : string.Empty;
                    this.TargetWorkbook = settings.TargetWorkbook != null ? settings.TargetWorkbook.Name : string.Empty;
                    // Keeps the stored target workbook so a save without a new search writes the
                    // same workbook back into the settings.
                    this._targetWorkbookObject = settings.TargetWorkbook;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }

                if (TestPlan != null)
                {
                    // Falls back to the first site when no second site is stored. The Tab_Site
                    // setter then copies that value into Site_Name_Two, unless it is "DEFAULT".
                    if (string.IsNullOrEmpty(TestPlan.Site_Name_Two))
                        this.Tab_Site = TestPlan.Site_Name_One;
                    else
                        this.Tab_Site = TestPlan.Site_Name_Two;
                    // Matches a Tableau connection by mapping. An unset second model (Id 0) means
                    // the benchmark model's mapping is used, so a plan with no target yet points
                    // at the benchmark's server.
                    this.TargetConnectionR = this.BICollection.Where(r => r.Mapping == (TestPlan.BIModelTwo.Id == 0 ? TestPlan.BIModel.Mapping : TestPlan.BIModelTwo.Mapping)).FirstOrDefault();

                }


                var data = CurrentStep.Parameters.GetParameterValue(ConstantNames.FT_TestCases);
                if (data != null)
                {
                    var tests = data as FunctionalTestCaseModelCollection;
                    // Workbook test cases are removed and the rest are sorted by Id. The resulting
                    // order is the index order that SaveMappingAction pairs against the target
                    // list.
                    this.SourceViewsCollection = new ObservableCollection<object>(tests.Except(tests.Where(e => e.IsWorkbookTestCase)).OrderBy(o => o.Id).ToList());

                }

                // The earlier mappings are read under a literal key, unlike the ConstantNames keys
                // above.
                var mappingSource = CurrentStep.Parameters.GetParameterValue("Mappings");

                if (mappingSource != null)
                {
                    var mappings = (List<ViewsMappingModel>)mappingSource;
                    if (mappings.Count > 0)
                    {
                        List<BIModel> TargetBIModelList = new List<BIModel>();
                        // Builds exactly one target entry per source row so the indexes stay
                        // aligned. Example: sources with Ids 3, 5 and 8 and mappings for 3 and 8
                        // give [mapped 3, blank, mapped 8].
                        for (int i = 0; i < this.SourceViewsCollection.Count; i++)
                        {
                            var srcModel = (FunctionalTestCaseModel)(this.SourceViewsCollection[i]);
                            var mappedModel = mappings.Where(m => m.Id == srcModel.Id).FirstOrDefault();
                            if (mappedModel != null)
                            {
                                BIModel TargetBIModel = new BIModel()
                                {
                                    Name = mappedModel.TargetName,
                                    tableau_content_url = mappedModel.TargetPath,
                                    ActualUserName = TestPlan.User_Two
                                };
                                TargetBIModelList.Add(TargetBIModel);
                            }
                            else
                            {
                                // A placeholder carries only the second user and has no Name, so
                                // SaveMappingAction skips that index.
                                TargetBIModelList.Add(new BIModel() { ActualUserName = TestPlan.User_Two });
                            }
                        }
                        this.TargetViewsCollection = new BIModelCollection(TargetBIModelList);
                    }

                }
                this.TargetConnectionR = this.TargetConnectionR;
                // Re-raises change notification and rewrites TestPlan.Site_Name_Two from the
                // current target connection's namespace.
                this.TargetConnection = this.TargetConnection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }


        public void RefreshModelLoaded()
        {

        }

        /// <summary>
        /// Created on first read, so the busy indicator calls never hit a null model.
        /// </summary>
        public IsBusyModel BusyModel
        {
            get
            {
                if (this._busyModel == null)
                    this._busyModel = new IsBusyModel();

                return this._busyModel;
            }
            set
            {
                this._busyModel = value;
                OnPropertyChanged(() => this.BusyModel);
            }
        }

        private TestPlan _testPlan;
        public TestPlan TestPlan
        {
            get { return this._testPlan; }
            set
            {
                this._testPlan = value;

            }
        }

        private BIModel _benchmarkConnection;
        /// <summary>
        /// Taken from TestPlan.BIModel on first read and cached afterwards. Its software type
        /// decides which session check CheckConnections uses.
        /// </summary>
        public BIModel BenchmarkConnection
        {
            get
            {
                if (this._benchmarkConnection == null)
                    this._benchmarkConnection = TestPlan.BIModel;
                return this._benchmarkConnection;
            }
            set { this._benchmarkConnection = value; }
        }

        private string _benchmarkWorkbook;
        public string BenchmarkWorkbook
        {
            get
            {
                return this._benchmarkWorkbook;
            }
            set
            {
                this._benchmarkWorkbook = value;
                this.OnPropertyChanged(() => this.BenchmarkWorkbook);
            }
        }

        private BIModelCollection _UserCollectionOne;
        /// <summary>
        /// Loaded on first read from the user collection for TargetConnectionR's mapping. The
        /// TargetConnectionR setter replaces it whenever a connection is assigned.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                if (this._UserCollectionOne == null)
                {
                    this._UserCollectionOne = TreeModelData.Instance.GetUserCollection(this.TargetConnectionR.Mapping);

                }
                return this._UserCollectionOne;
            }
            set
            {
                this._UserCollectionOne = value;
                this.OnPropertyChanged(() => this.UserCollection);
            }
        }


        private string _t_site;
        public string Tab_Site
        {
            get
            {
                return this._t_site;
            }
            // The comparison trims and ignores case, so " default " also clears Site_Name_Two. Any
            // other value is stored as the second site name.
            set
            {
                this._t_site = value;
                if (value.ToUpper().Trim() == "DEFAULT")
                    TestPlan.Site_Name_Two = string.Empty;
                else
                    TestPlan.Site_Name_Two = value;
                this.OnPropertyChanged(() => this.Tab_Site);
            }
        }

        /// <summary>
        /// Starts collapsed. Only the TargetConnectionR setter shows it, for Tableau connections
        /// with several users or namespaces.
        /// </summary>
        public Visibility _SITEVisibilty = Visibility.Collapsed;
        public Visibility SITEVisibilty
        {
            get
            {
                return this._SITEVisibilty;
            }
            set
            {
                this._SITEVisibilty = value;
                this.OnPropertyChanged(() => this.SITEVisibilty);
            }
        }
        private BIModel _TargetConnectionR;
        /// <summary>
        /// Never returns null: an empty BIModel is created when nothing is set.
        /// </summary>
        public BIModel TargetConnectionR
        {
            get
            {
                if (this._TargetConnectionR == null)
                {
                    this._TargetConnectionR = new BIModel();

                }
                return this._TargetConnectionR;
            }
            // Assigning a connection reloads its users and picks TargetConnection: first by the
            // current Tab_Site, otherwise by the connection's own namespace. A missing match, or
            // one with Id 0 or less, falls back to the namespace. Failures are swallowed, but
            // change notification is still raised.
            set
            {
                this._TargetConnectionR = value;
                if (value != null)
                {
                    try
                    {
                        this.UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (!string.IsNullOrEmpty(this.Tab_Site))
                            this.TargetConnection = this.UserCollection.Where(r => r.Bi_namespace == Tab_Site).FirstOrDefault();
                        else
                        {
                            this.TargetConnection = this.UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = this.TargetConnection.Bi_namespace;
                        }
                        if (this.TargetConnection == null || (this.TargetConnection != null && this.TargetConnection.Id <= 0))
                        {
                            this.TargetConnection = this.UserCollection.Where(r => r.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                            Tab_Site = this.TargetConnection.Bi_namespace;
                        }
                        this.SITEVisibilty = Visibility.Collapsed;
                        // Shows the site selector only for Tableau connections with more than one
                        // user, or whose namespace holds several comma-separated entries, for
                        // example "a,b".
                        if (this.UserCollection.Count > 1 || value.Bi_namespace.Split(new string[] { "," }, StringSplitOptions.None).Count() > 1)
                            if (value.BI_Type.softwareType == BISoftware.TABLEAU)
                                this.SITEVisibilty = Visibility.Visible;
                    }
                    catch { }
                }
                this.OnPropertyChanged(() => this.TargetConnectionR);
            }
        }


        private BIModel _targetConnection = new BIModel();
        /// <summary>
        /// Starts as an empty model rather than null. Every non-null assignment copies its
        /// namespace into TestPlan.Site_Name_Two, so TestPlan must already be set.
        /// </summary>
        public BIModel TargetConnection
        {
            get
            {
                return this._targetConnection;
            }
            set
            {
                this._targetConnection = value;
                if (value != null)
                {
                    this.TestPlan.Site_Name_Two = this._targetConnection.Bi_namespace;

                }
                this.OnPropertyChanged(() => this.TargetConnection);
            }
        }

        private string _targetWorkbook;
        public string TargetWorkbook
        {
            get
            {
                return this._targetWorkbook;
            }
            set
            {
                this._targetWorkbook = value;
                this.OnPropertyChanged(() => this.TargetWorkbook);
            }
        }

        /// <summary>
        /// Builds a new list on every read, holding only the Tableau children of the first root in
        /// the shared tree data. It is empty when that tree has no roots.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                if (TreeModelData.Instance.Collection.Count > 0)
                    return new BIModelCollection(TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.TABLEAU).ToList());
                return new BIModelCollection();
            }
        }
        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                this.OnPropertyChanged(() => this.CurrentStep);
            }
        }
        private ObservableCollection<object> _sourceViewsCollection;
        public ObservableCollection<object> SourceViewsCollection
        {
            get
            {
                if (this._sourceViewsCollection == null)
                {
                    this._sourceViewsCollection = new ObservableCollection<object>();

                }
                return this._sourceViewsCollection;
            }
            set
            {
                this._sourceViewsCollection = value;
                this.OnPropertyChanged(() => this.SourceViewsCollection);
            }
        }

        private BIModelCollection _targetViewsCollection;
        public BIModelCollection TargetViewsCollection
        {
            get
            {
                if (this._targetViewsCollection == null)
                {
                    this._targetViewsCollection = new BIModelCollection();

                }
                return this._targetViewsCollection;
            }
            set
            {
                this._targetViewsCollection = value;
                this.OnPropertyChanged(() => this.TargetViewsCollection);
            }
        }

        private ObservableCollection<ViewsMappingModel> _mappingCollection;
        public ObservableCollection<ViewsMappingModel> MappingCollection
        {
            get
            {
                if (this._mappingCollection == null)
                {
                    this._mappingCollection = new ObservableCollection<ViewsMappingModel>();
                }
                return this._mappingCollection;
            }
            set
            {
                this._mappingCollection = value;
                this.OnPropertyChanged(() => this.MappingCollection);
            }
        }

        /// <summary>
        /// Holds the target workbook written into the settings on save. It is loaded from the
        /// settings on open and replaced after each successful search.
        /// </summary>
        private TableauObject _targetWorkbookObject { get; set; }

        /// <summary>
        /// Each command is created on first read and reused afterwards, as are the ones below.
        /// </summary>
        private DelegateCommand _searchWorkbookCommand = null;
        public DelegateCommand SearchWorkbookCommand
        {
            get
            {
                if (this._searchWorkbookCommand == null)
                    this._searchWorkbookCommand = new DelegateCommand(SearchWorkbookAction);
                return this._searchWorkbookCommand;
            }
        }
        private DelegateCommand _saveMappingCommand = null;
        public DelegateCommand SaveMappingCommand
        {
            get
            {
                if (this._saveMappingCommand == null)
                    this._saveMappingCommand = new DelegateCommand(SaveMappingAction);
                return this._saveMappingCommand;
            }
        }
        private DelegateCommand _closeCommand = null;
        public DelegateCommand CloseCommand
        {
            get
            {
                if (this._closeCommand == null)
                    this._closeCommand = new DelegateCommand(CloseAction);
                return this._closeCommand;
            }
        }

        private DelegateCommand<object> _moveUpCommand = null;
        public DelegateCommand<object> MoveUpCommand
        {
            get
            {
                if (this._moveUpCommand == null)
                    this._moveUpCommand = new DelegateCommand<object>(MoveMappingUpAction);
                return this._moveUpCommand;
            }
        }

        private DelegateCommand<object> _moveDownCommand = null;
        public DelegateCommand<object> MoveDownCommand
        {
            get
            {
                if (this._moveDownCommand == null)
                    this._moveDownCommand = new DelegateCommand<object>(MoveMappingDownAction);
                return this._moveDownCommand;
            }
        }

        /// <summary>
        /// Only writes a debug log entry. Reordering is done through MoveMappingPosition.
        /// </summary>
        private void MoveMappingUpAction(Object obj)
        {
            try
            {              
                Logger4Net.Write(LogLevel.Debug, "MoveUP");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void MoveMappingDownAction(Object obj)
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "MoveDown");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Moves only the target entry, which changes which source row it pairs with on save. The
        /// collection is then reassigned as a new instance so the setter raises change
        /// notification. Out-of-range indexes are logged.
        /// </summary>
        public void MoveMappingPosition(int oldIndex, int newIndex)
        {
            try
            {
                this.TargetViewsCollection.Move(oldIndex, newIndex);
                this.TargetViewsCollection = new BIModelCollection(this.TargetViewsCollection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Checks the target connection, opens a modal Tableau search and loads the views of the
        /// chosen workbook into the target list. The busy indicator is always cleared in finally,
        /// and errors are logged.
        /// </summary>
        private async void SearchWorkbookAction()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var connectionmodels = new List<BIModel>();
                connectionmodels.Add(this.TargetConnection);
                var biModels = connectionmodels.ToList();
                // The dialog opens only when the session check reports true.
                if( await CheckConnections(biModels)== true)
                {
                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    RadWindow tableauSearchWindow = new RadWindow();
                    tableauSearchWindow.Header = "Tableau Search";
                    tableauSearchWindow.Height = 500;
                    tableauSearchWindow.Width = 750;
                    tableauSearchWindow.Owner = System.Windows.Application.Current.MainWindow;
                    tableauSearchWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    tableauSearchWindow.ResizeMode = ResizeMode.NoResize;
                    tableauSearchWindow.VerticalAlignment = VerticalAlignment.Top;
                    var tableSearch = new Selvivik.TestPlans.Views.TableauSearch(TPType.RunMapping, this.TargetConnection, "DATA");
                    tableauSearchWindow.Content = tableSearch;
                    // Blocks until the dialog closes. Selected_List is read afterwards.
                    tableauSearchWindow.ShowDialog();
                    BusyModel.SetBusyIndicator(true, "Loading...");
                    if (tableSearch.Selected_List.Count() > 0)
                    {
                        var model = tableSearch.Selected_List.FirstOrDefault();
                        // A picked data set is replaced by its parent, so the code below works on
                        // the containing workbook node.
                        if (model.ModelType == BIModelType.DataSet)
                            model = model.Parent;

                        BIModelCollection children = new BIModelCollection();

                        // Uses the checked children already loaded under the selection. Otherwise
                        // the children are fetched from the service.
                        if (model != null && model.Children != null && model.Children.Count() > 0)
                            children = new BIModelCollection(model.Children.Where(t => t.IsChecked).ToList());
                        else
                        {
                            // Finds the target connection's tree for the same user, then searches
                            // the flattened tree for the project node with the matching
                            // Workbook_id.
                            var serTableauTree = this.TargetConnection.Children.Where(u => u.ActualUserName == model.ActualUserName).FirstOrDefault();
                            var modelUsers = serTableauTree.Children.FindItem(p => p.Children).Where(p => (p.ModelType).Equals(BIModelType.Project) && p.Workbook_id.Equals(model.Workbook_id)).FirstOrDefault();
                            // The service call runs on a background thread. The results are
                            // appended to that project node's children.
                            var list = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(modelUsers, ""));
                            if (list != null && list.Count > 0)
                            {
                                if (modelUsers.Children == null)
                                    modelUsers.Children = new BIModelCollection();
                                list.ForEach(f => { modelUsers.Children.Add(f); });
                            }

                            // Keeps the project node's expand state in line with whether it now
                            // has children.
                            if (modelUsers.Children.Count > 0)
                                modelUsers.HasChildren = true;
                            else
                                modelUsers.HasChildren = false;


                            // Replaces the selection's children with clones: only the checked
                            // results when any are checked, otherwise all of them. Each clone's
                            // Parent is then set to the selection.
                            if (list != null && list.Count() > 0)
                            {
                                model.Children.Clear();
                                if (list.Where(t => t.IsChecked).Count() > 0)
                                    await Task.Run(() =>
                                    {
                                        list.ToList().Where(t => t.IsChecked).ToList().ForEach(f =>
                                        {
                                            model.Children.Add((BIModel)f.TreeClone());
                                        });
                                    });
                                else
                                {
                                    await Task.Run(() =>
                                    {
                                        list.ForEach(f =>
                                        {
                                            model.Children.Add((BIModel)f.TreeClone());
                                        });
                                    });
                                }
                                model.Children.ToList().ForEach(f => { f.Parent = model; });
                                children = new BIModelCollection(model.Children.ToList());
                            }
                        }

                        // If nothing could be loaded, this becomes an empty list, clearing earlier
                        // targets.
                        this.TargetViewsCollection = children;
                        this.TargetWorkbook = model.Name;
                        // Records the workbook's identity, path, site and REST path so it can be
                        // serialized into the settings on save.
                        this._targetWorkbookObject = new TableauObject { Name = model.Name, WorkBookId = model.Workbook_id, Path = model.Paths, SiteId = model.SiteId, RestApiPath = model.SAP_Rest_Url, Type = model.ModelType };
                        // The first child's content URL is kept as the tag when the workbook has
                        // children.
                        if (model.Children != null && model.Children.Count > 0 && model.Children.First() != null)
                            this._targetWorkbookObject.Tag = model.Children.First().tableau_content_url;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Chooses the session check by the benchmark connection's software type and applies it to
        /// the given models. Types not listed leave the result true.
        /// </summary>
        private async Task<bool> CheckConnections(List<BIModel> biModels)
        {
            bool status = true;
            if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.OBIEE)
                status = await BIServiceContext.Instance.CheckBISession(biModels);
            else if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                status = await SAPBOServiceContext.Instance.CheckBISession(biModels);
            else if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.COGNOS)
                status = await CognosServiceContext.Instance.CheckBISession(biModels);
            else if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.TABLEAU)
                status = await TableauServiceContext.Instance.CheckBISession(biModels, false);
            else if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                status = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
            else if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                status = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);
            // OBIEE connections also get user cookies created after the check, whatever its
            // result.
            if (this.BenchmarkConnection.BI_Type.softwareType == BISoftware.OBIEE)
                await Cookie_Container.CreateUsersCookie(biModels, 10, false);
            return status;
        }
        /// <summary>
        /// Saves first, then stores the test plan back into the step under the ConstantNames key.
        /// </summary>
        private void CloseAction()
        {
            try
            {
                SaveMappingAction();
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Pairs source row i with target row i, skipping rows without a target name. It then
        /// updates the plan's second connection and settings and raises the save and add events.
        /// </summary>
        private void SaveMappingAction()
        {
            try
            {
                List<ViewsMappingModel> viewsMappingModels = new List<ViewsMappingModel>();
                string usermodel = string.Empty;
                // Source rows past the end of the target list are skipped. Extra target rows are
                // ignored.
                for (int i = 0; i < this.SourceViewsCollection.Count; i++)
                {
                    if (this.TargetViewsCollection.Count > i && !string.IsNullOrEmpty(this.TargetViewsCollection[i].Name))
                    {
                        var srcModel = (FunctionalTestCaseModel)(this.SourceViewsCollection[i]);
                        // The source object is cast to TableauObject to read its view id, so each
                        // mapped source case must hold one.
                        var srcobject = (TableauObject)srcModel.BiObject;

                        ViewsMappingModel mappingModel = new ViewsMappingModel()
                        {
                            Id = srcModel.Id,
                            SourceName = srcModel.Name,
                            SourcePath = srcModel.BiObject.Path,
                            Source_ConnectionId = srcModel.BIConnection.Id,
                            Source_Connectionuser = srcModel.BIConnection.Bi_namespace,
                            Source_ViewId = srcobject.ViewId
                        };
                        // The last mapped target sets the second user. If no row maps, User_Two
                        // becomes an empty string.
                        usermodel = this.TargetViewsCollection[i].ActualUserName;
                        mappingModel.TargetName = this.TargetViewsCollection[i].Name;
                        mappingModel.TargetPath = this.TargetViewsCollection[i].tableau_content_url;
                        mappingModel.Target_ConnectionId = this.TargetConnection.Id;
                        mappingModel.Target_Connectionuser = this.TargetConnection.Bi_namespace;
                        mappingModel.Target_ViewId = this.TargetViewsCollection[i].View_id;
                        viewsMappingModels.Add(mappingModel);
                    }
                }
                this.TestPlan.User_Two = usermodel;
                this.TestPlan.BIModelTwo = this.TargetConnection;
                this.TestPlan.Site_Name_Two = this.TargetConnection.Bi_namespace;
                try
                {
                    // Re-reads the current settings, or starts new ones when the JSON yields null,
                    // so only the mappings and target workbook are replaced.
                    var settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() }) ?? new FunctionalTestPlanSettings();
                    settings.RunViewsMapping = viewsMappingModels;
                    settings.TargetWorkbook = this._targetWorkbookObject;
                    // No binder is passed on write. TypeNameHandling.Auto writes type names where
                    // needed so the binder can resolve them on the next read.
                    this.TestPlan.Settings = JsonConvert.SerializeObject(settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                }
                catch
                {

                }
                // The events are raised even if updating the settings failed above, since that
                // block swallows errors silently.
                EventsHandler.RaiseOnSave(this.TestPlan, new CommonEventArgs());

                // Sends the built mappings and the plan id, flagged as unsaved, to "RUNMAPPING"
                // subscribers.
                var args = new CommonEventArgs() { Data = viewsMappingModels, Plan = this.TestPlan.Id, HasUnsavedData = true };
                EventsHandler.RaiseOnAdd("RUNMAPPING", args);
                this.CurrentStep.Parameters.SetParameterValue("TestPlan", this.TestPlan);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


    }

}
