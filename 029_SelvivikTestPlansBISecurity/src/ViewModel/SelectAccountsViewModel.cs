/*
 * Lets the user work with the accounts in a test plan. Selected account models become a table
 * built from each one's stored benchmark XML, benchmark events update an account's description,
 * unselected accounts are filtered by name, and checked accounts are copied into a
 * selected-accounts collection. The methods share Accounts_Model_Collection, Accounts_Collection,
 * Sel_Accounts_Collection, Test_Plan and BIModel. BrowseAndAddAccounts replaces both browse
 * collections with empty ones, so any earlier selections are gone before AddSelectedAccounts next
 * copies items across. Dialogs and ShowData run through the dispatcher, and exceptions are logged
 * rather than rethrown.
 */
using Selvivik.CommonControls.Model.Security;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Data;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        private bool _isRunEnable = true;

        /// <summary>
        /// Turns every selected account model into zero or more rows of one result table. Each
        /// model's BenchmarkData bytes are decoded to text and read as DataSet XML, and each row of
        /// the first table found is copied across, tagged with the account name and the account
        /// type's name. A selected account with no benchmark, or with unreadable or empty benchmark
        /// XML, adds no rows. If nothing was added, an alert is shown and logged instead of calling
        /// ShowData.
        /// </summary>
        private void ExportData_Normal()
        {
            try
            {
                DataRow row;
                string accountName, type, benchmark;
                DataTable companyDataTable;

                {
                    // The first two columns identify the owning account. The last three are copied
                    // from benchmark rows, which must use exactly the column names AccountName,
                    // AccountDescription and AccountType.
                    DataTable dtResult = new DataTable("AccountsData");
                    dtResult.Columns.Add(new DataColumn("Account"));
                    dtResult.Columns.Add(new DataColumn("ObjectType"));
                    dtResult.Columns.Add(new DataColumn("AccountName"));
                    dtResult.Columns.Add(new DataColumn("AccountDescription"));
                    dtResult.Columns.Add(new DataColumn("AccountType"));

                    row = null;

                    foreach (var mdl in Accounts_Model_Collection.Where(r => r.IsSelected))
                    {
                        row = dtResult.NewRow();
                        accountName = mdl.Account_Name;
                        type = mdl.Account_type.Account_Name;
                        benchmark = "";
                        if (mdl.BenchmarkData != null)
                        {
                            // The text comes from decoding with the process default encoding, so
                            // what is parsed depends on that encoding.
                            benchmark = Encoding.Default.GetString(mdl.BenchmarkData);
                        }
                        // A fresh empty table for each account stops the rows of the previous
                        // account being copied again when this account's XML fails to parse or
                        // holds no table.
                        companyDataTable = new DataTable();
                        DataSet ds = new DataSet();
                        if (!string.IsNullOrEmpty(benchmark))
                        {
                            XmlReaderSettings settings = new XmlReaderSettings();
                            settings.XmlResolver = null;
                            settings.ProhibitDtd = false;
                            settings.DtdProcessing = System.Xml.DtdProcessing.Parse;
                            settings.MaxCharactersFromEntities = 1024;
                            try
                            {
                                XmlReader reader = XmlReader.Create(new StringReader(benchmark), settings);
                                ds.ReadXml(reader);
                                if (ds.Tables.Count > 0)
                                {
                                    // Only the first table of the DataSet is used, and any further
                                    // tables are ignored.
                                    companyDataTable = ds.Tables[0];
                                }
                            }
                            catch
                            {
                            }
                            if (companyDataTable.Rows.Count > 0)
                            {
                                {
                                    foreach (DataRow row1 in companyDataTable.Rows)
                                    {
                                        // If a benchmark table lacks one of these columns, the
                                        // indexer throws. The outer catch then logs it, and the
                                        // whole export stops without showing anything. For
                                        // example, account "A1" of type "T" with a two-row
                                        // benchmark table gives two result rows, both with
                                        // Account=A1 and ObjectType=T.
                                        string type1 = row1["AccountName"].ToString();
                                        string desc = row1["AccountDescription"].ToString();
                                        string unc = row1["AccountType"].ToString();
                                        row = dtResult.NewRow();
                                        row["Account"] = accountName;
                                        row["ObjectType"] = type;
                                        row["AccountName"] = type1;
                                        row["AccountDescription"] = desc;
                                        row["AccountType"] = unc;
                                        dtResult.Rows.Add(row);
                                    }
                                }
                            }
                        }
                    }
                    if (dtResult.Rows.Count > 0)
                    {
                        // ShowData receives the complete table under the name "AccountsData", and
                        // the call goes through the dispatcher.
                        ApplicationDispatcher.Instance.Dispatch(() => { ShowData(dtResult, "AccountsData", false); });
                    }
                    else
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });

                            // The error is logged inside the dispatched action, after the alert
                            // call, using the same message code as the dialog text.
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                        });
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        public SelectAccountsViewModel()
        {

        }


        /// <summary>
        /// Reacts only to events for this view model's own plan that carry description text. It
        /// finds the account model by Tc_Id, stores the trimmed text as its description, marks it
        /// dirty and saves it through DBHelper.UpdateAccounts before raising the change
        /// notification. If args.Plan is not a TestPlan, the cast throws, and the exception is
        /// logged.
        /// </summary>
        protected async override void OnUpdateBenchmark(CommonEventArgs args)
        {
            try
            {
                if (((TestPlan)args.Plan).Id == Test_Plan.Id)
                {
                    if (args.Tag != null && args.Is_description)
                    {
                        var item = Accounts_Model_Collection.Where(r => r.Tc_Id == args.Id).FirstOrDefault();
                        item.Description = args.Tag.ToString().Trim();
                        item.IsDirty = true;
                        DBHelper.UpdateAccounts(Test_Plan, BIModel, item);
                        OnPropertyChanged(() => Accounts_Model_Collection);
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        async private void UpdateBenchmarkAction(object item)
        {

        }


        public async void RemoveAccounts()
        {
        }

        /// <summary>
        /// Shows only unselected accounts, narrowed by a case-insensitive substring match on
        /// Account_Name when obj is a string. When the filter matches nothing, tmp stays the full
        /// unselected list, so the view shows every unselected account rather than none. For
        /// example, "Sales" against "sales_east" and "HR" shows only "sales_east", while "xyz"
        /// shows both. A null obj also shows all of them.
        /// </summary>
        private async void SearchAccounts(object obj)
        {
            try
            {
                Selvivik.CommonControls.Model.Security.SecurityModelCollection filtered_item = new CommonControls.Model.Security.SecurityModelCollection();
                var tmp = Accounts_Model_Collection.Where(x => x.IsSelected == false).ToList();
                if (Accounts_Model_Collection != null && Accounts_Model_Collection.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        tmp = Accounts_Model_Collection.Where(x => x.IsSelected == false).ToList();
                        if (obj != null)
                        {
                            // A non-string obj makes this cast throw, and the surrounding catch
                            // ends the search with the view left unchanged.
                            String filter = (String)obj;
                            filter = filter.ToLower();
                            filtered_item = new CommonControls.Model.Security.SecurityModelCollection(tmp.Where(x => x.Account_Name.ToLower().Contains(filter)));

                        }
                    });
                }
                if (filtered_item != null && filtered_item.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        tmp = filtered_item.ToList();
                    });
                }
                // Only the view source is replaced, and the underlying collection keeps all of its
                // items, selected ones included.
                Accounts_Model_Collection.ItemsViewSource = tmp.ToList();

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the busy indicator and raises the busy cursor, empties both browse collections and
        /// publishes CurrentStep with NavigateToName set to "Container" through the event
        /// aggregator. The finally block clears both busy signals even when publishing throws.
        /// </summary>
        async private void BrowseAndAddAccounts(object param)
        {
            bool isReset = true;
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Assigning new instances drops every account and selection gathered before.
                Accounts_Collection = new OBIEEAccountsCollection();
                Sel_Accounts_Collection = new OBIEEAccountsCollection();

                CurrentStep.NavigateToName = "Container";
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (isReset)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Copies each checked item of Accounts_Collection into Sel_Accounts_Collection unless an
        /// item with the same Account_Type and Account_Name is already there. For example, with
        /// (T,"A") already selected and (T,"A") and (U,"A") checked, only (U,"A") is added. The
        /// check runs again after each add, so two checked items with the same pair add just one.
        /// </summary>
        private async void AddSelectedAccounts()
        {
            try
            {
                IList<string> selectedNames = Accounts_Collection.Where(r => r.Is_selected).Select(r => r.Account_Name).ToList();
                if (selectedNames.Count <= 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1071").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    // With nothing checked, the method returns after the alert and
                    // Sel_Accounts_Collection is left unchanged.
                    return;
                }
                foreach (var acc in Accounts_Collection.Where(r => r.Is_selected))
                {
                    bool exists = Sel_Accounts_Collection.Any(r => r.Account_Type == acc.Account_Type && r.Account_Name == acc.Account_Name);
                    if (!exists)
                    {
                        // The same item object is added to both collections.
                        Sel_Accounts_Collection.Add(acc);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Starts as an empty TestPlan instance rather than null.
        /// </summary>
        private TestPlan _testPlan = new TestPlan();
        private BIModel _bIModel = new BIModel();
    }
}
