/*
 * Handles the map-report command for the first BI connection by checking its session and then
 * letting the user pick a report in a browser dialog. For Power BI, each picked item is expanded
 * through ExtractDashboardReportsTarget and the user chooses a single entry in a selector grid.
 * For any other software type, one model is built per picked item. The first resulting model is
 * copied field by field onto DataCompare_Model, and DescribeModel then runs in the background. The
 * busy indicator and busy cursor stay on throughout and are switched off in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;


using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Behaviors;
using Selvivik.TestPlans.BIDataCompare.Views;



using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;
using System.Threading.Tasks;

using System.Windows;


using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;

using Microsoft.PowerBI.Api.Models;
using Selvivik.CommonControls.Views;
using Telerik.Windows.Controls.GridView;
using Selvivik.Entities;

using Selvivik.CommonControls.Model.DataCompare;
using Telerik.Windows.Controls;





namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
 public partial class ReportViewModel : Selvivik.Entities.SelvivikViewModelBase, Selvivik.Entities.IViewModel
 {
  private async void MapReport_Click(System.Object param)
  {
   try
   {
    Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
    Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
    // The session check gets the software type and a one-item list holding BIModel_One; a false
    // result returns at once, and the finally block still clears the busy state.
    bool result = await CheckConnectionSession(BIModel_One.BI_Type.softwareType, new List<BIModel> { BIModel_One });
    if (!result)
     return;
    // Empties the Children of every node that FindItem yields from BIModel_One's children before
    // new content is loaded.
    BIModel_One.Children.FindItem(b => b.Children).ToList().ForEach(b => b.Children.Clear());
    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
    Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
    if (param == null || (param is DataCompareModel))
    {
     var selectedModel = (DataCompareModel)param;
     var viewModel = new ReportsBrowser();
     // With a model passed in, the browser is bound to that model's connection; with null, it is
     // bound to BIModel_One. The argument itself and the plan id are passed in both cases.
     viewModel.BindViewModel(param != null ? selectedModel.BICONN_ID_ONE : BIModel_One, param, Test_Plan.Id);
     bool? dialogResult = viewModel.ShowDialog();
     if (dialogResult.Value)
     {
      if (viewModel.ViewModel == null)
       return;
      Is_BusyModel.SetBusyIndicator(true, "Loading ...");
      Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = true });
      if (viewModel.ViewModel.Collection == null)
       return;
     
      var modelCollection = new DataCompareModelCollection();
      if (BIModel_One.BI_Type.softwareType == BISoftware.POWER_BI)
      {
       var powerbiReportModelCollection = new DataCompareModelCollection();
       foreach (var reportModel in viewModel.ViewModel.Collection)
       {
        // Each picked report is expanded on the thread pool, one after another, and each result is
        // added as a single entry.
        var powerbiReportModels = await Task.Run(() => ExtractDashboardReportsTarget(reportModel));
        powerbiReportModelCollection.Add(powerbiReportModels);
       }
      
       List<string> selectionColumnNames = new List<string> { "Id", "Page", "Dashboard", "Parameters" };
       var pdataList = CreateSelectionRecords(powerbiReportModelCollection, Selvivik.CommonControls.Model.DataCompare.DataCompareModelType.SourceReport);
       // An empty list shows an alert through the dispatcher and stops. A null list does not stop
       // here.
       if ((pdataList != null && pdataList.Count == 0))
       {
        ApplicationDispatcher.Instance.Dispatch(() => { Telerik.Windows.Controls.RadWindow.Alert("No report present in the selected content"); }); return;
       }
       var reportSelectionView = new ItemSelectorGridView(selectionColumnNames, pdataList, true);
       reportSelectionView.Owner = System.Windows.Application.Current.MainWindow;
       // In WPF, Closed fires before ShowDialog returns, so modelCollection already holds the pick
       // when the code after ShowDialog runs. Only the first selected record's source model is
       // taken.
       reportSelectionView.Closed += (s, e) =>
       {
        try
        {
         var wnd = s as ItemSelectorGridView;
         if (wnd.DialogResult != null && wnd.DialogResult == true)
         {
          var model = wnd.ViewModel.DataRecordCollection.Where(r => r.Selected == true).Select(m => m.SourceModel).FirstOrDefault();
          if (model != null)
          {
           modelCollection.Add(model as DataCompareModel);
          }
         }
        }
        catch (Exception ex)
        {
         Logger4Net.WriteException(ex);
        }
       };
       reportSelectionView.ShowDialog();
      }
      else
      {
       foreach (var model in viewModel.ViewModel.Collection)
       {
        var reportModel = new DataCompareModel
        {
         Source_Path = model.Source_Path,
         Source_Name = model.Source_Name,
         BICONN_ID_ONE = (BIModel)model.BICONN_ID_ONE.Clone(),
         Source_Dashboard = model.Source_Dashboard,
         Source_tableau_content_url = model.Source_Path,
        };
        // Appends '&' and then the picked item's parameters, so "a=1" adds "&a=1" to whatever the
        // new model already holds.
        reportModel.Source_Parameters += string.Concat('&', model.Source_Parameters);
        reportModel.Model_type = BIModelType.Report;
        // The content URL comes from Source_Path, and empty segments are dropped. For example,
        // "site/views/Book/Sheet1" splits into four parts and Sheet1 becomes the view id.
        var parts = reportModel.Source_tableau_content_url.Split(new string[] { "/", "//" }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length > 0)
         reportModel.Source_View_id = parts[parts.Length - 1];
        // Replaces the cloned connection with the entry in the new model's UserCollection_One
        // whose ActualUserName matches, or null when no entry matches.
        reportModel.BICONN_ID_ONE = reportModel.UserCollection_One.Where(u => u.ActualUserName == model.BICONN_ID_ONE.ActualUserName).FirstOrDefault();
        modelCollection.Add(reportModel);
       }
      }
      // Only the first collected model is applied, even when several were built.
      if (modelCollection.Count > 0) 
      {
       var model = modelCollection.FirstOrDefault();
       DataCompare_Model.Model_type = model.Model_type;
       DataCompare_Model.Source_Path = model.Source_Path;
       DataCompare_Model.Source_SAP_REPORT_CUID = model.Source_SAP_REPORT_CUID;
       DataCompare_Model.Source_Name = model.Source_Name;
       // The connection is taken from this view model's own user list, matched by ActualUserName.
       // The chosen model's session id and wSession are then copied onto it.
       DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where(u => u.ActualUserName == model.BICONN_ID_ONE.ActualUserName).FirstOrDefault();
       DataCompare_Model.BICONN_ID_ONE.SessionId = model.BICONN_ID_ONE.SessionId;
       DataCompare_Model.BICONN_ID_ONE.wSession = model.BICONN_ID_ONE.wSession;
       DataCompare_Model.Source_Path = model.Source_Path;
       DataCompare_Model.Source_tableau_content_url = model.Source_tableau_content_url;
       DataCompare_Model.Source_Workbook_id = model.Source_Workbook_id;
       DataCompare_Model.Source_Project_Id = model.Source_Project_Id;
       DataCompare_Model.Source_View_id = model.Source_View_id;
       DataCompare_Model.Source_SiteId = model.Source_SiteId;
       DataCompare_Model.Source_Tab_User_id = model.Source_Tab_User_id;
       DataCompare_Model.Source_Parameters = model.Source_Parameters;
       DataCompare_Model.Source_ModelType = model.Model_type;
       // A single notification is raised after all fields are set, so bindings refresh once.
       OnPropertyChanged(() => DataCompare_Model);
       await Task.Run(DescribeModel);
      }
     }
    }
   }
   catch (OperationCanceledException oexp)
   {
    Logger4Net.Write(LogLevel.Info, String.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
    Logger4Net.WriteException(oexp);
   }
   catch (Exception exp)
   {
    Logger4Net.WriteException(exp);
   }
   finally
   {
    // Runs on every path, including each early return, so the indicator and the cursor are always
    // reset.
    Is_BusyModel.SetBusyIndicator(false);
    Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
   }
  }
 }
}
