/*
 * Captures Power BI bookmarks for a BI model dropped in the report view, and passes Tableau models
 * on to Capture_Tableau. Each view-message entry point turns on the busy indicator and raises a
 * busy-cursor event, then turns both off in its finally. Capture_PowerBi builds a report, page and
 * visual test-case tree around the dropped model and checks the connection session. It then
 * fetches bookmarks on a worker thread and, when the status is Passed, hands the bookmark data to
 * OnBIModelDragged. Bookmarks_Powerbi runs the same fetch for a report-level model but only shows
 * alerts.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

#nullable disable
namespace Selvivik.TestPlans.BIDataCompare.ViewModel;

public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
{
    /// <summary>
    /// Expects param to be a List&lt;object&gt; whose first two items are not null. Item 1 is cast
    /// to BIModel and its software type picks the path. Item 0 is used only by the Tableau path.
    /// Exceptions are caught inside, so none escape this async void method.
    /// </summary>
    public override async void RecieveMessageFromView(
      object param,
      string viewParamsDescription,
      params string[] parameters)
    {
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // A param that is not a list is logged as an error. A list with fewer than two items, or
        // with a null in either of the first two slots, is skipped without any log.
        if (param == null || !(param is List<object>))
          Logger4Net.Write(LogLevel.Error, "Input Parameters are null or not an array.");
        else if ((param as List<object>).Count > 1 && (param as List<object>)[0] != null && (param as List<object>)[1] != null)
        {
          // This is a direct cast, so an item 1 that is not a BIModel throws InvalidCastException,
          // which the catch below logs.
          BIModel bimodel = (BIModel) (param as List<object>)[1];
          if (bimodel.BI_Type.softwareType == BISoftware.POWER_BI)
          {
            await this.Capture_PowerBi(bimodel);
          }
          else if (bimodel.BI_Type.softwareType == BISoftware.TABLEAU)
          {
            // For Tableau the first list item is passed as its ToString text.
            await this.Capture_Tableau(bimodel, (param as List<object>)[0].ToString());
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        // This runs after the awaited capture has finished, so the busy state is cleared here
        // again even though Capture_PowerBi also clears it.
        this.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = false
        });
      }
    }

    /// <summary>
    /// Like the params overload, this one clears the busy indicator and raises the non-busy
    /// cursor event in its finally, but its empty catch drops every failure without logging.
    /// </summary>
    public override async void RecieveMessageFromView(
      object param,
      string viewParamsDescription,
      object[] parameters)
    {
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // Uses the same two-item check as the params overload, but any software type other than
        // Power BI does nothing.
        if (param is List<object> && (param as List<object>).Count > 1 && (param as List<object>)[0] != null && (param as List<object>)[1] != null)
        {
          BIModel bimodel = (BIModel) (param as List<object>)[1];
          if (bimodel.BI_Type.softwareType == BISoftware.POWER_BI)
            await this.Bookmarks_Powerbi(bimodel);
        }
      }
      catch { }
      finally
      {
        this.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = false
        });
      }
    }

    /// <summary>
    /// Wraps the dropped model in a three-level test-case tree: report, then page, then visual.
    /// Only the report node runs the bookmark fetch; its result decides between showing an alert
    /// and forwarding data.
    /// </summary>
    private async Task Capture_PowerBi(BIModel bimodel)
    {
      try
      {
        BIModel reportModel = bimodel;
        // For a Visual, the report is built from the grandparent (visual, then page, then report),
        // while the page is built from bimodel.Parent.
        if (bimodel.ModelType.Equals((object) BIModelType.Visual))
          reportModel = bimodel.Parent.Parent;
        // All three nodes get the same test plan, dropped model, Capture result type, dataset id
        // and user/role list.
        PBIReport pbiReport1 = new PBIReport(reportModel);
        ((PBITestCaseBase) pbiReport1).TestPlan = this.Test_Plan;
        ((PBITestCaseBase) pbiReport1).DraggedBIModel = bimodel;
        ((PBITestCaseBase) pbiReport1).Data_ResultSet = PBIResultDataType.Capture;
        ((PBITestCaseBase) pbiReport1).DatasetId = bimodel.DataSetId;
        ((PBITestCaseBase) pbiReport1).UsersRoleList = this.Source_UserandRoles;
        PBIReport report = pbiReport1;
        PBIPage pbiPage = new PBIPage(bimodel.Parent);
        ((PBITestCaseBase) pbiPage).TestPlan = this.Test_Plan;
        ((PBITestCaseBase) pbiPage).DraggedBIModel = bimodel;
        ((PBITestCaseBase) pbiPage).Data_ResultSet = PBIResultDataType.Capture;
        ((PBITestCaseBase) pbiPage).DatasetId = bimodel.DataSetId;
        ((PBITestCaseBase) pbiPage).UsersRoleList = this.Source_UserandRoles;
        PBIVisual pbiVisual = new PBIVisual(bimodel);
        ((PBITestCaseBase) pbiVisual).TestPlan = this.Test_Plan;
        ((PBITestCaseBase) pbiVisual).DraggedBIModel = bimodel;
        ((PBITestCaseBase) pbiVisual).Data_ResultSet = PBIResultDataType.Capture;
        ((PBITestCaseBase) pbiVisual).DatasetId = bimodel.DataSetId;
        ((PBITestCaseBase) pbiVisual).UsersRoleList = this.Source_UserandRoles;
        ((PBITestCaseBase) pbiPage).Children.Add((PBITestCaseBase) pbiVisual);
        ((PBITestCaseBase) report).Children.Add((PBITestCaseBase) pbiPage);
        // The report's BIModel is replaced by whichever of BIModel_One or BIModel_Two matches by
        // Id. If neither matches, it keeps the value set by the PBIReport constructor.
        if (bimodel.Id.Equals(this.BIModel_One.Id))
        {
          ((PBITestCaseBase) report).BIModel = this.BIModel_One;
        }
        else if (bimodel.Id.Equals(this.BIModel_Two.Id))
        {
          ((PBITestCaseBase) report).BIModel = this.BIModel_Two;
        }
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Checking Connection ...");
        // The session check always gets a one-item list holding BIModel_One, even when the dropped
        // model matched BIModel_Two. Only the software type is taken from the report.
        await this.CheckConnectionSession(((PBITestCaseBase) report).BIModel.BI_Type.softwareType, new List<BIModel>()
        {
          this.BIModel_One
        }.ToList<BIModel>());
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Capturing Bookmark...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        ((PBITestCaseBase) report).Message = string.Empty;
        // Message is emptied first, so any text found after the fetch comes from this call. The
        // fetch runs on a thread-pool thread, and the alerts below run after the await.
        await Task.Run(() => report.Get_Bookmarks_List(true));
        // A non-empty Message takes priority over the bookmark status: it is shown and nothing
        // else happens.
        if (!string.IsNullOrEmpty(((PBITestCaseBase) report).Message))
        {
          RadWindow.Alert(new DialogParameters()
          {
            Header = (object) "Alert",
            Content = (object) ((PBITestCaseBase) report).Message,
            Owner = (ContentControl) Application.Current.MainWindow
          });
        }
        else
        {
          // For the CDP browser, _window is closed and report_Capture_OnBrowserChanged is detached
          // from this report.
          if (bimodel.SelectedBrowser == Selvivik.Common.Browser.CDP)
          {
            this._window.Close();
            ((PBITestCaseBase) report).OnBrowserChanged -= new EventHandler<CommonEventArgs>(this.report_Capture_OnBrowserChanged);
          }
          // A non-Passed status shows bookmarkMessage only if it has non-whitespace text. Because
          // it is trimmed, bookmarkMessage must not be null.
          if (!((PBITestCaseBase) report).Bookmark_status.Equals((object) RunStatus.Passed))
          {
            if (!string.IsNullOrEmpty(((PBITestCaseBase) report).bookmarkMessage.Trim()))
            {
              RadWindow.Alert(new DialogParameters()
              {
                Header = (object) "Alert",
                Content = (object) ((PBITestCaseBase) report).bookmarkMessage,
                Owner = (ContentControl) Application.Current.MainWindow
              });
            }
          }
          else
          {
            this.Is_BusyModel.SetBusyIndicator(true, (object) "Running ...");
            EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
            {
              Data = (object) this.Test_Plan,
              IsBusy = true
            });
            // Only a Passed status forwards BookmarkData to OnBIModelDragged as a SourceReport,
            // with no extra list.
            this.OnBIModelDragged(bimodel, DataCompareModelType.SourceReport, report.BookmarkData, (IList) null);
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        this.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = false
        });
      }
    }

    /// <summary>
    /// Wraps the given model directly as the report, with no page or visual children. The result
    /// only produces alerts and is never forwarded.
    /// </summary>
    public async Task Bookmarks_Powerbi(BIModel bimodel)
    {
      ReportViewModel reportViewModel = this;
      try
      {
        PBIReport pbiReport1 = new PBIReport(bimodel);
        ((PBITestCaseBase) pbiReport1).TestPlan = reportViewModel.Test_Plan;
        ((PBITestCaseBase) pbiReport1).DraggedBIModel = bimodel;
        ((PBITestCaseBase) pbiReport1).Data_ResultSet = PBIResultDataType.Capture;
        ((PBITestCaseBase) pbiReport1).DatasetId = bimodel.DataSetId;
        ((PBITestCaseBase) pbiReport1).UsersRoleList = reportViewModel.Source_UserandRoles;
        PBIReport report = pbiReport1;
        // Only BIModel_One is matched here. For any other Id the report keeps the model set by its
        // constructor.
        if (bimodel.Id.Equals(reportViewModel.BIModel_One.Id))
        {
          ((PBITestCaseBase) report).BIModel = reportViewModel.BIModel_One;
        }
        reportViewModel.Is_BusyModel.SetBusyIndicator(true, (object) "Checking Connection ...");
        await reportViewModel.CheckConnectionSession(((PBITestCaseBase) report).BIModel.BI_Type.softwareType, new List<BIModel>()
        {
          reportViewModel.BIModel_One
        }.ToList<BIModel>());
        reportViewModel.Is_BusyModel.SetBusyIndicator(true, (object) "Capturing Bookmark...");
        EventsHandler.RaiseOnBusyCursorChanged((object) reportViewModel.Test_Plan, new CommonEventArgs()
        {
          Data = (object) reportViewModel.Test_Plan,
          IsBusy = true
        });
        ((PBITestCaseBase) report).Message = string.Empty;
        // Is_BusyModel is replaced with the report's BusyModel. From here on, indicator calls,
        // including the one in finally, act on that object and not on the one set above.
        reportViewModel.Is_BusyModel = ((PBITestCaseBase) report).BusyModel;
        await Task.Run(() => report.Get_Bookmarks_List(true));
        if (!string.IsNullOrEmpty(((PBITestCaseBase) report).Message))
        {
          RadWindow.Alert(new DialogParameters()
          {
            Header = (object) "Alert",
            Content = (object) ((PBITestCaseBase) report).Message,
            Owner = (ContentControl) Application.Current.MainWindow
          });
        }
        else
        {
          // There is no Passed branch: a successful fetch ends here with no further action.
          if (!((PBITestCaseBase) report).Bookmark_status.Equals((object) RunStatus.Passed))
          {
            if (!string.IsNullOrEmpty(((PBITestCaseBase) report).bookmarkMessage.Trim()))
            {
              RadWindow.Alert(new DialogParameters()
              {
                Header = (object) "Alert",
                Content = (object) ((PBITestCaseBase) report).bookmarkMessage,
                Owner = (ContentControl) Application.Current.MainWindow
              });
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        reportViewModel.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) reportViewModel.Test_Plan, new CommonEventArgs()
        {
          Data = (object) reportViewModel.Test_Plan,
          IsBusy = false
        });
      }
    }
}
