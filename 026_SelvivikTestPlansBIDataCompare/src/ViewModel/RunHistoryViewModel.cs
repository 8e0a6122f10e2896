/*
 * Shows the saved runs of one data-compare test plan and the per-test-case results of the run the
 * user picks. OnViewModelLoaded reads the plan, settings and connections from CurrentStep's
 * parameters, so CurrentStep must be set first. It then loads runs into
 * DataCompareHistory_Collection and picks the newest. LoadRunHistoryDataCompare fills
 * History_collection and the pie chart, whose setter derives the status counts and Final_Status.
 * Commands filter results, open text, PDF and Excel comparison windows, delete runs, email results
 * and navigate. Is_BusyModel.IsStillLoadingData keeps detail loads from overlapping, and static
 * event subscriptions last until DisposeViewModel.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Data;
using Selvivik.TestPlans.BIDataCompare.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;

#nullable disable
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
  public class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
  {
    private DelegateCommand<string> _navigationCommand;
    private DelegateCommand<object> _ViewTextCommand;
    private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
    private Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
    private Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
    private DelegateCommand<object> _viewResultCommand;
    private DelegateCommand<object> _removeTestPlanRunsCommand;
    private DelegateCommand<object> _ViewTargetQueryCommand;
    /// <summary>
    /// The plan, both BI models and the DB model start as empty instances, so bindings read real
    /// objects until OnViewModelLoaded assigns them from the step parameters.
    /// </summary>
    private Selvivik.Entities.TestPlan _testPlan = new Selvivik.Entities.TestPlan();
    private BIModel _bIModel_One = new BIModel();
    private BIModel _bIModel_Two = new BIModel();
    private Selvivik.Entities.DBModel _dbModel = new Selvivik.Entities.DBModel();
    private BIModelCollection _userCollection_One;
    private BIModelCollection _userCollection_Two;
    private DataCompareSettings _settings;
    private IsBusyModel _Is_busyModel;
    private ProgressBarItem _currentStep;
    private DataCompareHistoryModelCollection _DataCompareHistoryModel_Collection;
    /// <summary>
    /// Holds the rows shown in the results grid. It is rebuilt from SelectedRunHistory.Collection,
    /// either whole or filtered by status, by ResultsSelectionAction and LoadRunHistoryDataCompare.
    /// </summary>
    private DataCompareRunModelCollection _history_collection = new DataCompareRunModelCollection();
    public Visibility _ALMVisibilty;
    private ChartModelCollection _pieChartCollection;
    /// <summary>
    /// Starts as an empty model rather than null, so the lazy pick in SelectedRunHistory's getter
    /// only runs after something assigns null.
    /// </summary>
    private DataCompareHistoryModel _selectedRunHistory = new DataCompareHistoryModel();
    private string _Final_Status;
    /// <summary>
    /// The six counters are overwritten together by the PieChartCollection setter, and
    /// ResultsSelectionAction zeroes them when no run is selected.
    /// </summary>
    private int _All_Value;
    private int _Pass_Value;
    private int _Fail_Value;
    private int _Warning_Value;
    private int _Error_Value;
    private int _Running_Value;
    /// <summary>
    /// The six checked flags mirror the status filter; LoadRunHistoryDataCompare resets them so
    /// that only All is checked whenever a run's cases load.
    /// </summary>
    private bool _Is_All_Checked;
    private bool _Is_Pass_Checked;
    private bool _Is_Fail_Checked;
    private bool _Is_Warning_Checked;
    private bool _Is_Error_Checked;
    private bool _Is_Running_Checked;
    private DelegateCommand<string> _resultsSelectionCommand;
    private Telerik.Windows.Controls.DelegateCommand _selectedRunHistoryChangeCommand;
    private DelegateCommand<object> _browseReportUrlCommand;
    public DelegateCommand<string> NavigationCommand
    {
      get
      {
        // Every command property builds its command on first read and caches it, so repeated
        // binding reads get the same instance.
        if (this._navigationCommand == null)
          this._navigationCommand = new DelegateCommand<string>(new Action<string>(this.NavigationAction));
        return this._navigationCommand;
      }
    }

    public DelegateCommand<object> ViewTextCommand
    {
      get
      {
        if (this._ViewTextCommand == null)
          this._ViewTextCommand = new DelegateCommand<object>(new Action<object>(this.ViewDescriptionAction));
        return this._ViewTextCommand;
      }
    }

    public Telerik.Windows.Controls.DelegateCommand ViewErrorMessageCommand
    {
      get
      {
        if (this._ViewErrorMessageCommand == null)
          this._ViewErrorMessageCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(this.ViewErrorMessageAction));
        return this._ViewErrorMessageCommand;
      }
    }

    private void ViewErrorMessageAction(object item)
    {
      // Sets the busy indicator and raises the plan's busy-cursor event before the work; the
      // finally block undoes both, so the cursor is restored even when showing the text throws.
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      try
      {
        string stackTrace = string.Empty;
        // A run model supplies its Message and a plain string is shown as is; any other argument
        // leaves the text empty.
        if (item is DataCompareRunModel)
        {
          DataCompareRunModel dataCompareRunModel = (DataCompareRunModel) item;
          stackTrace = dataCompareRunModel.Message;
        }
        else if (item is string)
          stackTrace = item.ToString();
        if (string.IsNullOrEmpty(stackTrace))
        {
          // Empty text from a string argument ends silently, while empty text from a run model or
          // any other object shows the alert.
          if (!(item is string))
            RadWindow.Alert(new DialogParameters()
            {
              Header = (object) "Alert",
              Content = (object) "No message found for selected item.",
              Owner = (ContentControl) Application.Current.MainWindow
            });
        }
        else
          this.ViewXml(true, stackTrace, "Message");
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
    /// Subscribes to the shared static events and leaves them in DisposeViewModel, which runs when
    /// the plan's tab closes; every open instance handles every send request and filters in the handler.
    /// </summary>
    public RunHistoryViewModel()
    {
      // The handler is added as a new delegate over the same method. The matching -= in
      // DisposeViewModel still removes it, because delegate equality compares target and method.
      EventsHandler.OnSendEmail += new System.EventHandler<CommonEventArgs>(this.EventsHandler_OnSendEmail);
      EventsHandler.OnTPClosed += new System.EventHandler<CommonEventArgs>(this.EventsHandler_OnTPClosed);
    }

    private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
    {
      Selvivik.Entities.TestPlan plan = e.Data as Selvivik.Entities.TestPlan;
      // Only a close notice for this exact plan, matched on both Id and Name, tears this instance
      // down; events that are not close notices, or that name other plans, are ignored.
      if (e.Close && plan != null && this.Test_Plan != null && plan.Id == this.Test_Plan.Id && plan.Name == this.Test_Plan.Name)
        this.DisposeViewModel();
    }

    public Telerik.Windows.Controls.DelegateCommand SendEmailCommand
    {
      get
      {
        if (this._SendEmailCommand == null)
          this._SendEmailCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(this.SendEmailAction));
        return this._SendEmailCommand;
      }
    }

    private void SendEmailAction(object obj)
    {
      try
      {
        // The email dialog receives the selected run's Id and the plan. A null SelectedRunHistory
        // throws while the content is built, and the exception is only logged.
        new RadWindow()
        {
          Header = (object) "Add Email Id",
          Owner = (ContentControl) Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner,
          ResizeMode = ResizeMode.CanResizeWithGrip,
          Content = (object) new EmailViewer()
          {
            Is_Email = true,
            Id = this.SelectedRunHistory.Id,
            Plan = this.Test_Plan
          }
        }.ShowDialog();
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    /// <summary>
    /// Builds one row per test case with fixed column captions. The target side a case does not
    /// use (a report-to-report case's DB connection, a report-to-query case's second BI
    /// connection) is left empty.
    /// </summary>
    internal static DataTable Format_Run_Data(
      DataCompareRunModelCollection run_Notify_Collection)
    {
      // Column captions double as the keys used when filling rows below, so renaming a column
      // means changing both the Add call and every assignment to it.
      DataTable dataTable = new DataTable();
      dataTable.Columns.Add(new DataColumn("Id"));
      dataTable.Columns.Add(new DataColumn("Source Report"));
      dataTable.Columns.Add(new DataColumn("Source Connection"));
      dataTable.Columns.Add(new DataColumn("Source User"));
      dataTable.Columns.Add(new DataColumn("Target Report"));
      dataTable.Columns.Add(new DataColumn("Target Connection"));
      dataTable.Columns.Add(new DataColumn("Target User"));
      dataTable.Columns.Add(new DataColumn("Target DB Connection"));
      dataTable.Columns.Add(new DataColumn("Target DB Query"));
      dataTable.Columns.Add(new DataColumn("Run Status"));
      dataTable.Columns.Add(new DataColumn("Run Duration (Sec)"));
      dataTable.Columns.Add(new DataColumn("Start Time"));
      dataTable.Columns.Add(new DataColumn("End Time"));
      dataTable.Columns.Add(new DataColumn("Unmatched Rows"));
      dataTable.Columns.Add(new DataColumn("Matched Rows"));
      dataTable.Columns.Add(new DataColumn("Source Duplicates"));
      dataTable.Columns.Add(new DataColumn("Target Duplicates"));
      DataRow row = (DataRow) null;
      // Model and BICONN_ID_ONE are read without null checks, so every run model must carry both.
      // The target BI and DB connections use ?. and may be missing.
      foreach (DataCompareRunModel dataCompareRunModel in (Collection<DataCompareRunModel>) run_Notify_Collection)
      {
        row = dataTable.NewRow();
        row["Id"] = (object) dataCompareRunModel.Model.TestCaseId;
        row["Source Report"] = (object) dataCompareRunModel.Model.Source_Name;
        row["Source Connection"] = (object) dataCompareRunModel.Model.BICONN_ID_ONE.DisplayName;
        row["Source User"] = (object) dataCompareRunModel.Model.BICONN_ID_ONE.ActualUserName;
        row["Target Report"] = (object) dataCompareRunModel.Model.Target_Name;
        row["Target Connection"] = (object) dataCompareRunModel.Model.BICONN_ID_TWO?.DisplayName;
        row["Target User"] = (object) dataCompareRunModel.Model.BICONN_ID_TWO?.ActualUserName;
        row["Target DB Connection"] = (object) dataCompareRunModel.Model.DBCONN_ID_TWO?.Name;
        row["Target DB Query"] = (object) dataCompareRunModel.Model.Target_Query;
        row["Run Status"] = (object) dataCompareRunModel.RunStatus;
        row["Run Duration (Sec)"] = (object) dataCompareRunModel.RunDuration;
        row["Start Time"] = (object) dataCompareRunModel.StartTime;
        row["End Time"] = (object) dataCompareRunModel.EndTime;
        row["Unmatched Rows"] = (object) dataCompareRunModel.DATA_DIFF_Count;
        row["Matched Rows"] = (object) dataCompareRunModel.MATCHED_VAL_Count;
        row["Source Duplicates"] = (object) dataCompareRunModel.DUPLICATE_SOURCE_CNT;
        row["Target Duplicates"] = (object) dataCompareRunModel.DUPLICATE_TARGET_CNT;
        dataTable.Rows.Add(row);
      }
      return dataTable;
    }

    private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
    {
      try
      {
        Selvivik.Entities.TestPlan plan = (Selvivik.Entities.TestPlan) e.Plan;
        // The request is handled only when the plan Ids match and the currently selected tab shows
        // a plan with this plan's Name. A null e.Plan throws at the Id read, and the outer catch
        // logs it.
        TabModel testPlanModel = TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>) (r => r.IsSelected)).FirstOrDefault<TabModel>();
        if (plan.Id != this.Test_Plan.Id || testPlanModel == null || !(testPlanModel.TestPlan.Name == this.Test_Plan.Name))
          return;
        int id = e.Id;
        // Returning here or above still runs the outer finally, which clears this instance's busy
        // indicator even when nothing was sent.
        if (e.Tag == null || !e.IsEmail)
          return;
        // The trimmed text of e.Tag is passed to SendNotificationEmail together with the event's
        // Id.
        string str = e.Tag.ToString().Trim();
        try
        {
          this.Is_BusyModel.SetBusyIndicator(true, (object) "Sending Email Notifications");
          // The table is built from History_collection, the grid's current rows, so an active
          // status filter limits which cases are mailed. For example, with Fail selected only the
          // failed cases go into the table.
          DataTable data = RunHistoryViewModel.Format_Run_Data(this.History_collection);
          TreeModelData.Instance.SendNotificationEmail(data, this.Test_Plan, str, id);
          Logger4Net.Write(LogLevel.Debug, string.Format("[report] {0} Email Notifications sent.", (object) this.Test_Plan.Name));
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
          Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        this.Is_BusyModel.SetBusyIndicator(false);
      }
    }

    private void ViewDescriptionAction(object param)
    {
      try
      {
        // For a test case, Id 0 is saved as new, a positive Id is updated and a negative Id is
        // neither. The editor opens only if the Id is positive when it is re-read after that call.
        if (param is DataCompareModel)
        {
          DataCompareModel dataCompareModel = param as DataCompareModel;
          if (dataCompareModel.TestCaseId == 0)
            DBHelper.SavePages(this.Test_Plan, dataCompareModel);
          else if (dataCompareModel.TestCaseId > 0)
            DBHelper.UpdatePages(this.Test_Plan, dataCompareModel);
          if (dataCompareModel.TestCaseId > 0)
          {
            // Description is converted with ToString, so a null description throws and is only
            // logged, and no window opens.
            new RadWindow()
            {
              Header = (object) "Edit Description",
              Owner = (ContentControl) Application.Current.MainWindow,
              WindowStartupLocation = WindowStartupLocation.CenterOwner,
              ResizeMode = ResizeMode.CanResizeWithGrip,
              Content = (object) new TextViewer()
              {
                DataText = dataCompareModel.Description.ToString(),
                Is_Description = true,
                Id = dataCompareModel.TestCaseId,
                Plan = this.Test_Plan
              }
            }.ShowDialog();
          }
        }
        else
        {
          // Any argument that is not a test case is treated as a run model. A null or other type
          // makes model null, and the Id read throws into the catch.
          DataCompareRunModel model = param as DataCompareRunModel;
          // Runs differ from test cases: any non-zero Id is updated, including a negative one, but
          // the Disposition editor still opens only for a positive Id.
          if (model.Id == 0)
            DBHelper.SaveResultToRunHistory(model, this.Test_Plan);
          else
            DBHelper.UpdateTestCaseRun(model, this.Test_Plan);
          if (model.Id <= 0)
            return;
          new RadWindow()
          {
            Header = (object) "Edit Disposition",
            Owner = (ContentControl) Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.CanResizeWithGrip,
            Content = (object) new TextViewer()
            {
              DataText = model.Disposition.ToString(),
              Is_Description = false,
              Id = model.Id,
              Plan = this.Test_Plan
            }
          }.ShowDialog();
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    public Selvivik.Common.Command.DelegateCommand RefreshRunHistoryCommand
    {
      get
      {
        if (this._refreshRunHistoryCommand == null)
          this._refreshRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand(new Action(this.RefreshSelectedRun));
        return this._refreshRunHistoryCommand;
      }
    }

    public DelegateCommand<object> ViewResultCommand
    {
      get
      {
        if (this._viewResultCommand == null)
          this._viewResultCommand = new DelegateCommand<object>(new Action<object>(this.ViewResultData));
        return this._viewResultCommand;
      }
    }

    public DelegateCommand<object> RemoveTestPlanRunsCommand
    {
      get
      {
        if (this._removeTestPlanRunsCommand == null)
          this._removeTestPlanRunsCommand = new DelegateCommand<object>(new Action<object>(this.RemoveTestPlanRuns));
        return this._removeTestPlanRunsCommand;
      }
    }

    public DelegateCommand<object> ViewTargetQueryCommand
    {
      get
      {
        if (this._ViewTargetQueryCommand == null)
          this._ViewTargetQueryCommand = new DelegateCommand<object>(new Action<object>(this.ViewTargetQueryAction));
        return this._ViewTargetQueryCommand;
      }
    }

    /// <summary>
    /// With isText the text goes straight into a wrapped, scrollable text box. Otherwise it is
    /// parsed as XML for the schema viewer and falls back to the same text box when parsing or
    /// showing fails. Both callers in this class pass true.
    /// </summary>
    private void ViewXml(bool isText, string xml, string header)
    {
      try
      {
        ScrollViewer scrollViewer = new ScrollViewer();
        RadWindow radWindow = new RadWindow()
        {
          Header = (object) header,
          Height = 640.0,
          Width = 850.0,
          Owner = (ContentControl) Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner,
          ResizeMode = ResizeMode.NoResize
        };
        if (isText)
        {
          TextBox textBox = new TextBox()
          {
            Text = xml,
            TextWrapping = TextWrapping.Wrap,
            VerticalContentAlignment = VerticalAlignment.Top,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
          };
          textBox.Height = 600.0;
          textBox.Width = 800.0;
          scrollViewer.Content = (object) textBox;
          ((ContentControl) radWindow).Content = (object) scrollViewer;
          radWindow.ShowDialog();
        }
        else
        {
          try
          {
            // LoadXml throws on malformed input, and that exception is what routes non-XML text to
            // the text-box fallback below.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            new ViewSchemaWindow()
            {
              xmlDocument = doc,
              Title = header,
              Height = 600.0,
              Width = 800.0,
              Owner = Application.Current.MainWindow,
              WindowStartupLocation = WindowStartupLocation.CenterOwner,
              ResizeMode = ResizeMode.NoResize
            }.ShowDialog();
          }
          catch
          {
            TextBox textBox = new TextBox()
            {
              Text = xml,
              TextWrapping = TextWrapping.Wrap,
              VerticalContentAlignment = VerticalAlignment.Top,
              HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
              VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            textBox.Height = 600.0;
            textBox.Width = 800.0;
            scrollViewer.Content = (object) textBox;
            ((ContentControl) radWindow).Content = (object) scrollViewer;
            radWindow.ShowDialog();
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    private void ViewTargetQueryAction(object obj)
    {
      try
      {
        // The direct cast throws for an argument that is not a run model, and a null Target_Query
        // throws at ToString. Both land in the catch, which shows the same no-data alert as an
        // empty query.
        DataCompareRunModel dataCompareRunModel = (DataCompareRunModel) obj;
        if (dataCompareRunModel == null)
          return;
        string xml = dataCompareRunModel.Model.Target_Query.ToString();
        if (string.IsNullOrEmpty(xml))
          RadWindow.Alert(new DialogParameters()
          {
            Header = (object) "Alert",
            Content = (object) "No Data found for selected item.",
            Owner = (ContentControl) Application.Current.MainWindow
          });
        else
          this.ViewXml(true, xml, "Target Query");
      }
      catch (Exception)
      {
        RadWindow.Alert(new DialogParameters()
        {
          Header = (object) "Alert",
          Content = (object) "No Data found for selected item.",
          Owner = (ContentControl) Application.Current.MainWindow
        });
      }
    }

    public Selvivik.Entities.TestPlan Test_Plan
    {
      get => this._testPlan;
      set
      {
        // Setting the plan also copies it to the base class's TestPlan_Details before notifying,
        // so both properties refer to the same plan instance.
        this._testPlan = value;
        this.TestPlan_Details = this._testPlan;
        this.OnPropertyChanged<Selvivik.Entities.TestPlan>((Expression<Func<Selvivik.Entities.TestPlan>>) (() => this.Test_Plan));
      }
    }

    public BIModel BIModel_One
    {
      get => this._bIModel_One;
      set
      {
        this._bIModel_One = value;
        this.OnPropertyChanged<BIModel>((Expression<Func<BIModel>>) (() => this.BIModel_One));
      }
    }

    public BIModel BIModel_Two
    {
      get => this._bIModel_Two;
      set
      {
        this._bIModel_Two = value;
        this.OnPropertyChanged<BIModel>((Expression<Func<BIModel>>) (() => this.BIModel_Two));
      }
    }

    public Selvivik.Entities.DBModel DBModel
    {
      get => this._dbModel;
      set
      {
        this._dbModel = value;
        this.OnPropertyChanged<Selvivik.Entities.DBModel>((Expression<Func<Selvivik.Entities.DBModel>>) (() => this.DBModel));
      }
    }

    /// <summary>
    /// The user collection is recomputed from the mapping on every read and not cached; BIModel_One
    /// must be non-null or the read throws.
    /// </summary>
    public BIModelCollection UserCollection_One => TreeModelData.Instance.GetUserCollection(this.BIModel_One.Mapping);

    public BIModelCollection UserCollection_Two => TreeModelData.Instance.GetUserCollection(this.BIModel_Two.Mapping);

    public DataCompareSettings Settings
    {
      get
      {
        // Reading never returns null: a default settings object is created on first read.
        if (this._settings == null)
          this._settings = new DataCompareSettings();
        return this._settings;
      }
      set
      {
        this._settings = value;
        // The new settings are also stored in CurrentStep's parameters, so CurrentStep must be set
        // before assigning, or the setter throws before notifying.
        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, (object) value);
        this.OnPropertyChanged<DataCompareSettings>((Expression<Func<DataCompareSettings>>) (() => this.Settings));
      }
    }

    public IsBusyModel Is_BusyModel
    {
      get
      {
        if (this._Is_busyModel == null)
          this._Is_busyModel = new IsBusyModel();
        return this._Is_busyModel;
      }
      set
      {
        this._Is_busyModel = value;
        this.OnPropertyChanged<IsBusyModel>((Expression<Func<IsBusyModel>>) (() => this.Is_BusyModel));
      }
    }

    public ProgressBarItem CurrentStep
    {
      get => this._currentStep;
      set
      {
        this._currentStep = value;
        this.OnPropertyChanged<ProgressBarItem>((Expression<Func<ProgressBarItem>>) (() => this.CurrentStep));
      }
    }

    private async void NavigationAction(object item)
    {
      bool hideBusyIndicator = true;
      // While busy, navigation is refused with an alert found by message code, but only outside
      // server mode; in server mode it proceeds even when busy.
      if (this.Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer)
      {
        RadWindow.Alert(new DialogParameters()
        {
          Content = (object) new TextBlock()
          {
            MaxWidth = 350.0,
            TextWrapping = TextWrapping.Wrap,
            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
          },
          Header = (object) "Alert",
          Owner = (ContentControl) Application.Current.MainWindow
        });
      }
      else
      {
        try
        {
          this.Is_BusyModel.SetBusyIndicator(true, (object) "Navigating ...");
          EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
          {
            Data = (object) this.Test_Plan,
            IsBusy = true
          });
          // "Back" flags the step as a backward move and targets the Run step. Any other non-null
          // argument clears the flag, and a null argument leaves the stored IsBack value as it
          // was.
          if (item != null)
          {
            if (item.ToString().Equals("Back"))
            {
              this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, (object) true);
              this.CurrentStep.NavigateToName = "Run";
            }
            else
              this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, (object) false);
          }
          // The step, with its updated parameters, is published on the shared event aggregator for
          // whatever handles step changes; the busy state is dropped right after publishing.
          EventAggManager.Publish<ProgressBarItem>(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
        finally
        {
          if (hideBusyIndicator)
          {
            this.Is_BusyModel.SetBusyIndicator(false);
            EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
            {
              Data = (object) this.Test_Plan,
              IsBusy = false
            });
          }
        }
      }
    }

    public DataCompareHistoryModelCollection DataCompareHistory_Collection
    {
      get
      {
        if (this._DataCompareHistoryModel_Collection == null)
          this._DataCompareHistoryModel_Collection = new DataCompareHistoryModelCollection();
        return this._DataCompareHistoryModel_Collection;
      }
      set
      {
        this._DataCompareHistoryModel_Collection = value;
        this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
      }
    }

    public Visibility ALMVisibilty
    {
      get
      {
        // Visibility is computed from the selected run on each read: Visible only when a run is
        // selected and its ALM_Message is non-empty.
        return this.SelectedRunHistory == null || string.IsNullOrEmpty(this.SelectedRunHistory.ALM_Message) ? Visibility.Collapsed : Visibility.Visible;
      }
      set
      {
        this._ALMVisibilty = value;
        this.OnPropertyChanged<Visibility>((Expression<Func<Visibility>>) (() => this.ALMVisibilty));
      }
    }

    public ChartModelCollection PieChartCollection
    {
      get
      {
        if (this._pieChartCollection == null)
          this._pieChartCollection = new ChartModelCollection();
        return this._pieChartCollection;
      }
      set
      {
        this._pieChartCollection = value;
        if (value != null)
        {
          // All sums every slice with a non-empty name. Each status counter sums the slices whose
          // trimmed, upper-cased name matches, so a slice counts only if its enum description
          // reads Pass, Fail, Warning, Error or Running in any letter case.
          this.All_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name != string.Empty)).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          this.Pass_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "PASS")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          this.Fail_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "FAIL")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          this.Warning_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "WARNING")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          this.Error_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "ERROR")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          this.Running_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "RUNNING")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
          // Pass only when every counted case passed. Slices Pass 8 and Fail 2 give All 10 against
          // Pass 8, so Fail; an empty chart gives 0 against 0, so Pass.
          this.Final_Status = this.All_Value != this.Pass_Value ? "Fail" : "Pass";
        }
        this.OnPropertyChanged<ChartModelCollection>((Expression<Func<ChartModelCollection>>) (() => this.PieChartCollection));
      }
    }

    public DataCompareRunModelCollection History_collection
    {
      get => this._history_collection;
      set
      {
        this._history_collection = value;
        this.OnPropertyChanged<DataCompareRunModelCollection>((Expression<Func<DataCompareRunModelCollection>>) (() => this.History_collection));
      }
    }

    /// <summary>
    /// The argument is the filter text. Detail loads and deletions call this with All to reset the
    /// grid.
    /// </summary>
    private void ResultsSelectionAction(object param)
    {
      try
      {
        // A null filter only empties the grid and leaves the counters unchanged.
        if (param == null)
        {
          this.History_collection = new DataCompareRunModelCollection();
        }
        else
        {
          string FilterString = param.ToString();
          if (this.SelectedRunHistory != null)
          {
            // Other filters compare case-insensitively against RunStatus.ToString(), the enum
            // member name, while chart labels use the enum description. For example, Fail keeps
            // the runs whose status name upper-cases to FAIL.
            if (FilterString.ToUpper() != "ALL")
              this.History_collection = new DataCompareRunModelCollection((IEnumerable<DataCompareRunModel>) this.SelectedRunHistory.Collection.Where<DataCompareRunModel>((Func<DataCompareRunModel, bool>) (r => r.RunStatus.ToString().ToUpper() == FilterString.ToUpper())));
            else
              this.History_collection = new DataCompareRunModelCollection(this.SelectedRunHistory.Collection);
          }
          else
          {
            // With no run selected, the grid empties, every counter resets to zero and the status
            // becomes None; this is the only place in this class that sets None.
            this.History_collection = new DataCompareRunModelCollection();
            this.All_Value = 0;
            this.Pass_Value = 0;
            this.Fail_Value = 0;
            this.Warning_Value = 0;
            this.Error_Value = 0;
            this.Running_Value = 0;
            this.Final_Status = "None";
          }
        }
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    public string Final_Status
    {
      get
      {
        // A null backing value is normalized to the empty string on read, so bindings never see
        // null.
        if (string.IsNullOrEmpty(this._Final_Status))
          this._Final_Status = string.Empty;
        return this._Final_Status;
      }
      set
      {
        this._Final_Status = value;
        this.OnPropertyChanged<string>((Expression<Func<string>>) (() => this.Final_Status));
      }
    }

    public int All_Value
    {
      get => this._All_Value;
      set
      {
        this._All_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.All_Value));
      }
    }

    public int Pass_Value
    {
      get => this._Pass_Value;
      set
      {
        this._Pass_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.Pass_Value));
      }
    }

    public int Fail_Value
    {
      get => this._Fail_Value;
      set
      {
        this._Fail_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.Fail_Value));
      }
    }

    public int Warning_Value
    {
      get => this._Warning_Value;
      set
      {
        this._Warning_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.Warning_Value));
      }
    }

    public int Error_Value
    {
      get => this._Error_Value;
      set
      {
        this._Error_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.Error_Value));
      }
    }

    public int Running_Value
    {
      get => this._Running_Value;
      set
      {
        this._Running_Value = value;
        this.OnPropertyChanged<int>((Expression<Func<int>>) (() => this.Running_Value));
      }
    }

    public bool Is_All_Checked
    {
      get => this._Is_All_Checked;
      set
      {
        this._Is_All_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_All_Checked));
      }
    }

    public bool Is_Pass_Checked
    {
      get => this._Is_Pass_Checked;
      set
      {
        this._Is_Pass_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_Pass_Checked));
      }
    }

    public bool Is_Fail_Checked
    {
      get => this._Is_Fail_Checked;
      set
      {
        this._Is_Fail_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_Fail_Checked));
      }
    }

    public bool Is_Warning_Checked
    {
      get => this._Is_Warning_Checked;
      set
      {
        this._Is_Warning_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_Warning_Checked));
      }
    }

    public bool Is_Error_Checked
    {
      get => this._Is_Error_Checked;
      set
      {
        this._Is_Error_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_Error_Checked));
      }
    }

    public bool Is_Running_Checked
    {
      get => this._Is_Running_Checked;
      set
      {
        this._Is_Running_Checked = value;
        this.OnPropertyChanged<bool>((Expression<Func<bool>>) (() => this.Is_Running_Checked));
      }
    }

    public DelegateCommand<string> ResultsSelectionCommand
    {
      get
      {
        if (this._resultsSelectionCommand == null)
          this._resultsSelectionCommand = new DelegateCommand<string>(new Action<string>(this.ResultsSelectionAction));
        return this._resultsSelectionCommand;
      }
    }

    public DataCompareHistoryModel SelectedRunHistory
    {
      get
      {
        // When the field is null and runs exist, the getter adopts the run with the latest Time;
        // the single-item branch returns that run trivially. With no runs the getter returns null.
        if (this._selectedRunHistory == null)
        {
          if (this.DataCompareHistory_Collection.Count > 1)
            this._selectedRunHistory = this.DataCompareHistory_Collection.OrderBy<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).LastOrDefault<DataCompareHistoryModel>();
          else if (this.DataCompareHistory_Collection.Count == 1)
            this._selectedRunHistory = this.DataCompareHistory_Collection.OrderBy<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).FirstOrDefault<DataCompareHistoryModel>();
        }
        return this._selectedRunHistory;
      }
      set
      {
        this._selectedRunHistory = value;
        // ALMVisibilty is raised alongside because its value is derived from the selected run.
        this.OnPropertyChanged<DataCompareHistoryModel>((Expression<Func<DataCompareHistoryModel>>) (() => this.SelectedRunHistory));
        this.OnPropertyChanged<Visibility>((Expression<Func<Visibility>>) (() => this.ALMVisibilty));
      }
    }

    public Telerik.Windows.Controls.DelegateCommand SelectedRunHistoryChangeCommand
    {
      get
      {
        if (this._selectedRunHistoryChangeCommand == null)
          this._selectedRunHistoryChangeCommand = new Telerik.Windows.Controls.DelegateCommand(new Action<object>(this.OnRunHistorySelectionChanged));
        return this._selectedRunHistoryChangeCommand;
      }
    }

    public void DisposeViewModel()
    {
      // Removing both static subscriptions is what lets this instance be collected, since a static
      // event keeps every subscriber reachable.
      EventsHandler.OnSendEmail -= new System.EventHandler<CommonEventArgs>(this.EventsHandler_OnSendEmail);
      EventsHandler.OnTPClosed -= new System.EventHandler<CommonEventArgs>(this.EventsHandler_OnTPClosed);
      this.Dispose();
    }

    public void RefreshModelLoaded()
    {
      // Reloads settings from the plan and merges newly saved runs. The load task is not awaited,
      // so this method returns before loading finishes, and failures are logged inside the load.
      this.Settings.LoadSettings(this.Test_Plan.Settings.ToString());
      this.LoadSavedRunHistory();
    }

    public async void OnViewModelLoaded()
    {
      try
      {
        ConfigurationHelper.SetCultureSettings();
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // With no step or parameters there is nothing to load. The finally block still clears the
        // busy state unless a detail load is still running.
        if (this.CurrentStep == null || this.CurrentStep.Parameters == null)
          return;
        // The plan is read first because the settings load dereferences it; a missing plan
        // parameter makes the next line throw, and the exception is logged.
        this.Test_Plan = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as Selvivik.Entities.TestPlan;
        this.Settings.LoadSettings(this.Test_Plan.Settings.ToString());
        this.BIModel_One = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One) as BIModel;
        this.BIModel_Two = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_Two) as BIModel;
        this.DBModel = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedDBConnection) as Selvivik.Entities.DBModel;
        // The history load runs on a pool thread. Awaiting it holds back the menu notification
        // below until the newest run has been selected.
        await Task.Run((Func<Task>) (() => this.LoadSavedRunHistory()));
        if (!GlobalSharedData.Instance.IsServer)
          EventsHandler.RaiseOnMenuSelectionChanged((object) this, new CommonEventArgs()
          {
            Tag = (object) "Run History",
            Data = (object) this.Test_Plan
          });
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        // If a detail load is still marked as running, the indicator is left for that load's own
        // finally block to clear.
        if (!this.Is_BusyModel.IsStillLoadingData)
        {
          this.Is_BusyModel.SetBusyIndicator(false);
          EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
          {
            Data = (object) this.Test_Plan,
            IsBusy = false
          });
        }
      }
    }

    private async Task LoadSavedRunHistory()
    {
      ConfigurationHelper.SetCultureSettings();
      try
      {
        Logger4Net.Write(LogLevel.Debug, "Loading run history details.");
        this.Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
        // The connection is read from the step parameters rather than from BIModel_One. The direct
        // cast throws if the stored value is not a BIModel, and a null value is passed on.
        BIModel bi_model = (BIModel) this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One);
        DataCompareHistoryModelCollection savedRuns = DBHelper.LoadRunHistory(this.Test_Plan, bi_model);
        // Only runs whose Id is not already listed are added, newest first, through the
        // dispatcher. Runs that are already present keep their existing instances.
        foreach (DataCompareHistoryModel runHistory in savedRuns.Where<DataCompareHistoryModel>((Func<DataCompareHistoryModel, bool>) (r => !this.DataCompareHistory_Collection.Select<DataCompareHistoryModel, int>((Func<DataCompareHistoryModel, int>) (c => c.Id)).ToList<int>().Contains(r.Id))).OrderByDescending<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).ToList<DataCompareHistoryModel>())
          ApplicationDispatcher.Instance.Dispatch((Action) (() => this.DataCompareHistory_Collection.Add(runHistory)));
        // The list is then replaced by a new collection sorted newest first, so new and older runs
        // share one order.
        this.DataCompareHistory_Collection = new DataCompareHistoryModelCollection((IEnumerable<DataCompareHistoryModel>) this.DataCompareHistory_Collection.OrderByDescending<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)));
        this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
        DataCompareHistoryModel run_History = this.DataCompareHistory_Collection.OrderByDescending<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).FirstOrDefault<DataCompareHistoryModel>();
        // OnRunHistorySelectionChanged is async void, so this task completes once that method
        // reaches its first await, not when the run's cases have loaded.
        await Task.Run((Action) (() => this.OnRunHistorySelectionChanged((object) run_History)));
        // The newest run is selected after its detail load has started; with no runs the selection
        // becomes null.
        this.SelectedRunHistory = this.DataCompareHistory_Collection.OrderByDescending<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).FirstOrDefault<DataCompareHistoryModel>();
      }
      catch (Exception ex)
      {
        // Errors are logged through the dispatcher because this method can run on a pool thread.
        ApplicationDispatcher.Instance.Dispatch((Action) (() => Logger4Net.WriteException(ex)));
      }
    }

    private void RefreshSelectedRun()
    {
      // The busy state is set on the calling thread so it appears at once, and set again inside
      // the worker.
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      // A dedicated background thread with a 262144-byte stack does the reload; because it is a
      // background thread, it does not keep the process alive on exit.
      new Thread((ThreadStart) (() =>
      {
        try
        {
          this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
          EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
          {
            Data = (object) this.Test_Plan,
            IsBusy = true
          });
          ConfigurationHelper.SetCultureSettings();
          // Uses BIModel_One rather than the parameter lookup used in LoadSavedRunHistory. Only
          // runs with unlisted Ids are added, and they are appended in load order rather than
          // re-sorted.
          foreach (DataCompareHistoryModel run in DBHelper.LoadRunHistory(this.Test_Plan, this.BIModel_One).Where<DataCompareHistoryModel>((Func<DataCompareHistoryModel, bool>) (r => !((IEnumerable<int>) this.DataCompareHistory_Collection.Select<DataCompareHistoryModel, int>((Func<DataCompareHistoryModel, int>) (c => c.Id)).ToList<int>()).Contains<int>(r.Id))).ToList<DataCompareHistoryModel>())
            ApplicationDispatcher.Instance.Dispatch((Action) (() => this.DataCompareHistory_Collection.Add(run)));
          ApplicationDispatcher.Instance.Dispatch((Action) (() =>
          {
            this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
            // Selection and the detail reload run together on the dispatcher. The run with the
            // latest Time is selected, whatever its position in the list, and then its cases load.
            if (this.DataCompareHistory_Collection.Count > 1)
              this.SelectedRunHistory = this.DataCompareHistory_Collection.OrderBy<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).LastOrDefault<DataCompareHistoryModel>();
            else if (this.DataCompareHistory_Collection.Count == 1)
              this.SelectedRunHistory = this.DataCompareHistory_Collection.OrderBy<DataCompareHistoryModel, DateTime>((Func<DataCompareHistoryModel, DateTime>) (o => o.Time)).FirstOrDefault<DataCompareHistoryModel>();
            this.OnRunHistorySelectionChanged((object) this.SelectedRunHistory);
          }));
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
          Logger4Net.Write(LogLevel.Error, ex.StackTrace);
        }
        finally
        {
          // The worker's finally clears the busy state, whether or not the dispatched selection
          // work has run by then.
          this.Is_BusyModel.SetBusyIndicator(false);
          EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
          {
            Data = (object) this.Test_Plan,
            IsBusy = false
          });
        }
      }), 262144)
      {
        IsBackground = true
      }.Start();
    }

    private async void OnRunHistorySelectionChanged(object param)
    {
      ConfigurationHelper.SetCultureSettings();
      // Anything other than a history model is ignored, including the null passed when no run
      // remains.
      if (param == null || !(param is DataCompareHistoryModel))
        return;
      Logger4Net.Write(LogLevel.Debug, "Loading run history details for selected run.");
      this.Is_BusyModel.ChangeMessage("Loading run history details for selected run.. Please wait...");
      DataCompareHistoryModel runHistory = (DataCompareHistoryModel) param;
      this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
      // Details load only for a stored run (Id above zero) and only when no other detail load is
      // in progress. The grid is reset to All in either case and shows SelectedRunHistory's cases,
      // which need not be this argument's.
      if (runHistory != null && runHistory.Id > 0 && !this.Is_BusyModel.IsStillLoadingData)
      {
        await this.LoadRunHistoryDataCompare(runHistory);
        ApplicationDispatcher.Instance.Dispatch((Action) (() => this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection))));
      }
      this.ResultsSelectionAction((object) "All");
    }

    private async Task LoadRunHistoryDataCompare(DataCompareHistoryModel Sel_runHistory)
    {
      ConfigurationHelper.SetCultureSettings();
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      // IsStillLoadingData is the guard checked by OnRunHistorySelectionChanged and by the
      // busy-clearing finally blocks. It is cleared in the finally as well, so an exception cannot
      // leave it set.
      this.Is_BusyModel.IsStillLoadingData = true;
      try
      {
        Logger4Net.Write(LogLevel.Debug, "Subject Area Load Run History.");
        // The run is looked up again by Id in the current list, so cases are loaded into the
        // instance the list holds, even if the argument is a different object with the same Id.
        DataCompareHistoryModel runHistory = this.DataCompareHistory_Collection.Where<DataCompareHistoryModel>((Func<DataCompareHistoryModel, bool>) (r => r.Id == Sel_runHistory.Id)).FirstOrDefault<DataCompareHistoryModel>();
        BIModel bi_model = (BIModel) this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One);
        if (runHistory != null)
        {
          // Case loading runs on a pool thread; afterwards the run's Collection is read to rebuild
          // the grid, with the filter reset to All.
          await Task.Run((Action) (() => DBHelper.LoadRunTestCases(bi_model, runHistory)));
          this.Is_All_Checked = true;
          this.Is_Pass_Checked = false;
          this.Is_Fail_Checked = false;
          this.Is_Warning_Checked = false;
          this.Is_Error_Checked = false;
          this.Is_Running_Checked = false;
          this.History_collection = new DataCompareRunModelCollection(runHistory.Collection);
        }
        this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
        ApplicationDispatcher.Instance.Dispatch((Action) (() =>
        {
          // The chart is rebuilt on the dispatcher. Cases are grouped by RunStatus, and each group
          // becomes a slice named by the status's enum description, with its case count as both
          // Value and Count.
          ChartModelCollection chartCollection = new ChartModelCollection();
          string[] colors = new string[12]
          {
            "#FF8EBC00",
            "#FF25A0DA",
            "#FFEB7A2A",
            "#FFD8E404",
            "#FF309B46",
            "#FF16ABA9",
            "#FFF3AB9D",
            "#FFC3AB9D",
            "#FF13FB9D",
            "#FF93FB9D",
            "#FF93FB9D",
            "#FF478926"
          };
          this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
          var statusCounts = runHistory.Collection.GroupBy(r => new
          {
            RunStatus = r.RunStatus
          }).Select(grp => new
          {
            DisplayName = EnumHelper.GetEnumDescription((Enum) grp.Key.RunStatus),
            RunStatus = grp.Key.RunStatus,
            Count = grp.Count<DataCompareRunModel>()
          }).ToList();
          // The twelve palette entries are taken by position, in order of each status's first
          // appearance among the cases. If the first case is Fail and a later one Pass, Fail gets
          // the first entry and Pass the second.
          int index = 0;
          foreach (var statusCount in statusCounts)
          {
            chartCollection.Add(new ChartModel()
            {
              Value = (double) statusCount.Count,
              Count = statusCount.Count,
              Name = statusCount.DisplayName,
              Color = (Brush) new SolidColorBrush(HexToColor.GetColorFromHexString(colors[index]))
            });
            ++index;
          }
          // Assigning the collection runs the setter that recomputes the six counters and
          // Final_Status.
          this.PieChartCollection = chartCollection;
        }));
        this.Is_BusyModel.IsStillLoadingData = false;
      }
      catch (Exception ex)
      {
        ApplicationDispatcher.Instance.Dispatch((Action) (() => Logger4Net.WriteException(ex)));
      }
      finally
      {
        this.Is_BusyModel.IsStillLoadingData = false;
        this.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = false
        });
      }
    }

    private void CreateExcelDifferences(string benchmark, string result, string diff)
    {
      // Hands the benchmark, result and difference file paths to ExcelDifferencesView in a 900 by
      // 700 dialog owned by the main window.
      new RadWindow()
      {
        Height = 700.0,
        Width = 900.0,
        Owner = (ContentControl) Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner,
        Content = (object) new ExcelDifferencesView(benchmark, result, diff)
        {
          HorizontalAlignment = HorizontalAlignment.Stretch,
          VerticalAlignment = VerticalAlignment.Stretch
        }
      }.ShowDialog();
    }

    public string CreatePdfFile(byte[] data)
    {
      // Each call writes a new GUID-named file under the Report folder of the application
      // directory, creating the folder when needed.
      string path = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
      string str = Path.Combine(path, Guid.NewGuid().ToString() + ".pdf");
      // If a file with that name already existed, the method would return the empty string without
      // writing.
      if (!File.Exists(str))
      {
        if (!Directory.Exists(path))
          Directory.CreateDirectory(path);
        // Returns the path on success and the empty string on any write failure, including null
        // data, whose Length read throws inside the try; callers treat the empty string as
        // failure.
        try
        {
          using (FileStream fileStream = new FileStream(str, FileMode.Create, FileAccess.Write))
          {
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
          }
          return str;
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
      }
      return string.Empty;
    }

    private async void ViewResultData(object item)
    {
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
        if (item is DataCompareRunModel)
        {
          DataCompareRunModel runModel = item as DataCompareRunModel;
          // DefaultFormat picks the viewer: DATA opens the grid view, PDF runs an external
          // comparison, EXCEL2003 or EXCEL2007 compares workbooks, and any other value shows
          // nothing. A null format throws and ends in the generic alert.
          if (runModel.Model.DefaultFormat.ToUpper().Equals("DATA"))
          {
            // The grid dialog receives the run model and the plan.
            RadWindow radWindow = new RadWindow()
            {
              Header = (object) "Results",
              Height = 700.0,
              Width = 900.0,
              Owner = (ContentControl) Application.Current.MainWindow,
              WindowStartupLocation = WindowStartupLocation.CenterOwner,
              ResizeMode = ResizeMode.CanResize,
              Content = (object) new RunResultView(item as DataCompareRunModel, this.Test_Plan)
              {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
              }
            };
            radWindow.ShowDialog();
          }
          else
          {
            if (runModel.Model.DefaultFormat.ToUpper().Equals("PDF"))
            {
              // The PDF path requires diffpdf.exe in the executing directory even when the
              // command-line tool does the comparison; without the file, only a debug line is
              // logged.
              string diffPdfPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
              if (File.Exists(diffPdfPath))
              {
                // Source and target bytes are written to temporary PDFs. If either write fails,
                // the looked-up message is only logged and no window opens.
                string benchmarkfile = this.CreatePdfFile(runModel.Model.Source_Data);
                string targetfile = this.CreatePdfFile(runModel.Model.Target_Data);
                string message = string.Empty;
                if (string.IsNullOrEmpty(benchmarkfile))
                {
                  message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
                  Logger4Net.Write(LogLevel.Debug, message);
                }
                else if (string.IsNullOrEmpty(targetfile))
                {
                  message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
                  Logger4Net.Write(LogLevel.Debug, message);
                }
                else
                {
                  string appearanceString = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                  string textString = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                  string comparePdfDirectory = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
                  string pathr = Path.Combine(comparePdfDirectory, "comparepdfcmd.exe");
                  string reportDirectory = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
                  // Each comparison gets its own GUID-named output folder under Report, so earlier
                  // results are not mixed into the search for output files below.
                  string destDirName = Path.Combine(reportDirectory, Guid.NewGuid().ToString());
                  if (!Directory.Exists(destDirName))
                    Directory.CreateDirectory(destDirName);
                  // Only the exact Type value Appearance chooses the appearance string; every
                  // other value chooses the text string.
                  string compareType = this.Settings.CompareType.Type == "Appearance" ? appearanceString : textString;
                  bool useDiffPdf = false;
                  // A missing or unparsable UseDiffPDF value counts as false and selects the
                  // command-line tool.
                  bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useDiffPdf);
                  if (useDiffPdf)
                  {
                    // The diff tool is started and not waited for; this branch shows no window of
                    // its own.
                    await Task.Run((Action) (() =>
                    {
                      if (!File.Exists(diffPdfPath))
                        return;
                      string arguments = string.Format("{0} \"{1}\" \"{2}\"", (object) compareType, (object) benchmarkfile, (object) targetfile);
                      ProcessStartInfo processStartInfo = new ProcessStartInfo(diffPdfPath, arguments);
                      Process.Start(processStartInfo);
                    }));
                  }
                  else
                  {
                    string opacityText = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
                    double opacity = Convert.ToDouble(opacityText);
                    string dpiText = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
                    double dpi = Convert.ToDouble(dpiText);
                    string color = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
                    string argument1 = string.Empty;
                    string viewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
                    // The argument string reads: -c with the compare string, -opacity, -viewport,
                    // -color, -dpi and -s with the quoted output folder, then the quoted source
                    // and target paths. The TEXT test ignores letter case and surrounding spaces.
                    if (this.Settings.CompareType.Type.ToUpper().Trim() == "TEXT")
                      argument1 = string.Format("{0} \"{1}\" \"{2}\" ", (object) ("-c " + textString + "  -opacity  " + (object) opacity + " -viewport " + viewport + " -color " + color + " -dpi " + (object) dpi + " -s \"" + destDirName + "\""), (object) benchmarkfile, (object) targetfile);
                    else
                      argument1 = string.Format("{0} \"{1}\" \"{2}\" ", (object) ("-c " + appearanceString + "  -opacity  " + (object) opacity + " -viewport " + viewport + " -color " + color + " -dpi " + (object) dpi + " -s \"" + destDirName + "\""), (object) benchmarkfile, (object) targetfile);
                    // Source coordinates are appended as -coordinates and target coordinates as a
                    // second -viewport after the file paths; the viewer below receives the same
                    // pair as Src_coordinates and Src_Viewport.
                    if (!string.IsNullOrEmpty(runModel.Model.Source_Coordinates))
                      argument1 = argument1 + " -coordinates " + runModel.Model.Source_Coordinates;
                    if (!string.IsNullOrEmpty(runModel.Model.Target_Coordinates))
                      argument1 = argument1 + " -viewport " + runModel.Model.Target_Coordinates;
                    await Task.Run((Action) (() =>
                    {
                      try
                      {
                        // A tool failure is only logged; the search below then finds whatever PDFs
                        // the tool left, possibly none.
                        Selvivik.Data.RunCommands.GetCommandOutputSimple(new ProcessStartInfo(pathr, argument1), true);
                      }
                      catch (Exception ex)
                      {
                        Logger4Net.WriteException(ex);
                      }
                    }));
                    string searchPattern = "*.pdf";
                    DirectoryInfo directoryInfo = new DirectoryInfo(destDirName);
                    FileInfo[] resultFiles = directoryInfo.GetFiles(searchPattern);
                    // With no output PDFs nothing is shown. Each output is matched by containing
                    // the temporary file name of its input; if one is missing, FirstOrDefault
                    // yields null and the FullName read throws into the generic alert.
                    if (((IEnumerable<FileInfo>) resultFiles).Count<FileInfo>() > 0)
                    {
                      string fullName1 = ((IEnumerable<FileInfo>) resultFiles).Where<FileInfo>((Func<FileInfo, bool>) (r => r.Name.Contains(Path.GetFileName(benchmarkfile)))).FirstOrDefault<FileInfo>().FullName;
                      string fullName2 = ((IEnumerable<FileInfo>) resultFiles).Where<FileInfo>((Func<FileInfo, bool>) (r => r.Name.Contains(Path.GetFileName(targetfile)))).FirstOrDefault<FileInfo>().FullName;
                      DiffPDFViwer_zoom diffPdfViwerZoom = new DiffPDFViwer_zoom(fullName1, fullName2, this.Settings.CompareType.Type);
                      diffPdfViwerZoom.Src_Path = benchmarkfile;
                      diffPdfViwerZoom.Trg_Path = targetfile;
                      diffPdfViwerZoom.Src_coordinates = runModel.Model.Source_Coordinates;
                      diffPdfViwerZoom.Src_Viewport = runModel.Model.Target_Coordinates;
                      diffPdfViwerZoom.Report_A = "Source Result";
                      diffPdfViwerZoom.Report_B = "Target Result";
                      new RadWindow()
                      {
                        Header = (object) "PDF Differences",
                        Height = 700.0,
                        Width = 1200.0,
                        Owner = (ContentControl) Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        ResizeMode = ResizeMode.CanResize,
                        Content = (object) diffPdfViwerZoom
                      }.ShowDialog();
                    }
                  }
                }
              }
              else
                Logger4Net.Write(LogLevel.Debug, "Diffpdf file is missing");
            }
            else if (string.Equals((item as DataCompareRunModel).Model.DefaultFormat, "EXCEL2003", StringComparison.OrdinalIgnoreCase) || string.Equals((item as DataCompareRunModel).Model.DefaultFormat, "EXCEL2007", StringComparison.OrdinalIgnoreCase))
            {
              // EXCEL2003 uses .xls; EXCEL2007 uses .xlsx only when UseXLSXfor2007 parses as true.
              string excelExt = ".xls";
              if (runModel.Model.DefaultFormat.ToUpper().Equals("EXCEL2007"))
              {
                bool result = false;
                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out result);
                if (result)
                  excelExt = ".xlsx";
                else
                  excelExt = ".xls";
              }
              Workbook differences = new Workbook();
              Workbook Benchmark = new Workbook();
              Workbook Result = new Workbook();
              string benchmarkfile = string.Empty;
              string targetfile = string.Empty;
              string diff_file = string.Empty;
              // On a pool thread, both byte arrays are written as workbook files, converted to
              // .xlsx and imported. A differences workbook is computed, and all three are exported
              // as new .xlsx files whose paths go to the difference view.
              await Task.Run((Action) (() =>
              {
                ExcelCompare excelCompare = new ExcelCompare();
                benchmarkfile = excelCompare.CreateExcelFile(runModel.Model.Source_Data, excelExt);
                targetfile = excelCompare.CreateExcelFile(runModel.Model.Target_Data, excelExt);
                benchmarkfile = excelCompare.ConvertXLStoXLSX(benchmarkfile);
                targetfile = excelCompare.ConvertXLStoXLSX(targetfile);
                XlsxFormatProvider xlsxFormatProvider = new XlsxFormatProvider();
                using (FileStream fileStream = new FileStream(benchmarkfile, FileMode.Open))
                  Benchmark = xlsxFormatProvider.Import((Stream) fileStream);
                using (FileStream fileStream = new FileStream(targetfile, FileMode.Open))
                  Result = xlsxFormatProvider.Import((Stream) fileStream);
                differences = excelCompare.PopulateDifferences_workbook(Benchmark, Result);
                benchmarkfile = excelCompare.CreateExcelFile(xlsxFormatProvider.Export(Benchmark), ".xlsx");
                targetfile = excelCompare.CreateExcelFile(xlsxFormatProvider.Export(Result), ".xlsx");
                diff_file = excelCompare.CreateExcelFile(xlsxFormatProvider.Export(differences), ".xlsx");
              }));
              // The view opens only after the worker finishes; an exception in the worker ends in
              // the generic alert instead.
              this.CreateExcelDifferences(benchmarkfile, targetfile, diff_file);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure in the viewers shows one generic alert looked up by message code, and logs
        // both that message and the exception, all on the dispatcher.
        ApplicationDispatcher.Instance.Dispatch((Action) (() =>
        {
          RadWindow.Alert(new DialogParameters()
          {
            Content = (object) new TextBlock()
            {
              MaxWidth = 350.0,
              TextWrapping = TextWrapping.Wrap,
              Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString()
            },
            Header = (object) "Alert",
            Owner = (ContentControl) Application.Current.MainWindow
          });
          Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
          Logger4Net.WriteException(ex);
        }));
      }
      finally
      {
        // The busy indicator is cleared through the dispatcher, whichever branch ran or failed.
        ApplicationDispatcher.Instance.Dispatch((Action) (() => this.Is_BusyModel.SetBusyIndicator(false)));
      }
    }

    public DelegateCommand<object> BrowseReportUrlCommand
    {
      get
      {
        if (this._browseReportUrlCommand == null)
          this._browseReportUrlCommand = new DelegateCommand<object>(new Action<object>(this.BrowseReportUrlAction));
        return this._browseReportUrlCommand;
      }
    }

    /// <summary>
    /// Passes the argument's text to Process.Start. With no try here, a null argument or a failed
    /// start propagates out of the command.
    /// </summary>
    private void BrowseReportUrlAction(object obj) => Process.Start(obj.ToString());

    private void RemoveTestPlanRuns(object param)
    {
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // Read before any dialog opens, so the confirmation callbacks delete with the connection
        // that was present at click time.
        BIModel bi_model = (BIModel) this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection_One);
        Logger4Net.Write(LogLevel.Debug, string.Format("Removing selected test plan runs"));
        try
        {
          // All requires at least one listed run, and Selected requires a selected run. Any other
          // argument, or an unmet condition, deletes nothing but still runs the refresh below. A
          // null argument throws at ToString and is logged.
          if (param.ToString() == "All" && this.DataCompareHistory_Collection.Count > 0)
          {
            this.Is_BusyModel.ChangeMessage(string.Format("Removing complete test plan runs"));
            RadWindow.Confirm(new DialogParameters()
            {
              Owner = (ContentControl) Application.Current.MainWindow,
              DialogStartupLocation = WindowStartupLocation.CenterOwner,
              Content = (object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV205").ToString(),
              Closed = (EventHandler<WindowClosedEventArgs>) ((s, args) =>
              {
                bool? dialogResult = args.DialogResult;
                // Deletion proceeds only when the dialog result is true; a false or null result
                // does nothing.
                if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
                  return;
                // Rows are removed from the database first, then the list is cleared.
                // FirstOrDefault on the empty list selects null, so the grid empties and the
                // counters reset to None.
                DBHelper.RemoveAllTestPlanRuns(this.Test_Plan, bi_model);
                this.DataCompareHistory_Collection.Clear();
                Logger4Net.Write(LogLevel.Debug, "Cleared all runs.");
                this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
                this.SelectedRunHistory = this.DataCompareHistory_Collection.FirstOrDefault<DataCompareHistoryModel>();
                this.OnRunHistorySelectionChanged((object) this.SelectedRunHistory);
                this.ResultsSelectionAction((object) "All");
              })
            });
          }
          else if (param.ToString() == "Selected" && this.SelectedRunHistory != null)
          {
            // Captured so the callback deletes the run that was selected at the click, even if
            // SelectedRunHistory changes before the dialog closes.
            DataCompareHistoryModel selectedRun = this.SelectedRunHistory;
            this.Is_BusyModel.ChangeMessage(string.Format("Removing selected test plan runs"));
            RadWindow.Confirm(new DialogParameters()
            {
              Owner = (ContentControl) Application.Current.MainWindow,
              DialogStartupLocation = WindowStartupLocation.CenterOwner,
              Content = (object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV206").ToString(),
              Closed = (EventHandler<WindowClosedEventArgs>) ((s, args) =>
              {
                bool? dialogResult = args.DialogResult;
                if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
                  return;
                DBHelper.RemoveSelectedTestPlanRun(selectedRun, bi_model);
                Logger4Net.Write(LogLevel.Debug, selectedRun.TP_Name + " " + (object) selectedRun.Time + " removed.");
                // After the database delete, the run leaves the list and the first remaining run
                // is selected; when the list is sorted newest first, that is the newest run.
                this.DataCompareHistory_Collection.Remove(selectedRun);
                this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
                this.SelectedRunHistory = this.DataCompareHistory_Collection.FirstOrDefault<DataCompareHistoryModel>();
                this.OnRunHistorySelectionChanged((object) this.SelectedRunHistory);
                this.ResultsSelectionAction((object) "All");
              })
            });
          }
          // These lines run after the if/else whichever branch was taken, selecting the first
          // listed run and reloading its cases and the grid.
          this.OnPropertyChanged<DataCompareHistoryModelCollection>((Expression<Func<DataCompareHistoryModelCollection>>) (() => this.DataCompareHistory_Collection));
          this.SelectedRunHistory = this.DataCompareHistory_Collection.FirstOrDefault<DataCompareHistoryModel>();
          this.OnRunHistorySelectionChanged((object) this.SelectedRunHistory);
          this.ResultsSelectionAction((object) "All");
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
        finally
        {
          // The busy state stays while a detail load is still running, and that load's finally
          // block clears it.
          if (!this.Is_BusyModel.IsStillLoadingData)
          {
            this.Is_BusyModel.SetBusyIndicator(false);
            EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
            {
              Data = (object) this.Test_Plan,
              IsBusy = false
            });
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
