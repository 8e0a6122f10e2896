/*
 * Turns the user's selected accounts into security models, optionally benchmarks them against the
 * BI server, and saves them as test cases. BenchmarkAccountsThreaded first loads the server's
 * account list once per distinct account type, choosing the service by the BI software type. It
 * then benchmarks every model in parallel, taking each account id from those lists when a match
 * exists. LoadActiveUsers builds the models, adds them to Accounts_Model_Collection, benchmarks
 * them when auto mode is on, saves them and navigates to the start step. Task_Canceller is
 * replaced on each LoadActiveUsers call and is read by the parallel loop through
 * VerifyCancellationToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Security;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Methods

        /// <summary>
        /// Runs in two phases: the account lists are loaded one type after another, and only then
        /// does the parallel benchmark loop start.
        /// </summary>
        private async Task BenchmarkAccountsThreaded(List<SecurityModel> Models, bool IsCreate)
        {
            // Counts benchmarked models for the progress log, which prints it against
            // Models.Count.
            int Count = 0;
            var AllITEMcollection = new OBIEEAccountsCollection();
            // Models without an account type are skipped here, and Distinct means each type is
            // loaded once; models typed A, A, B cause two loads.
            List<OBIEEAccountType> accountTypes = Models.Where(r => r.Account_type != null).Select(r => r.Account_type.Account_Type).Distinct().ToList();
            foreach (OBIEEAccountType accountType in accountTypes)
            {
                var a_type = accountType;
                OBIEEAccountsCollection ITEMcollection = null;
                // Each load is awaited before the next type starts, so the server calls run one at
                // a time off the calling thread.
                await Task.Run(() =>
                {
                    // If the software type matches none of the four branches, ITEMcollection stays
                    // null and that null is what gets passed to Add.
                    if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        ITEMcollection = BIServiceContext.Instance.LoadAccountsData(this.BIModel, this.Settings.TimeOut, a_type, "");
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        ITEMcollection = SAPBOServiceContext.Instance.LoadAccountsData(this.BIModel, this.Settings.TimeOut, a_type, "");
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        ITEMcollection = CognosServiceContext.Instance.LoadAccountsData(this.BIModel, this.Settings.TimeOut, a_type, "");
                    }
                    else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        ITEMcollection = TableauServiceContext.Instance.LoadAccountsData(this.BIModel, this.Settings.TimeOut, a_type, "");
                    }

                    // The loaded accounts are merged into AllITEMcollection through the
                    // application dispatcher rather than directly from the pool thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        AllITEMcollection.Add(ITEMcollection);
                    });
                });
            }

            await Task.Run(() =>
            {
                var poptions = new ParallelOptions();
                poptions.CancellationToken = Task_Canceller.Token;
                // A ParallelAccounts value of 0 is treated as 1, so the loop runs one model at a
                // time.
                poptions.MaxDegreeOfParallelism = (int)(Settings.ParallelAccounts == 0 ? 1 : Settings.ParallelAccounts);
                Parallel.ForEach(Models, poptions, (model, loopstate) =>
                {
                    // On cancellation, Break stops new iterations from starting, while models
                    // already being benchmarked run to completion.
                    if (VerifyCancellationToken())
                    {
                        loopstate.Break();
                        return;
                    }

                    ConfigurationHelper.SetCultureSettings();
                    model.BenchmarkResult = "Creating....";
                    model.BenchmarkUpdate = string.Empty;
                    // The progress text is cleared first and then set to the message stored under
                    // that code.
                    model.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                    model.BIModel = this.BIModel;
                    model.Settings = this.Settings;
                    model.IsDirty = true;
                    string accountId = string.Empty;
                    // A server account matches when both its type text and its name equal the
                    // model's, and the first match wins. A model with no type never matches, so it
                    // falls back to its own Account_ID.
                    var accessAccount = AllITEMcollection.Where(r => model.Account_type != null && r.Account_Type.ToString() == model.Account_type.Account_Type.ToString() && r.Account_Name == model.Account_Name).FirstOrDefault();
                    if (accessAccount != null)
                        accountId = accessAccount.Account_id;
                    else
                        accountId = model.Account_ID;
                    model.Benchmark(accountId);
                    Count++;
                    Logger4Net.Write(LogLevel.Info, string.Format("Benchmarked : {0}/{1} accounts", Count, Models.Count));
                });
            });
        }

        /// <summary>
        /// The method is async void, so callers cannot await it. Every failure is caught and logged
        /// inside, and both finally blocks reset the busy state.
        /// </summary>
        public async void LoadActiveUsers()
        {
            try
            {
                try
                {
                    IList<string> selectedAccountNames = Sel_Accounts_Collection.Where(IsSelectedAccount).Select(GetAccountName).ToList();
                    // With nothing selected, a message is shown and the method returns. The outer
                    // finally still clears the busy state and raises the property changes.
                    if (selectedAccountNames.Count <= 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(ShowNoAccountsSelectedMessage);
                        return;
                    }

                    this.CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIUser, this.BIModel);
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs { Data = this.Test_Plan, IsBusy = true });

                    // A fresh token source per run means a cancellation from an earlier run does
                    // not affect this one.
                    Task_Canceller = new CancellationTokenSource();

                    try
                    {
                        try
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs { Data = this.Test_Plan, IsBusy = true });

                            // The selection is taken again here using Is_selected and copied into
                            // a new collection that the models are built from.
                            var AllITEMcollection = new OBIEEAccountsCollection(Sel_Accounts_Collection.Where(r => r.Is_selected).ToList());

                            if (AllITEMcollection.Count > 0)
                            {
                                var collection = new SecurityModelCollection();
                                foreach (var acc in AllITEMcollection)
                                {
                                    SecurityModel model = new SecurityModel
                                    {
                                        Account_Name = acc.Account_Name,
                                        Account_ID = acc.Account_id,
                                        Account_CUID = acc.Account_Cuid,
                                    };
                                    // The type is looked up from the model's own type list, and it
                                    // stays null when no entry equals the account's type.
                                    model.Account_type = model.AccountTypeCollection.Where(r => r.Account_Type == acc.Account_Type).FirstOrDefault();
                                    model.BenchmarkResult = "Create";
                                    model.BenchmarkUpdate = string.Empty;
                                    model.UserCollection = TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);
                                    // The model gets the entry of its user collection that equals
                                    // this.BIModel under ==, and null if there is none.
                                    model.BIModel = model.UserCollection.Where(r => r == this.BIModel).FirstOrDefault();
                                    model.Settings = this.Settings;
                                    collection.Add(model);
                                }

                                Accounts_Model_Collection.Add(collection);

                                ConfigurationHelper.SetCultureSettings();
                                // Benchmarking happens only in auto mode; in both modes the models
                                // are saved afterwards.
                                if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                                    await BenchmarkSelectedModels(collection.ToList<SecurityModel>(), true);

                                // Saving runs on a pool thread and starts only after any
                                // benchmarking has finished.
                                await System.Threading.Tasks.Task.Run(() => SaveTestCases(collection.ToList<SecurityModel>()));
                            }

                            // Navigation and the menu change happen even when no accounts were
                            // turned into models.
                            this.CurrentStep.NavigateToName = "Start";
                            EventAggManager.Publish(this.CurrentStep,
                                                    ApplicationEventAggregator.Instance.EventAggregator);

                            this.RaiseOnMenuSelectionChanged(new CommonEventArgs { Tag = "Home", Data = this.Test_Plan });
                        }
                        catch (OperationCanceledException ex)
                        {
                            // A cancelled run is logged at debug level with the test plan name,
                            // and then the exception itself is written.
                            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", this.Test_Plan.Name));
                            Logger4Net.WriteException(ex);
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }
                    finally
                    {
                        // This inner reset covers failures after the busy state was set, and the
                        // outer finally repeats it so the early return is covered too.
                        Is_BusyModel.SetBusyIndicator(false);
                        Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
                // Raised on every exit so bound views refresh the account list and its visibility.
                this.OnPropertyChanged(() => Accounts_Model_Collection);
                this.OnPropertyChanged(() => Accounts_Visibility);
            }
        }

        #endregion Methods
    }
}
