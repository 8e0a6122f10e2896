/*
 * Computes per-run summary figures for a Power BI test case run tree and saves a test case run to
 * its repository database. The count properties flatten the whole child tree with FindItem and
 * count nodes of one model type. The list properties build one SummaryInfo per direct child (a
 * workspace entry), counting visual, report or page runs with a given final status beneath it.
 * Every getter recomputes from the current Children on each read, so the figures follow the tree
 * and nothing is cached between reads. SaveTestCase_Run serializes the model to JSON, which runs
 * these getters, and passes it with scalar fields to a stored procedure that returns the new run
 * id.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        #region SummarySection

        /// <summary>
        /// Total number of report run nodes anywhere below this model, across all workspaces and
        /// with no status filter.
        /// </summary>
        public int ReportCount
        {
            get
            {
                // The backing field is reset before counting, so a failed traversal yields 0
                // rather than the figure from an earlier read.
                _ReportCount = 0;
                try
                {
                    _ReportCount = this.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIReportRun)).Count();
                }
                catch (Exception ex) { };
                return _ReportCount;
            }
            // The setter ignores its value, so the count always comes from the tree; a value
            // assigned here, or read back from JSON, is dropped.
            set
            {

            }
        }

        public int PageCount
        {
            get
            {
                _PageCount = 0;
                try
                {
                    // Counts pages at any depth across all workspaces, with no GroupId filter,
                    // so this total can exceed the sum of the per-workspace page lists.
                    _PageCount = this.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIPageRun)).Count();
                }
                catch (Exception ex) { };
                return _PageCount;
            }
            set
            {

            }
        }

        /// <summary>
        /// Total visual run nodes at any depth, counted the same way as ReportCount and with the
        /// same fallback to 0 on any exception.
        /// </summary>
        public int VisualCount
        {
            get
            {
                _VisualCount = 0;
                try
                {
                    _VisualCount = this.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIVisualRun)).Count();
                }
                catch (Exception ex) { };
                return _VisualCount;
            }
            set
            {

            }
        }

        /// <summary>
        /// JsonIgnore keeps this list out of the JSON that SaveTestCase_Run stores.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> VisualFailList
        {
            get
            {
                // A new collection is built on every read, so callers get a snapshot; changing the
                // returned collection does not affect later reads.
                _VisualFailList = new ObservableCollection<SummaryInfo>();
                try
                {
                    // Per-workspace lists are only filled on a test case run node; on any other
                    // model type the result is an empty collection.
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            // Counts failed visual runs in the workspace's subtree whose GroupId
                            // matches the workspace's GroupId, so a visual filed under a different
                            // group is left out of this workspace's figure.
                            int count = model.Children.FindItem(p => p.Children)
                                .Where(p => p.ModelType.Equals(BIModelType.PBIVisualRun) && p.final_runStatus.Equals(RunStatus.Failed) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _VisualFailList.Add(summaryInfo);
                        }
                        return _VisualFailList;
                    }
                }
                catch { }
                // If an exception occurs partway through the loop, the workspaces already added
                // are still returned, so the list can be shorter than Children.
                return _VisualFailList;
            }
            // Assigning raises change notification, but the next read rebuilds the list from the
            // tree and does not return the assigned collection.
            set
            {
                _VisualFailList = value;
                OnPropertyChanged(() => VisualFailList);
            }
        }

        /// <summary>
        /// Counts visuals whose final status is Passed only; visuals in Warning are not counted
        /// here, unlike the report success list.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> VisualSuccessList
        {
            get
            {
                _VisualSuccessList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            int count = model.Children.FindItem(p => p.Children)
                                .Where(p => p.ModelType.Equals(BIModelType.PBIVisualRun) && p.final_runStatus.Equals(RunStatus.Passed) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _VisualSuccessList.Add(summaryInfo);
                        }
                        return _VisualSuccessList;
                    }
                }
                catch { }
                return _VisualSuccessList;
            }
            set
            {
                _VisualSuccessList = value;
                OnPropertyChanged(() => VisualSuccessList);
            }
        }

        /// <summary>
        /// Same per-workspace pass as VisualFailList, selecting visual runs whose final status is
        /// Running.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> VisualRunningList
        {
            get
            {
                _VisualRunningList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            int count = model.Children.FindItem(p => p.Children)
                                .Where(p => p.ModelType.Equals(BIModelType.PBIVisualRun) && p.final_runStatus.Equals(RunStatus.Running) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _VisualRunningList.Add(summaryInfo);
                        }
                        return _VisualRunningList;
                    }
                }
                catch { }
                return _VisualRunningList;
            }
            set
            {
                _VisualRunningList = value;
                OnPropertyChanged(() => VisualRunningList);
            }
        }

        /// <summary>
        /// Same per-workspace pass, selecting visual runs whose final status is QUEUED.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> VisualQueuedList
        {
            get
            {
                _VisualQueuedList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            int count = model.Children.FindItem(p => p.Children)
                                .Where(p => p.ModelType.Equals(BIModelType.PBIVisualRun) && p.final_runStatus.Equals(RunStatus.QUEUED) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _VisualQueuedList.Add(summaryInfo);
                        }
                        return _VisualQueuedList;
                    }
                }
                catch { }
                return _VisualQueuedList;
            }
            set
            {
                _VisualQueuedList = value;
                OnPropertyChanged(() => VisualQueuedList);
            }
        }

        /// <summary>
        /// Unlike the other lists this one has no JsonIgnore, so it is written into the stored
        /// JSON, and its getter runs during serialization.
        /// </summary>
        public ObservableCollection<SummaryInfo> ReportFailList
        {

            get
            {
                _ReportFailList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var isol in this.Children)
                        {
                            // Only direct children of the workspace are examined, with no GroupId
                            // check, so report runs nested deeper in the tree are not counted here
                            // although ReportCount includes them.
                            int count = isol.Children
                                .Where(p => p.ModelType.Equals(BIModelType.PBIReportRun) && p.final_runStatus.Equals(RunStatus.Failed)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = isol.Model.Name;
                            summaryInfo.Value = count;
                            _ReportFailList.Add(summaryInfo);
                        }
                        return _ReportFailList;
                    }
                }
                catch { }
                return _ReportFailList;
            }
            set
            {
                _ReportFailList = value;
                OnPropertyChanged(() => ReportFailList);
            }
        }

        /// <summary>
        /// Success here covers both Passed and Warning; for example, a workspace with reports that
        /// are Failed, Warning and Passed gives Value 1 in ReportFailList and Value 2 here.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> ReportSuccessList
        {

            get
            {
                _ReportSuccessList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var isol in this.Children)
                        {
                            int count = isol.Children
                                .Where(p => p.ModelType.Equals(BIModelType.PBIReportRun) && (p.final_runStatus.Equals(RunStatus.Passed) 
                                || p.final_runStatus.Equals(RunStatus.Warning))).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = isol.Model.Name;
                            summaryInfo.Value = count;
                            _ReportSuccessList.Add(summaryInfo);
                        }
                        return _ReportSuccessList;
                    }
                }
                catch { }
                return _ReportSuccessList;
            }
            set
            {
                _ReportSuccessList = value;
                OnPropertyChanged(() => ReportSuccessList);
            }
        }

        /// <summary>
        /// Counts direct report children whose final status is Running, one entry per workspace.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> ReportRunningList
        {

            get
            {
                _ReportRunningList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var isol in this.Children)
                        {
                            int count = isol.Children
                                .Where(p => p.ModelType.Equals(BIModelType.PBIReportRun) && p.final_runStatus.Equals(RunStatus.Running)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = isol.Model.Name;
                            summaryInfo.Value = count;
                            _ReportRunningList.Add(summaryInfo);
                        }
                        return _ReportRunningList;
                    }
                }
                catch { }
                return _ReportRunningList;
            }
            set
            {
                _ReportRunningList = value;
                OnPropertyChanged(() => ReportRunningList);
            }
        }

        /// <summary>
        /// Counts direct report children whose final status is QUEUED, one entry per workspace.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> ReportQueuedList
        {

            get
            {
                _ReportQueuedList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var isol in this.Children)
                        {
                            int count = isol.Children
                                .Where(p => p.ModelType.Equals(BIModelType.PBIReportRun) && p.final_runStatus.Equals(RunStatus.QUEUED)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = isol.Model.Name;
                            summaryInfo.Value = count;
                            _ReportQueuedList.Add(summaryInfo);
                        }
                        return _ReportQueuedList;
                    }
                }
                catch { }
                return _ReportQueuedList;
            }
            set
            {
                _ReportQueuedList = value;
                OnPropertyChanged(() => ReportQueuedList);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> PageFailList
        {
            get
            {
                _PageFailList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            // Page counts walk the whole workspace subtree with FindItem, as the
                            // visual counts do, so pages nested below reports are found.
                            int count = model.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIPageRun) && p.final_runStatus.Equals(RunStatus.Failed) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _PageFailList.Add(summaryInfo);
                        }
                        return _PageFailList;
                    }
                }
                catch { }
                return _PageFailList;
            }
            set
            {
                _PageFailList = value;
                OnPropertyChanged(() => PageFailList);
            }
        }

        /// <summary>
        /// Counts pages whose final status is Passed only, using the same subtree walk and GroupId
        /// match as PageFailList.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> PageSuccessList
        {
            get
            {
                _PageSuccessList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            int count = model.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIPageRun) && p.final_runStatus.Equals(RunStatus.Passed) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _PageSuccessList.Add(summaryInfo);
                        }
                        return _PageSuccessList;
                    }
                }
                catch { }
                return _PageSuccessList;
            }
            set
            {
                _PageSuccessList = value;
                OnPropertyChanged(() => PageSuccessList);
            }
        }

        /// <summary>
        /// Counts pages whose final status is Running, per workspace, with the same subtree walk
        /// and GroupId match.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ObservableCollection<SummaryInfo> PageRunningList
        {
            get
            {
                _PageRunningList = new ObservableCollection<SummaryInfo>();
                try
                {
                    if (this.ModelType.Equals(BIModelType.BITestCaseRun))
                    {
                        foreach (var model in this.Children)
                        {
                            int count = model.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.PBIPageRun) && p.final_runStatus.Equals(RunStatus.Running) && p.Model.GroupId.Equals(model.Model.GroupId)).Count();
                            SummaryInfo summaryInfo = new SummaryInfo();
                            summaryInfo.WorkSpaceName = model.Model.Name;
                            summaryInfo.Value = count;
                            _PageRunningList.Add(summaryInfo);
                        }
                        return _PageRunningList;
                    }
                }
                catch { }
                return _PageRunningList;
            }
            set
            {
                _PageRunningList = value;
                OnPropertyChanged(() => PageRunningList);
            }
        }

        #endregion

        /// <summary>
        /// Writes one test case run row through the INSERT_POWERBI_TESTCASE_RUN procedure and
        /// stores the returned run id on tcModel. Any failure is logged and swallowed, so the
        /// caller only sees that Tc_RunId was not updated.
        /// </summary>
        public static void SaveTestCase_Run(PBITestCaseBaseRunModel tcModel, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                // Culture settings are applied before any values are converted for the database
                // call.
                ConfigurationHelper.SetCultureSettings();
                // The repository is registered first and then looked up by its Display_name, so
                // the lookup only succeeds if registration keys it by that name; a missing key
                // throws and ends up in the log.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];

                using (var command = DB.CreateProcedure(database, "INSERT_POWERBI_TESTCASE_RUN"))
                {
                    command.SetParameter("V_TP_ID", testPlan.Id);
                    command.SetParameter("V_TP_NAME", testPlan.Name);
                    // Test_CaseId is held as a string and parsed here; a non-numeric value throws
                    // before the procedure runs, so nothing is inserted.
                    command.SetParameter("V_TC_ID", int.Parse(tcModel.Model.Test_CaseId));
                    command.SetParameter("V_TP_RUN_ID", tcModel.TestplanRunId);
                    command.SetParameter("V_BI_CONN_ID", tcModel.Model.BIModel.Id);
                    command.SetParameter("V_BI_USER", tcModel.Model.BIModel.ActualUserName);
                    // The run status enum is sent as its integer value, while ModelType below is
                    // sent as its name string.
                    command.SetParameter("V_RUN_STATUS", (int)tcModel.RunStatus);
                    command.SetParameter("V_NAME", tcModel.Name);
                    command.SetParameter("V_START_TIME", tcModel.StartTime);
                    command.SetParameter("V_END_TIME", tcModel.EndTime);
                    command.SetParameter("V_PARENT_RUN_ID", tcModel.Parent_RunId.ToString());
                    command.SetParameter("V_MODELTYPE", tcModel.ModelType.ToString());

                    // Serializing the whole model calls every getter that is not JsonIgnore,
                    // including the count properties, so the tree is walked during the save.
                    // TypeNameHandling.Auto adds type names wherever a runtime type differs from
                    // the declared type, so derived child models can be read back as their own
                    // types.
                    var json_serialiser = JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    });

                    command.SetParameter("V_TCJSON", json_serialiser);
                    // The JSON was built before this call, so the stored JSON does not contain the
                    // Tc_RunId assigned from the output parameter below.
                    command.ExecuteNonQuery();
                    // V_TC_RUN_ID is an output parameter filled by the procedure; it is stored as
                    // a string on the model for later use by the caller.
                    tcModel.Tc_RunId = (command.GetParameterValue("V_TC_RUN_ID")).ToString();
                    // If an exception occurs before this point, the using block still disposes the
                    // command.
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so a failed save leaves tcModel
                // unchanged apart from values already set.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
