/*
 * Imports test cases from a JSON text file that the user picks. DataCompareConverter deserializes
 * the file into DataCompareModel items, and each item is rebound to this view model's connections,
 * saved and added to DataCompareModel_Collection. A DATA page is saved, given its main source and
 * target entries, has the table names in its queries replaced and is saved again, then its source
 * and target tables are dropped from DBModel if they exist. Any other page is saved once and then
 * followed by SaveAction. The import is refused while the busy indicator is already on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Microsoft.Win32;
using Selvivik.CommonControls.Model.DataCompare;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.IO;
using Selvivik.Data.Helper;
using System.Data;
using Selvivik.CommonControls.Model;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        private async void ImportCommand_Action(object commandParameter)
        {
            // busyRefused stops the finally block from clearing a busy indicator that belongs to
            // another operation.
            bool busyRefused = false;
            try
            {
                if (Is_BusyModel.IsBusy == true)
                {
                    busyRefused = true;
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Loading...");
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".txt";
                dialog.Filter = string.Format("Documents ({0})|*{0}", ".txt");

                Nullable<bool> result = dialog.ShowDialog();
                // A cancelled dialog returns false or null, so nothing is imported and no alert is
                // shown.
                if (result == true)
                {
                    string text = File.ReadAllText(dialog.FileName);

                    string str = text.ToString();
                    // A failure at any step ends the loop, and the pages added before it stay in
                    // the collection.
                    var pages = JsonConvert.DeserializeObject<List<DataCompareModel>>(str, new DataCompareConverter());
                    var pageCollection = new ObservableCollection<DataCompareModel>(pages);
                    foreach (var page in pageCollection)
                    {
                        // The connections stored in the file are replaced by this view model's
                        // connections.
                        page.BICONN_ID_ONE = BIModel_One;
                        page.BICONN_ID_TWO = BIModel_Two;
                        page.DBCONN_ID_TWO = DBModel;
                        // The comparison is done on upper case, so "data" and "Data" also take
                        // this branch.
                        if (page.DefaultFormat.ToUpper() == "DATA")
                        {
                            // The first save inserts the page, since a new page has Id 0, and
                            // gives it an Id before its source and target entries are created.
                            await SaveTestCases_Import(page);
                            if (page.TC_Type == DataCompareTypes.ReportToReport)
                            {
                                await CreateMainSourceAndTarget(page, DataCompareModelType.SourceReport);
                                await CreateMainSourceAndTarget(page, DataCompareModelType.TargetQuery);
                            }
                            else if (page.TC_Type == DataCompareTypes.ReportToQuery)
                            {
                                await CreateMainSourceAndTarget(page, DataCompareModelType.SourceReport);
                                await CreateMainSourceAndTarget(page, DataCompareModelType.TargetQuery);
                            }
                            Replace_Tables_Names_Queries(page);
                            page.IsSaved = false;
                            // SaveTestCases_Import writes again only if the page is still IsDirty,
                            // because the first save cleared that flag and set the Id.
                            await SaveTestCases_Import(page);
                            // Both table names are checked and dropped on a worker thread after
                            // the second save.
                            await Task.Run(new Action(() =>
                            {
                                foreach (string table_name in new string[] { page.Target_Table_Name, page.Source_Table_Name })
                                {
                                    if (Models.DBModel.CheckTableExist(DBModel, table_name) == true)
                                    {
                                        Models.DBModel.DropTable(DBModel, table_name);
                                    }
                                }
                            }));
                        }
                        else
                        {
                            page.IsSaved = false;
                            await SaveTestCases_Import(page);
                            await Task.Run(new Action(() =>
                            {
                                SaveAction("");
                            }));
                        }
                        DataCompareModel_Collection.Add(page);
                    }
                    // The collection change is announced once, after every page has been added.
                    OnPropertyChanged(() => DataCompareModel_Collection);
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "TestCase(s) imported successfully.".ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
            }
            catch (Exception)
            {
                // The error alert goes through the dispatcher, and the caught exception is not
                // logged here.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                if (!busyRefused)
                    Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
