/*
 * Checks the BI session for one chosen account and, if it passes, searches users for each selected
 * account type and hands them to a background save; it also deletes selected accounts after
 * confirmation. Both entry points set the busy indicator and raise a busy-cursor event with IsBusy
 * true before doing work. Check picks the session checker from BIModel.BI_Type.softwareType and
 * clears the busy state itself only when the check fails. DoSave runs only when the busy flag is
 * clear, removes each account from Accounts_Model_Collection through the dispatcher and drops it
 * from the database in parallel.
 */
using Selvivik.CommonControls.Model.Security;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The item must be a SecurityModel, since the cast throws otherwise; it is wrapped in a
        /// one-element list so GetDistinctBIUsers can take it.
        /// </summary>
        private async void Check(object item)
        {
            Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
            {
                Data = Test_Plan,
                IsBusy = true
            });
            var browsingModels = new List<SecurityModel>();
            browsingModels.Add((SecurityModel)item);
            var bi_users = GetDistinctBIUsers(browsingModels);
            // Starts true, so a software type that matches none of the branches below skips the
            // session check and goes straight on to the search and save.
            var isChecked = true;
            if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
                isChecked = await BIServiceContext.Instance.CheckBISession(bi_users);
            else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                    isChecked = await SAPBOServiceContext.Instance.CheckBISession(bi_users); 
            else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)  // for cognos
                isChecked = await CognosServiceContext.Instance.CheckBISession(bi_users);
            else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.TABLEAU)
                isChecked = await TableauServiceContext.Instance.CheckBISession(bi_users, false);
            else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BI_PUBLISHER)
                isChecked = await BIPublisherServiceContext.Instance.CheckBISession(bi_users);
            else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MICROSTRATEGY)
                isChecked = await MicroStrategyServiceContext.Instance.CheckBISession(bi_users);
            if (isChecked)
            {
                // Of all the types, only OBIEE creates user cookies here, using Settings.TimeOut;
                // the BUSINESS_OBJECTS branch does nothing.
                if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.OBIEE)
                    await Selvivik.Entities.Cookie_Container.CreateUsersCookie(bi_users, Settings.TimeOut, false);
                else if (BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                { 
                }

                var selectedItems = Accounts_Model_Collection.Where(b => b.IsSelected).ToList();
                // Yields one entry per distinct type among the selected rows: three selected rows
                // typed A, A and B lead to two searches, A and then B.
                var account_type = selectedItems.Select(r => r.Account_type.Account_Type).Distinct().ToList();
                var AllITEMcollection = new OBIEEAccountsCollection();
                foreach (OBIEEAccountType a_type in account_type)
                {
                    // Each search runs on the thread pool but is awaited before the next one
                    // starts, so only one search at a time fills the shared collection.
                    await Task.Run(() => Search_User((SecurityModel)item, a_type, AllITEMcollection));
                }
                // Check returns without waiting for this thread and leaves the busy state set on
                // this path; a background thread does not keep the process alive at exit.
                var global_thread = new Thread(() => save_data(AllITEMcollection)) { IsBackground = true };
                global_thread.Start();
            }
            else
            {
                // A failed session check stops here, clearing the indicator and the busy cursor,
                // and nothing is searched or saved.
                Is_BusyModel.SetBusyIndicator(false);
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
        }

        public async void DoSave()
        {
            // When an activity is already running, the method skips to the warning at the end
            // instead.
            if (!Is_BusyModel.IsBusy)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = true
                });
                try
                {
                    var selectedModels = Accounts_Model_Collection.Where(b => b.IsSelected == true).ToList();
                    // With nothing selected, the view is closed on the UI thread; the finally
                    // block below still clears the indicator.
                    if (selectedModels == null || selectedModels.Count == 0)
                    {
                        Application.Current.Dispatcher.Invoke((Action)delegate
                        {
                            CloseView(null);
                        });

                        Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                        {
                            Data = Test_Plan,
                            IsBusy = false
                        });
                    }

                    else
                    {
                        var isConfirmed = false;
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // The text for message code 0xBIV029 is shown as the confirmation
                            // question and also logged at Info level.
                            isConfirmed = Selvivik.Common.Controls.RadWindowConfirmation.Confirm(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                        });
                        // The finally block still runs after this return, so the busy state is
                        // cleared a second time.
                        if (!isConfirmed)
                        {
                            Is_BusyModel.SetBusyIndicator(false);
                            Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                            {
                                Data = Test_Plan,
                                IsBusy = false
                            });
                            return;
                        }

                        var parallel_saveCount = 0;
                        int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallel_saveCount);

                        // This task is awaited, so a failed delete reaches the catch block and the
                        // finally block clears the busy state only after the deletes end.
                        await Task.Factory.StartNew(() =>
                            {
                                var options = new ParallelOptions();
                                // A setting of -1 passes through and means no limit to
                                // Parallel.ForEach; any other negative value makes ParallelOptions
                                // throw ArgumentOutOfRangeException, which the catch block
                                // handles.
                                options.MaxDegreeOfParallelism = parallel_saveCount == 0 ? 1 : parallel_saveCount;
                                Parallel.ForEach(selectedModels, options, report =>
                                {
                                    // The removal from the collection is sent to the application
                                    // dispatcher, while DropAccount runs on the worker thread
                                    // using the account's Tc_Id.
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => Accounts_Model_Collection.Remove(report));
                                    DBHelper.DropAccount(report.Tc_Id, BIModel);
                                });
                            });

                        // This raises the change notice for the collection property once the
                        // delete task has finished.
                        OnPropertyChanged(() => this.Accounts_Model_Collection);
                    }

                }
                catch
                {
                    // Any exception, including the AggregateException from Parallel.ForEach, ends
                    // here with a generic message, and accounts already removed stay removed.
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            MessageBox.Show("An unknown error occurred, please click on refresh to reload data");
                        });
                }
                finally
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.SetBusyIndicator(false));
                    Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new Selvivik.Common.Events.CommonEventArgs()
                    {
                        Data = Test_Plan,
                        IsBusy = false
                    });
                }
                // Keeps every run that started, whether it succeeded or failed, from reaching the
                // warning below.
                return;
            }
            // Reached only when the busy flag was already set at entry.
            Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show(Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Selvivik.Common.ApplicationConstants.ErrorMessageCodes.WARNING_VIEWMODEL_ACTIVITY_IN_PROGRESS)));
        }
    }
}
