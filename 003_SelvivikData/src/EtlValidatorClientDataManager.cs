/*
 * Loads ETL validation data for a client. It checks login credentials and records the user id,
 * server URL and container on the shared ETLDBModel. It then reads test suites, folders, test
 * cases, components and workschema connections from EtlDBManager result tables and turns the rows
 * into model objects. LoadETLTestCaseTreeCollection joins these into a suite → folder → test case
 * tree, with components hung under each test case. WaitForTestCaseRunCompletion blocks its caller
 * while a timer polls the run status. It shares the connection, run model, wait handle and timer
 * with the polling handler through instance fields, so a second call on the same instance replaces
 * what the first call was tracking.
 */
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Entities.EtlEntities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    public class EtlValidatorClientDataManager
    {

        /// <summary>
        /// Blocks WaitForTestCaseRunCompletion until the timer handler sets it, which happens once
        /// the run reports completion or a status query throws.
        /// </summary>
        AutoResetEvent waitHandle = null;

        /// <summary>
        /// Connection used by the timer handler for its status queries; set at the start of each
        /// WaitForTestCaseRunCompletion call.
        /// </summary>
        ETLDBModel EtlConnectionModel;

        /// <summary>
        /// Run being polled; the handler writes completion and message into this same object, so
        /// the caller sees the updates through its own reference.
        /// </summary>
        ETLTestCaseRunModel tcRunModel;

        /// <summary>
        /// Polling timer; StopTimer closes it but leaves the field set, so InitializeTimer sees it
        /// disabled and creates a fresh one next time.
        /// </summary>
        System.Timers.Timer _runRefreshTimer = null;

        /// <summary>
        /// Treats any returned row as a valid login and copies the first row's USER_ID, and ETL_URL
        /// when that column exists, onto etlModel, then the first container's CONTAINER_ID. Callers
        /// read IsValid from the result, and Message is also set on failure. GetWorkschemas queries
        /// by the ClientUserId filled in here, so this runs first.
        /// </summary>
        public static ParametersCollection ValidateLoginCredentials(ETLDBModel etlModel)
        {
            ParametersCollection resultOutput = new ParametersCollection();

            try
            {
                DataTable userDetailsResult = EtlDBManager.ValidateUserLogin(etlModel);

                if (userDetailsResult != null && userDetailsResult.Rows.Count > 0)
                {
                    resultOutput.SetParameterValue("IsValid", true);
                    int userId = TypeHelper.ToInt(userDetailsResult.Rows[0]["USER_ID"].ToString());
                    etlModel.ClientUserId = userId;


                    // ServerWsdl is only overwritten when the result has an ETL_URL column;
                    // otherwise whatever value the model already held stays.
                    if (userDetailsResult.Columns.Contains("ETL_URL"))
                    {
                        etlModel.ServerWsdl = userDetailsResult.Rows[0]["ETL_URL"].ToString();
                    }

                    // With no container rows, ContainerId keeps its previous value.
                    DataTable dtConatiners = EtlDBManager.GetContainers(etlModel, userId);
                    if (dtConatiners != null && dtConatiners.Rows.Count > 0)
                    {
                        etlModel.ContainerId = TypeHelper.ToInt(dtConatiners.Rows[0]["CONTAINER_ID"].ToString());
                    }
                }
                else
                {
                    resultOutput.SetParameterValue("IsValid", false);
                    resultOutput.SetParameterValue("Message", "Invalid User name or password.");
                }
            }
            catch
            {
                // Exceptions from the database calls reach the caller unchanged; by then etlModel
                // may already hold the new user id.
                throw;
            }
            return resultOutput;
        }


        /// <summary>
        /// Get All TCs and TestFolder and TestSuites 
        /// </summary>
        public DataTable GetTestSuiteAndTestFolders(ETLDBModel connectionModel)
        {
            // Passes 0 as the single input; the returned table holds both suites (PARENT_SA_ID 0)
            // and folders, which LoadETLTestCaseTreeCollection separates.
            DataTable resultTestCases = EtlDBManager.ExecuteSingleInput(connectionModel, 0, SP_SelectSingleInput.GET_TEST_SUITES_AND_FOLDERS);
            return resultTestCases;

        }



        /// <summary>
        /// Get Test Case Component Details from TC_COMPONENT_DETAILS
        /// </summary>
        public DataTable GetTestCaseComponentsListDetails(ETLDBModel connectionModel, int testCaseId)
        {
            DataTable dt = EtlDBManager.ExecuteSingleInput(connectionModel, testCaseId, SP_SelectSingleInput.GET_COMPONENTS_DETAILS_BY_TC_ID);

            return dt;
        }


        /// <summary>
        /// Get Test Case Component List By Container
        ///  from TC_COMPONENTS
        /// </summary>
        public DataTable GetTestCaseComponentsList(ETLDBModel connectionModel, int testCaseId)
        {
            DataTable dt = EtlDBManager.ExecuteSingleInput(connectionModel, testCaseId, SP_SelectSingleInput.GET_COMPONENTS_BY_TC_ID);

            return dt;
        }


        /// <summary>
        /// Appends one component child per detail row to testCase.Children, with ParentId set to
        /// the test case id. The list is added to, not replaced, so calling this twice for the same
        /// model lists each component twice; a null or empty result adds nothing. int.Parse on
        /// TC_C_ID throws on a non-numeric value.
        /// </summary>
        public void LoadEtlComponents(ETLDBModel connection, ETLTestCaseModel testCase)
        {
            List<IETLTestCaseModel> tcChildren = new List<IETLTestCaseModel>();

            DataTable componentsRst = GetTestCaseComponentsListDetails(connection, testCase.Id);
            if (componentsRst != null && componentsRst.Rows.Count > 0)
            {
                foreach (DataRow row in componentsRst.Rows)
                {
                    ETLTestCaseComponentModel compet = new ETLTestCaseComponentModel
                    {
                        Name = row["NAME"].ToString(),
                        Id = int.Parse(row["TC_C_ID"].ToString()),
                        ComponentTableName = row["C_TABLE_NAME"].ToString(),
                        ParentId = testCase.Id,
                    };
                    tcChildren.Add(compet);
                }
            }

            testCase.Children.AddRange(tcChildren);
        }

        public DataTable GetWorkschemas(ETLDBModel connectionModel)
        {
            // The single input is ClientUserId, which ValidateLoginCredentials fills in; before
            // that it holds whatever the model started with.
            DataTable dt = EtlDBManager.ExecuteSingleInput(connectionModel, connectionModel.ClientUserId, SP_SelectSingleInput.GET_ALL_WORKSCHEMA_CONNECTIONS);
            return dt;
        }

        /// <summary>
        /// Maps each workschema row to a DBModel, including its stored login and password. Any
        /// exception is logged and the list built so far is returned, so a bad row drops itself and
        /// every later row instead of failing the call.
        /// </summary>
        public async Task<List<DBModel>> GetWorkschemasList(ETLDBModel connectionModel)
        {
            var repoList = new List<DBModel>();

            try
            {
                var dtSchemas = GetWorkschemas(connectionModel);
                if (dtSchemas != null && dtSchemas.Rows.Count > 0)
                {
                    foreach (DataRow row in dtSchemas.Rows)
                    {
                        var connection = new DBModel()
                        {
                            Id = int.Parse(row["CONN_ID"].ToString()),
                            Name = row["CONN_NAME"].ToString(),
                            UserName = row["LOGIN"].ToString(),
                            Password = row["PASSWORD"].ToString(),
                            Host = row["HOST_NAME"].ToString(),
                            Port = TypeHelper.ToInt(row["PORT_NUMBER"].ToString()),
                            Database = row["SID_SERVICE_SCHEMA"].ToString(),
                        };

                        // DB_TYPE 12 selects ORACLE_SERVICE; any other value selects ORACLE_SID.
                        var dbtype = TypeHelper.ToInt(row["DB_TYPE"].ToString());
                        connection.DBType_Connection = (dbtype == 12) ? SupportedDBType_Connection.ORACLE_SERVICE : SupportedDBType_Connection.ORACLE_SID;

                        repoList.Add(connection);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return repoList;
        }

        /// <summary>
        /// Same mapping and error handling as GetWorkschemasList, returned directly instead of as a
        /// task.
        /// </summary>
        public List<DBModel> GetWorkschemasListR(ETLDBModel connectionModel)
        {
            var repoList = new List<DBModel>();

            try
            {
                var dtSchemas = GetWorkschemas(connectionModel);
                if (dtSchemas != null && dtSchemas.Rows.Count > 0)
                {
                    foreach (DataRow row in dtSchemas.Rows)
                    {
                        var connection = new DBModel()
                        {
                            Id = int.Parse(row["CONN_ID"].ToString()),
                            Name = row["CONN_NAME"].ToString(),
                            UserName = row["LOGIN"].ToString(),
                            Password = row["PASSWORD"].ToString(),
                            Host = row["HOST_NAME"].ToString(),
                            Port = TypeHelper.ToInt(row["PORT_NUMBER"].ToString()),
                            Database = row["SID_SERVICE_SCHEMA"].ToString(),
                        };

                        var dbtype = TypeHelper.ToInt(row["DB_TYPE"].ToString());
                        connection.DBType_Connection = (dbtype == 12) ? SupportedDBType_Connection.ORACLE_SERVICE : SupportedDBType_Connection.ORACLE_SID;

                        repoList.Add(connection);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return repoList;
        }


        /// <summary>
        /// Reads all component test cases (input 0) and, by default, loads each one's components
        /// with one further query per test case. ParentId is the SA_ID of the folder that
        /// LoadETLTestCaseTreeCollection later matches it to. An exception is logged and the
        /// collection built so far is returned.
        /// </summary>
        public async Task<ObservableCollection<ETLTestCaseModel>> GetAllComponentTestCases(ETLDBModel etlConnection, bool getTestCaseComponents = true)
        {
            ObservableCollection<ETLTestCaseModel> componentTestCases = new ObservableCollection<ETLTestCaseModel>();

            try
            {
                DataTable dtComponentTestCases = EtlDBManager.GetAllComponentTestCases(etlConnection, 0);
                if (dtComponentTestCases != null && dtComponentTestCases.Rows.Count > 0)
                {
                    foreach (DataRow row in dtComponentTestCases.Rows)
                    {
                        ETLTestCaseModel etlModel = new ETLTestCaseModel()
                        {
                            Id = int.Parse(row["TC_ID"].ToString()),
                            Name = row["NAME"].ToString(),
                            ModelType = EtlModelType.TestCaseComponent,
                            ParentId = int.Parse(row["SA_ID"].ToString()),
                            WorkschemaConnectionId = TypeHelper.ToInt(row["WS_ID"].ToString())
                        };
                        // Only "Y" in either case marks a test case verified; a DBNull value reads
                        // as an empty string and counts as not verified.
                        etlModel.IsVerified = (row["VERIFY_STATUS"].ToString().ToUpper() == "Y");


                        if (getTestCaseComponents)
                        {
                            LoadEtlComponents(etlConnection, etlModel);
                        }

                        componentTestCases.Add(etlModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return componentTestCases;
        }

        /// <summary>
        /// Same as GetAllComponentTestCases but limited to testCaseIds, and ModelType is left at
        /// the model's default instead of TestCaseComponent.
        /// </summary>
        public async Task<ObservableCollection<ETLTestCaseModel>> GetFilteredComponentTestCases(ETLDBModel etlConnection, string[] testCaseIds, bool includeTestCaseComponents = true)
        {
            ObservableCollection<ETLTestCaseModel> componentTestCases = new ObservableCollection<ETLTestCaseModel>();

            try
            {
                DataTable dtComponentTestCases = EtlDBManager.GetFilteredComponentTestCases(etlConnection, testCaseIds);
                if (dtComponentTestCases != null && dtComponentTestCases.Rows.Count > 0)
                {
                    foreach (DataRow row in dtComponentTestCases.Rows)
                    {
                        ETLTestCaseModel etlModel = new ETLTestCaseModel()
                        {
                            Id = int.Parse(row["TC_ID"].ToString()),
                            Name = row["NAME"].ToString(),
                            ParentId = int.Parse(row["SA_ID"].ToString()),
                            WorkschemaConnectionId = TypeHelper.ToInt(row["WS_ID"].ToString())
                        };
                        etlModel.IsVerified = (row["VERIFY_STATUS"].ToString().ToUpper() == "Y");


                        if (includeTestCaseComponents)
                        {
                            LoadEtlComponents(etlConnection, etlModel);
                        }

                        componentTestCases.Add(etlModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return componentTestCases;
        }


        /// <summary>
        /// Builds the same collection as GetFilteredComponentTestCases without a task wrapper.
        /// </summary>
        public ObservableCollection<ETLTestCaseModel> GetFilteredComponentTestCasesR(ETLDBModel etlConnection, string[] testCaseIds, bool includeTestCaseComponents = true)
        {
            ObservableCollection<ETLTestCaseModel> componentTestCases = new ObservableCollection<ETLTestCaseModel>();

            try
            {
                DataTable dtComponentTestCases = EtlDBManager.GetFilteredComponentTestCases(etlConnection, testCaseIds);
                if (dtComponentTestCases != null && dtComponentTestCases.Rows.Count > 0)
                {
                    foreach (DataRow row in dtComponentTestCases.Rows)
                    {
                        ETLTestCaseModel etlModel = new ETLTestCaseModel()
                        {
                            Id = int.Parse(row["TC_ID"].ToString()),
                            Name = row["NAME"].ToString(),
                            ParentId = int.Parse(row["SA_ID"].ToString()),
                            WorkschemaConnectionId = TypeHelper.ToInt(row["WS_ID"].ToString())
                        };
                        etlModel.IsVerified = (row["VERIFY_STATUS"].ToString().ToUpper() == "Y");


                        if (includeTestCaseComponents)
                        {
                            LoadEtlComponents(etlConnection, etlModel);
                        }

                        componentTestCases.Add(etlModel);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            return componentTestCases;
        }




        /// <summary>
        /// Builds the tree from one suites-and-folders table. Rows with PARENT_SA_ID 0 become
        /// TestArea nodes, rows whose parent is such an area become TestFolder nodes, and each
        /// folder receives the test cases whose ParentId equals its Id. Test cases are fetched once
        /// up front, with components, and filtered in memory per folder. Rows nested below folders,
        /// and test cases whose SA_ID is a suite or a deeper row, are not placed in the tree.
        /// Exceptions are logged and the partly built collection is returned.
        /// </summary>
        public async Task<ObservableCollection<IETLTestCaseModel>> LoadETLTestCaseTreeCollection(ETLDBModel etlRespository)
        {
            Logger4Net.Write(LogLevel.Trace, "Method Entry: " + MethodBase.GetCurrentMethod().Name);

            ObservableCollection<IETLTestCaseModel> collection = new ObservableCollection<IETLTestCaseModel>();
            try
            {
                DataTable dtTestSuitesAndFolders = GetTestSuiteAndTestFolders(etlRespository);

                ObservableCollection<ETLTestCaseModel> allComponetPreDataTestCases = await GetAllComponentTestCases(etlRespository);

                if (dtTestSuitesAndFolders != null)
                {
                    DataRow[] testSuiteRows = dtTestSuitesAndFolders.Select("PARENT_SA_ID=0");

                    if (testSuiteRows != null)
                    {
                        foreach (DataRow row in testSuiteRows)
                        {
                            ETLTestCaseModel tsData = new ETLTestCaseModel
                            {
                                Id = int.Parse(row["SA_ID"].ToString()),
                                Name = row["NAME"].ToString(),
                                ModelType = EtlModelType.TestArea,
                                ParentId = 0
                            };


                            // For suite 5 the filter is parent_sa_id ='5'; the long.Parse of the
                            // id's text only rewrites the same number.
                            DataRow[] testFolderRows = dtTestSuitesAndFolders.Select("parent_sa_id ='" + long.Parse(tsData.Id.ToString()) + "'");
                            foreach (DataRow iTestFRow in testFolderRows)
                            {
                                ETLTestCaseModel tfData = new ETLTestCaseModel
                                {
                                    Id = int.Parse(iTestFRow["SA_ID"].ToString()),
                                    Name = iTestFRow["NAME"].ToString(),
                                    ModelType = EtlModelType.TestFolder,
                                    ParentId = tsData.Id,
                                    Parent = tsData
                                };

                                // Each folder scans the whole test case list, so the work grows
                                // with folders times test cases.
                                List<ETLTestCaseModel> testCasesByFolder = (from ds in allComponetPreDataTestCases
                                                                            where (ds.ParentId == tfData.Id)
                                                                            select ds).ToList();

                                tfData.Children.AddRange(testCasesByFolder);

                                tsData.Children.Add(tfData);
                            }

                            collection.Add(tsData);

                        }

                    }
                }

            }
            catch (Exception xe)
            {
                Logger4Net.WriteException(xe);

            }
            finally
            {
                Logger4Net.Write(LogLevel.Trace, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            }

            return collection;

        }


        #region Test Case Tree Methods

        /// <summary>
        /// Blocks the calling thread until the run reports IS_COMPLETED = Y. It stores the
        /// connection and run model in fields for the timer handler and checks once. If the run is
        /// not done, it starts polling and waits on waitHandle with no timeout. The handler updates
        /// only completion and message, so after waking, a final query also refreshes Status. A
        /// failed query in the handler also ends the wait, leaving IsRunCompleted false.
        /// </summary>
        public void WaitForTestCaseRunCompletion(ETLDBModel etlConnection, ETLTestCaseRunModel etlRunModel, bool initializeTimer = true)
        {
            var status = string.Empty;

            try
            {
                this.EtlConnectionModel = etlConnection;
                this.tcRunModel = etlRunModel;

                // A new unsignalled handle on each call, so a Set left over from an earlier run
                // cannot release this wait.
                waitHandle = new AutoResetEvent(false);

                DataTable dt = EtlDBManager.GetTestCaseRun(etlConnection, etlRunModel.Id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    tcRunModel.IsRunCompleted = (dt.Rows[0]["IS_COMPLETED"].ToString() == "Y");
                    tcRunModel.StatusMessage = dt.Rows[0]["MESSAGE"].ToString();
                    // Status is stored upper-cased, so callers compare against upper-case values.
                    tcRunModel.Status = dt.Rows[0]["STATUS"].ToString().ToUpper();
                }

                if (tcRunModel.IsRunCompleted)
                {
                    // Already finished, so there is nothing to wait for; this also stops a timer
                    // left over from an earlier call.
                    StopTimer();
                }
                else
                {
                    InitializeTimer();
                    waitHandle.WaitOne();

                    dt = EtlDBManager.GetTestCaseRun(etlConnection, etlRunModel.Id);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        tcRunModel.IsRunCompleted = (dt.Rows[0]["IS_COMPLETED"].ToString() == "Y");
                        tcRunModel.StatusMessage = dt.Rows[0]["MESSAGE"].ToString();
                        tcRunModel.Status = dt.Rows[0]["STATUS"].ToString().ToUpper();

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the first query or the final refresh are logged and swallowed; the
                // caller reads the outcome from etlRunModel.
                Logger4Net.WriteException(ex);
            }

        }


        /// <summary>
        /// Returns without change when a timer is already running, so repeated calls do not stack
        /// handlers; otherwise it starts a new timer whose first tick comes after 10 seconds.
        /// </summary>
        private void InitializeTimer()
        {
            if (_runRefreshTimer != null && _runRefreshTimer.Enabled)
            {
                return;
            }
            _runRefreshTimer = new System.Timers.Timer(10000);
            _runRefreshTimer.Elapsed += new ElapsedEventHandler(_runRefreshTimer_Elapsed);
            _runRefreshTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each tick first lengthens the interval by 2 seconds while
        /// it is under 30 seconds: 10, 12, … 28, then 30 seconds, where it stays. Setting Interval
        /// on a running System.Timers.Timer restarts its count.
        /// </summary>
        private void _runRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_runRefreshTimer.Interval < 30000)
            {
                _runRefreshTimer.Interval = _runRefreshTimer.Interval + 2000;
            }

            try
            {
                // Uses the fields set by WaitForTestCaseRunCompletion; the run model is the
                // caller's object, so the waiting method sees these updates.
                DataTable dt = EtlDBManager.GetTestCaseRun(this.EtlConnectionModel, tcRunModel.Id);

                if (dt != null && dt.Rows.Count > 0)
                {
                    tcRunModel.IsRunCompleted = (dt.Rows[0]["IS_COMPLETED"].ToString() == "Y");
                    tcRunModel.StatusMessage = dt.Rows[0]["MESSAGE"].ToString();
                }
            }
            catch (Exception ex)
            {
                // A failing query ends polling and releases the waiting thread, which then runs
                // the query once more itself.
                Logger4Net.WriteException(ex);
                StopTimer();

                if (this.waitHandle != null)
                    this.waitHandle.Set();
                return;
            }

            if (tcRunModel.IsRunCompleted)
            {
                StopTimer();

                if (this.waitHandle != null)
                    this.waitHandle.Set(); // signal that the worker thread is done 
            }
        }

        /// <summary>
        /// Removing a new delegate for the same method and instance detaches the handler, because
        /// delegates compare by target and method. The field keeps the closed timer; its Enabled is
        /// false, which lets InitializeTimer replace it.
        /// </summary>
        private void StopTimer()
        {
            if (_runRefreshTimer != null)
            {
                _runRefreshTimer.Elapsed -= new ElapsedEventHandler(_runRefreshTimer_Elapsed);
                _runRefreshTimer.Stop();
                _runRefreshTimer.Close();
            }
        }

        #endregion


    }
}
