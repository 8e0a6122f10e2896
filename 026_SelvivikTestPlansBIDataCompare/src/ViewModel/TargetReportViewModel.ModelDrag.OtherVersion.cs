/*
 * Handles models dragged onto a data-compare test case and opens the page-parameter dialog for its
 * source or target report. Each drag handler first checks that the dropped model belongs to the
 * same connection as the one the test plan holds. On a mismatch it posts a notification through
 * the UI dispatcher and stops; otherwise it passes the model on with the matching compare model
 * type. The properties handler refuses to run while Is_BusyModel reports busy, saves or updates
 * the pages, and builds the parameter collection on a background task. It then picks a dialog view
 * by BI software type and shows it modally, and its finally block restores the properties view and
 * clears the busy cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Entities;

using Telerik.Windows.Controls;

using Selvivik.TestPlans.BIDataCompare.Data;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Views;
using PageParameters = Selvivik.CommonControls.Views.PageParameters;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
  public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
  {
    /// <summary>
    /// Accepts a BI model dropped on the source side only if its Mapping equals the plan's first BI
    /// model's Mapping, and awaits OnBIModelDragged on the calling context.
    /// </summary>
    public async void HandleOnBIModelDragged(BIModel model)
    {
      if (Test_Plan.BIModel.Mapping != model.Mapping)
      {
        ApplicationDispatcher.Instance.Dispatch(delegate
        {
          NotifySourceConnectionMismatch();
        });
        return;
      }
      await OnBIModelDragged(model, DataCompareModelType.SourceReport);
    }

    /// <summary>
    /// Target-side counterpart that checks against BIModelTwo; unlike the source handler, it runs
    /// OnBIModelDragged on a thread-pool task.
    /// </summary>
    public async void HandleOnBIModelTwoDragged(BIModel model)
    {
      if (Test_Plan.BIModelTwo.Mapping != model.Mapping)
      {
        ApplicationDispatcher.Instance.Dispatch(delegate
        {
          NotifyTargetConnectionMismatch();
        });
        return;
      }
      await System.Threading.Tasks.Task.Run(async () =>
      {
        await OnBIModelDragged(model, DataCompareModelType.TargetReport);
      });
    }

    public async void HandleOnDBModelDragged(Entities.DBModel model)
    {
      // A database model is matched by its parent's name, not by a mapping, against the plan's DB
      // model name.
      if (Test_Plan.DBModel.Name != model.Parent.Name)
      {
        ApplicationDispatcher.Instance.Dispatch(delegate
        {
          NotifyQueryConnectionMismatch();
        });
        return;
      }
      await OnDBModelDragged(model, DataCompareModelType.TargetQuery);
    }

    private async void OnClickPropertiesViewModel(object item)
    {
      try
      {
        // While another load is in progress, this path only shows an alert and logs the message,
        // but the finally block below still runs and raises the not-busy event.
        if (Is_BusyModel.IsBusy)
        {
          ApplicationDispatcher.Instance.Dispatch(delegate
          {
            RadWindow.Alert(new DialogParameters
            {
              Content = new TextBlock
              {
                MaxWidth = 350.0,
                TextWrapping = TextWrapping.Wrap,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString()
              },
              Header = "Alert",
              Owner = Application.Current.MainWindow
            });
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
          });
        }
        else
        {
          // The busy indicator set here is what the check above reads, so a second click during
          // loading takes the alert path.
          Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
          TestPlan tpanTootIteam = Test_Plan;
          CommonEventArgs commonEventArgs = new CommonEventArgs();
          commonEventArgs.Data = Test_Plan;
          commonEventArgs.IsBusy = true;
          EventsHandler.RaiseOnBusyCursorChanged(tpanTootIteam, commonEventArgs);
          // These defaults stand unless item is one of the two recognised strings; flag marks the
          // target side and is passed to the dialog view as Is_target.
          BIModelType bIModelType = BIModelType.WebI;
          BIModel bIModel = null;
          bool flag = false;
          // item is compared through ToString, so any command parameter whose string form is
          // "SOURCE_REPORT" or "TARGET_REPORT" selects a side.
          if (item.ToString() == "SOURCE_REPORT")
          {
            bIModelType = DataCompare_Model.Source_ModelType;
            bIModel = DataCompare_Model.BICONN_ID_ONE;
          }
          else if (item.ToString() == "TARGET_REPORT")
          {
            bIModelType = DataCompare_Model.Target_ModelType;
            bIModel = DataCompare_Model.BICONN_ID_TWO;
            flag = true;
          }
          // A TestCaseId of 0 means the pages have not been stored yet and are inserted; a
          // positive id updates them; a negative id does neither.
          if (DataCompare_Model.TestCaseId == 0)
          {
            DBHelper.SavePages(Test_Plan, DataCompare_Model);
          }
          else if (DataCompare_Model.TestCaseId > 0)
          {
            DBHelper.UpdatePages(Test_Plan, DataCompare_Model);
          }
          // The id is read again after saving, and the dialog opens only if it is positive at this
          // point.
          if (DataCompare_Model.TestCaseId > 0)
          {
            RadWindow rad_PropertiesView = new RadWindow
            {
              Header = "Edit Page Parameters",
              Height = 580.0,
              Width = 680.0,
              Owner = Application.Current.MainWindow,
              WindowStartupLocation = WindowStartupLocation.CenterOwner,
              ResizeMode = ResizeMode.NoResize,
              VerticalAlignment = VerticalAlignment.Top
            };
            // The parameter collection is built off the UI thread and always with is_target true;
            // the side is told apart only by the string passed.
            await System.Threading.Tasks.Task.Run(delegate
            {
              CreateParameterCollection(DataCompare_Model, item.ToString(), is_target: true);
            });
            // The dialog view is chosen by the BI software type of the selected connection; OBIEE
            // and Power BI share PageParameters, and a type not listed leaves the window without
            // content.
            if (bIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
              PageParameters s = new PageParameters
              {
                DataContext = this,
                Id = DataCompare_Model.TestCaseId,
                Plan = Test_Plan,
                Model_Type = bIModelType,
                Is_target = flag
              };
              rad_PropertiesView.Content = s;
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
              // For Business Objects, WebI and Universe models pick a view by SDK type (Java or
              // REST), while Report models use the Crystal view regardless of SDK.
              if ((bIModelType == BIModelType.WebI || bIModelType == BIModelType.Universe) && bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.Java)
              {
                SAPPageParameters s2 = new SAPPageParameters
                {
                  DataContext = this,
                  Id = DataCompare_Model.TestCaseId,
                  Plan = Test_Plan,
                  Model_Type = bIModelType,
                  Is_target = flag
                };
                rad_PropertiesView.Content = s2;
              }
              else if ((bIModelType == BIModelType.WebI || bIModelType == BIModelType.Universe) && bIModel.sap_bi_sdk_type.softwareType == SAPSdkType.REST)
              {
                SAPRestPageParameters s3 = new SAPRestPageParameters
                {
                  DataContext = this,
                  Id = DataCompare_Model.TestCaseId,
                  Plan = Test_Plan,
                  Model_Type = bIModelType,
                  Is_target = flag
                };
                rad_PropertiesView.Content = s3;
              }
              else if (bIModelType == BIModelType.Report)
              {
                SAPCrystalPageParameters s4 = new SAPCrystalPageParameters
                {
                  DataContext = this,
                  Id = DataCompare_Model.TestCaseId,
                  Plan = Test_Plan,
                  Model_Type = bIModelType,
                  Is_target = flag
                };
                rad_PropertiesView.Content = s4;
              }
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
              CognosPageParameters cognosPageParameters = new CognosPageParameters
              {
                DataContext = this,
                Id = DataCompare_Model.TestCaseId,
                Plan = Test_Plan,
                Model_Type = bIModelType,
                Is_target = flag
              };
              // The Cognos view gets a taller window (700 instead of 580).
              rad_PropertiesView.Height = 700.0;
              rad_PropertiesView.Content = cognosPageParameters;
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.POWER_BI)
            {
              PageParameters s5 = new PageParameters
              {
                DataContext = this,
                Id = DataCompare_Model.TestCaseId,
                Plan = Test_Plan,
                Model_Type = bIModelType,
                Is_target = flag
              };
              rad_PropertiesView.Content = s5;
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
              BIPPageParameters s6 = new BIPPageParameters
              {
                DataContext = this,
                Id = DataCompare_Model.TestCaseId,
                Plan = Test_Plan,
                Model_Type = bIModelType,
                Is_target = flag
              };
              rad_PropertiesView.Content = s6;
            }
            else if (bIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
              MSPageParameters mSPageParameters = new MSPageParameters
              {
                DataContext = this,
                Id = DataCompare_Model.TestCaseId,
                Plan = Test_Plan,
                Model_Type = bIModelType,
                Is_target = flag
              };
              // Tableau uses MSPageParameters in a 600-high window.
              rad_PropertiesView.Height = 600.0;
              rad_PropertiesView.Content = mSPageParameters;
            }
            // ShowDialog blocks until the user closes the window, so the cleanup in finally runs
            // only after the dialog is dismissed.
            rad_PropertiesView.ShowDialog();
          }
        }
      }
      catch (Exception exception)
      {
        // Errors are logged and not rethrown, so the caller sees no failure.
        Selvivik.Common.Logging.Logger4Net.WriteException(exception);
      }
      finally
      {
        // The properties view is restored on the UI dispatcher, and the not-busy event mirrors the
        // busy event raised before loading.
        ApplicationDispatcher.Instance.Dispatch(delegate
        {
          RestorePropertiesViewState();
        });
        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
        {
          Data = Test_Plan,
          IsBusy = false
        });
      }
    }
  }
}
