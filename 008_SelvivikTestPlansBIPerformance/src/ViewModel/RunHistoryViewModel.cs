/*
 * Drives the run-history screen of a BI performance test plan. It loads the plan's saved runs,
 * narrows them to a time range and a page, and exposes the filtered run rows, per-status totals
 * and two chart series to the view. Setting StartRunHistory, EndRunHistory or SelectedRun calls
 * OnRunHistorySelectionChanged. That starts LoadTestCasesData, which fills each run's results in
 * the background and then rebuilds the page list, the page rows and the charts on the UI thread.
 * CurrentStep must carry the test plan and selected BI user before OnViewModelLoaded runs.
 */
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using Selvivik.TestPlans.BIPerformance.Views;
using Microsoft.Practices.Prism.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

#nullable disable
namespace Selvivik.TestPlans.BIPerformance.ViewModel;

/// <summary>
/// Every busy period here pairs Is_BusyModel.SetBusyIndicator with
/// EventsHandler.RaiseOnBusyCursorChanged for Test_Plan, once to switch on and once in a finally
/// block to switch off, so the local indicator and the plan-wide cursor stay in step; new actions
/// should keep that pairing.
/// </summary>
public class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
{
  private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;
  private Selvivik.Common.Command.DelegateCommand<object> _ViewTextCommand;
  private Telerik.Windows.Controls.DelegateCommand _ViewErrorMessageCommand;
  private Selvivik.Common.Command.DelegateCommand<object> _addPagesCommand;
  private Telerik.Windows.Controls.DelegateCommand _SendEmailCommand;
  /// <summary>
  /// Created on first read of Settings; OnViewModelLoaded fills it from the plan's stored settings
  /// text.
  /// </summary>
  private PerformanceSettings _settings;
  private BIModelCollection _userCollection;
  /// <summary>
  /// Placeholder until OnViewModelLoaded replaces it with the plan taken from CurrentStep, where an
  /// 'as' cast can leave it null.
  /// </summary>
  private TestPlan _testPlan = new TestPlan();
  private Selvivik.Common.Command.DelegateCommand _refreshRunHistoryCommand;
  private Selvivik.Common.Command.DelegateCommand<object> _viewResultCommand;
  private Selvivik.Common.Command.DelegateCommand<object> _ViewMetricsCommand;
  private Selvivik.Common.Command.DelegateCommand<object> _removeTestPlanRunsCommand;
  /// <summary>
  /// Placeholder until OnViewModelLoaded replaces it with the selected BI user from CurrentStep;
  /// its BI type chooses the connection check and file sniffing.
  /// </summary>
  private BIModel _bIModel = new BIModel();
  private IsBusyModel _Is_busyModel;
  private ProgressBarItem _currentStep;
  /// <summary>
  /// Every run loaded for this plan and connection. The date range filters this list, and deleting
  /// runs removes entries from it.
  /// </summary>
  private PerformanceHistoryModelCollection _PerformanceModelHistory_Collection;
  /// <summary>
  /// Page choices: an 'All Pages' entry with TestCaseId -100 first, then one entry per distinct
  /// page found in the in-range runs.
  /// </summary>
  private PerformanceModelCollection _PageCollection = new PerformanceModelCollection();
  private PerformanceModel _Selected_Page;
  /// <summary>
  /// Run rows of the in-range runs, narrowed to the selected page and sorted newest first; the
  /// status filter, run-to-run deltas and pie chart all read from it.
  /// </summary>
  private PerformanceRunModelCollection _SelectedHistory_RunCollection;
  /// <summary>
  /// Runs whose time falls inside the chosen range, with their run rows loaded by
  /// LoadTestCasesData.
  /// </summary>
  private PerformanceHistoryModelCollection _SelectedHistory_Collection;
  /// <summary>
  /// Rows shown in the results grid after the status filter; the email handler also sends exactly
  /// these rows.
  /// </summary>
  private PerformanceRunModelCollection _history_collection = new PerformanceRunModelCollection();
  /// <summary>
  /// Pie slices, one per run status, whose setter also recomputes the status totals.
  /// </summary>
  private ChartModelCollection _pieChartCollection;
  private string _Final_Status;
  /// <summary>
  /// Totals shown beside the pie chart; they are written by the PieChartCollection setter and
  /// zeroed when no rows are in range.
  /// </summary>
  private int _All_Value;
  private int _Pass_Value;
  private int _Fail_Value;
  private int _Warning_Value;
  private int _Error_Value;
  private int _Running_Value;
  /// <summary>
  /// Status filter toggles; ProcessSelectedPageData resets them to All whenever the page data is
  /// rebuilt.
  /// </summary>
  private bool _Is_All_Checked;
  private bool _Is_Pass_Checked;
  private bool _Is_Fail_Checked;
  private bool _Is_Warning_Checked;
  private bool _Is_Error_Checked;
  private bool _Is_Running_Checked;
  private Selvivik.Common.Command.DelegateCommand<string> _resultsSelectionCommand;
  /// <summary>
  /// Line-chart points: page durations per run, or the per-run average for All Pages.
  /// </summary>
  private ChartModelCollection _ChartCollection;
  /// <summary>
  /// Range bounds, which start at construction time; the setters reload data, while SelectedRun
  /// writes these fields directly.
  /// </summary>
  private DateTime _startRunHistory = DateTime.Now;
  private DateTime _endRunHistory = DateTime.Now;
  private Selvivik.Common.Command.DelegateCommand<object> _viewRunMetaDataCommand;
  private PerformanceHistoryModel _selectedRun;

  /// <summary>
  /// Each command property builds its command on first read and returns that same instance
  /// afterwards, so every binding shares one object.
  /// </summary>
  public Selvivik.Common.Command.DelegateCommand<string> NavigationCommand
  {
    get
    {
      if (this._navigationCommand == null)
        this._navigationCommand = new Selvivik.Common.Command.DelegateCommand<string>(new Action<string>(this.NavigationAction));
      return this._navigationCommand;
    }
  }

  public Selvivik.Common.Command.DelegateCommand<object> ViewTextCommand
  {
    get
    {
      if (this._ViewTextCommand == null)
        this._ViewTextCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.ViewDescriptionAction));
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

  /// <summary>
  /// Shows a run's stored message in a text window. A PerformanceRunModel supplies its Message, and
  /// a string argument is shown as it is.
  /// </summary>
  private void ViewErrorMessageAction(object item)
  {
    this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
    EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
    {
      Data = (object) this.Test_Plan,
      IsBusy = true
    });
    try
    {
      string s1 = string.Empty;
      // Any other argument type leaves the text empty and falls through to the empty-message
      // branch.
      if (item is PerformanceRunModel)
      {
        PerformanceRunModel performanceRunModel = (PerformanceRunModel) item;
        s1 = performanceRunModel.Message;
      }
      else if (item is string)
        s1 = item.ToString();
      if (string.IsNullOrEmpty(s1))
      {
        // An empty string argument is ignored silently; only an item with no message gets the
        // alert.
        if (!(item is string))
          RadWindow.Alert(new DialogParameters()
          {
            Header = (object) "Alert",
            Content = (object) "No message found for selected item.",
            Owner = (ContentControl) Application.Current.MainWindow
          });
      }
      else
        this.ViewXml(true, s1, "Message");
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

  public Selvivik.Common.Command.DelegateCommand<object> AddPagesCommand
  {
    get
    {
      if (this._addPagesCommand == null)
        this._addPagesCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.BrowseAndAddPages));
      return this._addPagesCommand;
    }
  }

  /// <summary>
  /// Both events are static on EventsHandler, so every open run-history view model receives every
  /// raise and has to filter for its own plan.
  /// </summary>
  public RunHistoryViewModel()
  {
    // These subscriptions to shared events are removed in DisposeViewModel when the plan's tab closes.
    EventsHandler.OnSendEmail += new EventHandler<CommonEventArgs>(this.EventsHandler_OnSendEmail);
    EventsHandler.OnTPClosed += new EventHandler<CommonEventArgs>(this.EventsHandler_OnTPClosed);
  }

  /// <summary>
  /// Ends this view model only for the exact plan being closed. Id and Name must both match, and
  /// e.Close must be set, so other plans' tabs closing leave it alone.
  /// </summary>
  private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
  {
    TestPlan plan = e.Data as TestPlan;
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

  /// <summary>
  /// Opens the email-address dialog for this plan with Id 0; the actual send happens when the
  /// dialog raises OnSendEmail, which EventsHandler_OnSendEmail handles.
  /// </summary>
  private void SendEmailAction(object obj)
  {
    try
    {
      ScrollViewer scrollViewer = new ScrollViewer();
      RadWindow radWindow = new RadWindow();
      ((HeaderedContentControl) radWindow).Header = (object) "Add Email Id";
      ((WindowBase) radWindow).Owner = (ContentControl) Application.Current.MainWindow;
      radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      ((WindowBase) radWindow).ResizeMode = ResizeMode.CanResizeWithGrip;
      EmailViewer emailViewer = new EmailViewer()
      {
        Is_Email = true,
        Id = 0,
        Plan = this.Test_Plan
      };
      scrollViewer.Content = (object) emailViewer;
      ((ContentControl) radWindow).Content = (object) emailViewer;
      radWindow.ShowDialog();
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Turns run rows into a twelve-column table for the notification email. It adds all columns
  /// first, then one row per run, reading page fields through run.Model and connection fields
  /// through Model.BIModel.
  /// </summary>
  private DataTable Format_Run_Data(PerformanceRunModelCollection run_Notify_Collection)
  {
    DataTable dataTable = new DataTable();
    // Logs the row count before the table is built, so the log shows how many rows the email
    // should contain.
    Logger4Net.Write(LogLevel.Info, $"[dashboard] {this.Test_Plan.Name} Email Notify begin. count {run_Notify_Collection.Count}");
    dataTable.Columns.Add(new DataColumn("Id"));
    dataTable.Columns.Add(new DataColumn("Page Type"));
    dataTable.Columns.Add(new DataColumn("Path"));
    dataTable.Columns.Add(new DataColumn("Page"));
    dataTable.Columns.Add(new DataColumn("Format"));
    dataTable.Columns.Add(new DataColumn("Connection"));
    dataTable.Columns.Add(new DataColumn("User"));
    dataTable.Columns.Add(new DataColumn("Run Status"));
    dataTable.Columns.Add(new DataColumn("Run Duration (Sec)"));
    dataTable.Columns.Add(new DataColumn("SLA (Sec)"));
    dataTable.Columns.Add(new DataColumn("Error"));
    dataTable.Columns.Add(new DataColumn("Parameters"));
    DataRow row = (DataRow) null;
    foreach (PerformanceRunModel runNotifyCollection in (Collection<PerformanceRunModel>) run_Notify_Collection)
    {
      row = dataTable.NewRow();
      row["Id"] = (object) runNotifyCollection.Model.TestCaseId;
      row["Page Type"] = (object) runNotifyCollection.Model.Model_type;
      row["Path"] = (object) runNotifyCollection.Model.PagePath;
      row["Page"] = (object) runNotifyCollection.Model.PageName;
      row["Format"] = (object) runNotifyCollection.Model.SelectedFormat;
      row["Connection"] = (object) runNotifyCollection.Model.BIModel.DisplayName;
      row["User"] = (object) runNotifyCollection.Model.BIModel.ActualUserName;
      row["Run Status"] = (object) runNotifyCollection.RunStatus;
      row["Run Duration (Sec)"] = (object) runNotifyCollection.RunDuration;
      row["SLA (Sec)"] = (object) runNotifyCollection.Model.SLA_Time;
      row["Error"] = (object) runNotifyCollection.Message;
      row["Parameters"] = (object) runNotifyCollection.Model.Parameters;
      dataTable.Rows.Add(row);
    }
    return dataTable;
  }

  /// <summary>
  /// Sends the email for this plan only when the event's plan id matches and the currently selected
  /// tab shows a plan with the same name. Because the event is static, this check keeps several
  /// open run-history screens from each sending a copy.
  /// </summary>
  private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
  {
    try
    {
      // A direct cast: an event whose Plan is not a TestPlan throws here and is caught by the
      // outer handler.
      TestPlan plan = (TestPlan) e.Plan;
      if (plan.Id != this.Test_Plan.Id || TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>) (r => r.IsSelected)).FirstOrDefault<TabModel>() == null || TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>) (r => r.IsSelected)).FirstOrDefault<TabModel>().TestPlan.Name != this.Test_Plan.Name)
        return;
      int id = e.Id;
      // Needs both an address in Tag and the IsEmail flag; other OnSendEmail raises are ignored.
      if (e.Tag == null || !e.IsEmail)
        return;
      string emailId = e.Tag.ToString().Trim();
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Sending Email Notifications");
        // Builds the table from History_collection, so the email carries whatever page and status
        // filter is currently shown.
        DataTable dataTable = this.Format_Run_Data(this.History_collection);
        TreeModelData.Instance.SendNotificationEmail(dataTable, this.Test_Plan, emailId, id);
        Logger4Net.Write(LogLevel.Info, $"[report] {this.Test_Plan.Name} Email Notifications sent.");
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

  /// <summary>
  /// Reading creates default settings on demand. Writing also stores the value in CurrentStep's
  /// parameters, so CurrentStep must already be set before assigning.
  /// </summary>
  public PerformanceSettings Settings
  {
    get
    {
      if (this._settings == null)
        this._settings = new PerformanceSettings();
      return this._settings;
    }
    set
    {
      this._settings = value;
      this.CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, (object) value);
      this.OnPropertyChanged<PerformanceSettings>((Expression<Func<PerformanceSettings>>) (() => this.Settings));
    }
  }

  /// <summary>
  /// Recomputed on every read from the current BIModel's mapping, so it always reflects the
  /// connection in use.
  /// </summary>
  public BIModelCollection UserCollection
  {
    get => TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);
  }

  /// <summary>
  /// Checks sessions for every user of the current mapping, using the service context that matches
  /// the BI software type. Types not listed leave the result true, so browsing proceeds without a
  /// check.
  /// </summary>
  private async Task<bool> CheckConnections()
  {
    bool flag = true;
    List<BIModel> usersList = this.UserCollection.ToList<BIModel>();
    if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
      flag = await BIServiceContext.Instance.CheckBISession(usersList);
    else if (this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
      flag = await SAPBOServiceContext.Instance.CheckBISession(usersList);
    else if (this.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
      flag = await CognosServiceContext.Instance.CheckBISession(usersList);
    else if (this.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
      flag = await TableauServiceContext.Instance.CheckBISession(usersList, false);
    else if (this.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
      flag = await BIPublisherServiceContext.Instance.CheckBISession(usersList);
    else if (this.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
      flag = await MicroStrategyServiceContext.Instance.CheckBISession(usersList);
    // OBIEE also needs per-user cookies built with the configured timeout; this happens whatever
    // the session check returned.
    if (this.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
      await Cookie_Container.CreateUsersCookie((IEnumerable<BIModel>) usersList, this.Settings.TimeOut, false);
    return flag;
  }

  /// <summary>
  /// Opens the page browser to add pages, after a connection check. It accepts null for a fresh
  /// add, a PerformanceModel, or a run row whose Model is used; any other argument opens nothing.
  /// </summary>
  private async void BrowseAndAddPages(object param)
  {
    try
    {
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Checking Connection ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      if (await this.CheckConnections())
      {
        // Called again after the awaited check so the indicator is still on when the dialog opens.
        this.Is_BusyModel.SetBusyIndicator(true);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        PageBrowser pageBrowser = new PageBrowser();
        if (param == null || param is PerformanceModel || param is PerformanceRunModel)
        {
          PerformanceModel model;
          // For a run row, the page comes from its Model; for null, the cast yields a null model.
          if (param is PerformanceRunModel)
          {
            PerformanceRunModel performanceRunModel = (PerformanceRunModel) param;
            model = performanceRunModel.Model;
          }
          else
            model = (PerformanceModel) param;
          // Trace for null: model is null, so the browser binds to this.BIModel. For a page or
          // run, it binds to that page's own connection. Tableau metadata pages cannot be browsed
          // and raise the alert under code 0xBIV376 instead.
          if (model == null || model.Model_type != BIModelType.Tableau_Metadata)
          {
            pageBrowser.BindViewModel(param != null ? model.BIModel : this.BIModel, param, this.Test_Plan.Id);
            pageBrowser.ShowDialog();
          }
          else
            ApplicationDispatcher.Instance.Dispatch((Action) (() => RadWindow.Alert(new DialogParameters()
            {
              Content = (object) new System.Windows.Controls.TextBlock()
              {
                MaxWidth = 350.0,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV376").ToString()
              },
              Header = (object) "Alert",
              Owner = (ContentControl) Application.Current.MainWindow
            })));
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
  /// Shows text in an 850 by 640 modal window. With isText false it first tries to render the text
  /// as an XML tree and falls back to a plain text box if parsing throws. Every caller in this
  /// class passes true.
  /// </summary>
  private void ViewXml(bool isText, string xml, string header)
  {
    try
    {
      ScrollViewer scrollViewer = new ScrollViewer();
      RadWindow radWindow = new RadWindow();
      ((HeaderedContentControl) radWindow).Header = (object) header;
      ((FrameworkElement) radWindow).Height = 640.0;
      ((FrameworkElement) radWindow).Width = 850.0;
      ((WindowBase) radWindow).Owner = (ContentControl) Application.Current.MainWindow;
      radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      ((WindowBase) radWindow).ResizeMode = ResizeMode.NoResize;
      if (isText)
      {
        System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox()
        {
          Text = xml,
          TextWrapping = System.Windows.TextWrapping.Wrap,
          VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
          HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
          VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        textBox.Height = 600.0;
        textBox.Width = 800.0;
        scrollViewer.Content = (object) textBox;
      }
      else
      {
        try
        {
          System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
          // With the resolver cleared, loading the document does not fetch any external DTD or
          // entity it refers to.
          xmlDocument.XmlResolver = null;
          xmlDocument.LoadXml(xml);
          ((FrameworkElement) radWindow).Height = 640.0;
          XMLViewer xmlViewer = new XMLViewer()
          {
            xmlDocument = xmlDocument
          };
          scrollViewer.Content = (object) xmlViewer;
        }
        catch
        {
          System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox()
          {
            Text = xml,
            TextWrapping = System.Windows.TextWrapping.Wrap,
            VerticalContentAlignment = System.Windows.VerticalAlignment.Top,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
          };
          textBox.Height = 600.0;
          textBox.Width = 800.0;
          scrollViewer.Content = (object) textBox;
        }
      }
      ((ContentControl) radWindow).Content = (object) scrollViewer;
      radWindow.ShowDialog();
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Saves the page or run row first, then opens an editor for its description or disposition. The
  /// editor needs a database id, so a new item (id 0) is inserted before the dialog is shown.
  /// </summary>
  private void ViewDescriptionAction(object param)
  {
    try
    {
      // The connection used for saving pages comes from CurrentStep's parameters, not from
      // BIModel.
      BIModel parameterValue = (BIModel) this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
      if (param is PerformanceModel)
      {
        PerformanceModel page = param as PerformanceModel;
        // Id 0 means not yet stored, so it is inserted; a positive id is updated. The -100 'All
        // Pages' entry matches neither branch and is never saved or edited.
        if (page.TestCaseId == 0)
          DBHelper.SavePages(this.Test_Plan, parameterValue, page);
        else if (page.TestCaseId > 0)
          DBHelper.UpdatePages(this.Test_Plan, parameterValue, page);
        // Tested again after the save, so the editor opens only when the page now has a positive
        // id.
        if (page.TestCaseId > 0)
        {
          ScrollViewer scrollViewer = new ScrollViewer();
          RadWindow radWindow = new RadWindow();
          ((HeaderedContentControl) radWindow).Header = (object) "Edit Description";
          ((WindowBase) radWindow).Owner = (ContentControl) Application.Current.MainWindow;
          radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          ((WindowBase) radWindow).ResizeMode = ResizeMode.CanResizeWithGrip;
          TextViewer textViewer = new TextViewer()
          {
            DataText = page.Description.ToString(),
            Is_Description = true,
            Id = page.TestCaseId,
            Plan = this.Test_Plan
          };
          scrollViewer.Content = (object) textViewer;
          ((ContentControl) radWindow).Content = (object) textViewer;
          radWindow.ShowDialog();
        }
      }
      else
      {
        // Anything that is not a PerformanceModel is treated as a run row; a null or other type
        // makes param1 null, and the resulting exception is logged.
        PerformanceRunModel param1 = param as PerformanceRunModel;
        // Fresh settings are parsed from the plan's stored text because SaveResultToRunHistory
        // needs them when it inserts a new run.
        PerformanceSettings performanceSettings = new PerformanceSettings();
        performanceSettings.LoadSettings(this.Test_Plan.Settings.ToString());
        if (param1.Id == 0)
          DBHelper.SaveResultToRunHistory(param1, this.BIModel, this.Test_Plan, performanceSettings);
        else
          DBHelper.UpdateTestCaseRun(param1, this.BIModel, this.Test_Plan);
        // As with pages, the disposition editor opens only once the run has a positive id.
        if (param1.Id > 0)
        {
          ScrollViewer scrollViewer = new ScrollViewer();
          RadWindow radWindow = new RadWindow();
          ((HeaderedContentControl) radWindow).Header = (object) "Edit Disposition";
          ((WindowBase) radWindow).Owner = (ContentControl) Application.Current.MainWindow;
          radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
          ((WindowBase) radWindow).ResizeMode = ResizeMode.CanResizeWithGrip;
          TextViewer textViewer = new TextViewer()
          {
            DataText = param1.Disposition.ToString(),
            Is_Description = false,
            Id = param1.Id,
            Plan = this.Test_Plan
          };
          scrollViewer.Content = (object) textViewer;
          ((ContentControl) radWindow).Content = (object) textViewer;
          radWindow.ShowDialog();
        }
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

  public Selvivik.Common.Command.DelegateCommand<object> ViewResultCommand
  {
    get
    {
      if (this._viewResultCommand == null)
        this._viewResultCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.ViewResultData));
      return this._viewResultCommand;
    }
  }

  public Selvivik.Common.Command.DelegateCommand<object> ViewMetricsCommand
  {
    get
    {
      if (this._ViewMetricsCommand == null)
        this._ViewMetricsCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.ViewMetricsData));
      return this._ViewMetricsCommand;
    }
  }

  public Selvivik.Common.Command.DelegateCommand<object> RemoveTestPlanRunsCommand
  {
    get
    {
      if (this._removeTestPlanRunsCommand == null)
        this._removeTestPlanRunsCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.RemoveTestPlanRuns));
      return this._removeTestPlanRunsCommand;
    }
  }

  /// <summary>
  /// The setter also copies the plan into the base class's TestPlan_Details before raising change
  /// notification.
  /// </summary>
  public TestPlan Test_Plan
  {
    get => this._testPlan;
    set
    {
      this._testPlan = value;
      this.TestPlan_Details = this._testPlan;
      this.OnPropertyChanged<TestPlan>((Expression<Func<TestPlan>>) (() => this.Test_Plan));
    }
  }

  public BIModel BIModel
  {
    get => this._bIModel;
    set
    {
      this._bIModel = value;
      this.OnPropertyChanged<BIModel>((Expression<Func<BIModel>>) (() => this.BIModel));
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

  /// <summary>
  /// Publishes CurrentStep on the application event aggregator so the host can move to another
  /// step. While another action is busy it only shows the alert under code 0xBIV273, except in
  /// server mode where navigation always goes ahead.
  /// </summary>
  private async void NavigationAction(object item)
  {
    if (!this.Is_BusyModel.IsBusy || GlobalSharedData.Instance.IsServer)
    {
      try
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Navigating ...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // 'Back' marks the step as a backward move and points it at the step named Run; any other
        // argument publishes the step unchanged.
        if (item != null && item.ToString().Equals("Back"))
        {
          this.CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, (object) true);
          this.CurrentStep.NavigateToName = "Run";
        }
        EventAggManager.Publish<ProgressBarItem>(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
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
    else
      RadWindow.Alert(new DialogParameters()
      {
        Content = (object) new System.Windows.Controls.TextBlock()
        {
          MaxWidth = 350.0,
          TextWrapping = System.Windows.TextWrapping.Wrap,
          Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
        },
        Header = ((object) "Alert"),
        Owner = ((ContentControl) Application.Current.MainWindow)
      });
  }

  public PerformanceHistoryModelCollection PerformanceModelHistory_Collection
  {
    get
    {
      if (this._PerformanceModelHistory_Collection == null)
        this._PerformanceModelHistory_Collection = new PerformanceHistoryModelCollection();
      return this._PerformanceModelHistory_Collection;
    }
    set
    {
      this._PerformanceModelHistory_Collection = value;
      this.OnPropertyChanged<PerformanceHistoryModelCollection>((Expression<Func<PerformanceHistoryModelCollection>>) (() => this.PerformanceModelHistory_Collection));
    }
  }

  public PerformanceModelCollection PageCollection
  {
    get => this._PageCollection;
    set
    {
      this._PageCollection = value;
      this.OnPropertyChanged<PerformanceModelCollection>((Expression<Func<PerformanceModelCollection>>) (() => this.PageCollection));
    }
  }

  /// <summary>
  /// Reading with nothing selected falls back to the first page, which after loading is the 'All
  /// Pages' entry.
  /// </summary>
  public PerformanceModel Selected_Page
  {
    get
    {
      if (this._Selected_Page == null)
        this._Selected_Page = this.PageCollection.FirstOrDefault<PerformanceModel>();
      return this._Selected_Page;
    }
    set
    {
      this._Selected_Page = value;
      // The dispatched lambda reads _Selected_Page when it runs, not when it is queued, so a later
      // selection wins if both are set before it executes.
      if (this._Selected_Page != null)
        ApplicationDispatcher.Instance.Dispatch((Action) (() => this.ProcessSelectedPageData(this._Selected_Page.PageName, this._Selected_Page.TestCaseId.ToString())));
      this.OnPropertyChanged<PerformanceModel>((Expression<Func<PerformanceModel>>) (() => this.Selected_Page));
    }
  }

  /// <summary>
  /// Rebuilds the run rows and charts for one page. It takes all run rows of the in-range runs,
  /// keeps those for the page, sorts them newest first, resets the status filter to All, fills
  /// run-to-run deltas, then rebuilds both charts. With no rows it clears everything and sets the
  /// status to None.
  /// </summary>
  private void ProcessSelectedPageData(string p_name, string p_id)
  {
    try
    {
      this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_Collection.Select<PerformanceHistoryModel, PerformanceRunModelCollection>((Func<PerformanceHistoryModel, PerformanceRunModelCollection>) (r => r.Collection)));
      if (this.SelectedHistory_RunCollection.Count > 0)
      {
        this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = true
        });
        // Three cases by name: LOGIN keeps only login rows; ALL PAGES keeps every row except
        // login; any other page needs both name and test-case id to match, and still excludes
        // login. Names are compared upper-cased and trimmed.
        if (p_name.ToUpper().Trim() == "LOGIN")
          this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() == "LOGIN")));
        else if (p_name.ToUpper().ToString().Trim() == "ALL PAGES")
          this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() != "LOGIN")));
        else
          this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r =>
          {
            if (r.Model.PageName.ToUpper().Trim() == p_name.ToUpper().Trim() && r.Model.TestCaseId.ToString().ToUpper().Trim() == p_id.ToUpper().Trim())
              return r.Model.PageName.ToUpper().Trim() != "LOGIN";
            return false;
          })));
        this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection.OrderByDescending<PerformanceRunModel, DateTime?>((Func<PerformanceRunModel, DateTime?>) (r => r.StartTime)).AsEnumerable<PerformanceRunModel>());
        this.Is_All_Checked = true;
        this.Is_Pass_Checked = false;
        this.Is_Fail_Checked = false;
        this.Is_Warning_Checked = false;
        this.Is_Error_Checked = false;
        this.Is_Running_Checked = false;
        this.History_collection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection);
        // Distinct run ids, newest first. Below, each test case's duration in run source[i] is
        // reduced by its duration in the next-older run source[i + 1].
        int[] source = this.SelectedHistory_RunCollection.OrderByDescending<PerformanceRunModel, int>((Func<PerformanceRunModel, int>) (r => r.TestplanRunId)).Select<PerformanceRunModel, int>((Func<PerformanceRunModel, int>) (r => r.TestplanRunId)).Distinct<int>().ToArray<int>();
        foreach (int sr in this.SelectedHistory_RunCollection.Select<PerformanceRunModel, int>((Func<PerformanceRunModel, int>) (r => r.Model.TestCaseId)).Distinct<int>().ToList<int>())
        {
          List<PerformanceRunModel> entity = this.SelectedHistory_RunCollection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.TestCaseId == sr)).ToList<PerformanceRunModel>();
          for (int i = 0; i < source.Length; ++i)
          {
            int num = i + 1;
            if (num <= source.Length)
            {
              try
              {
                // Example: run ids {30, 20}, with a test case taking 4.0 s in run 30 and 3.5 s in
                // run 20; run 30's row gets RunDuration_Last = 0.5.
                double runDuration = entity.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.TestplanRunId == source[i + 1])).FirstOrDefault<PerformanceRunModel>().RunDuration;
                PerformanceRunModel performanceRunModel = entity.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.TestplanRunId == source[i])).FirstOrDefault<PerformanceRunModel>();
                if (performanceRunModel != null)
                  performanceRunModel.RunDuration_Last = performanceRunModel.RunDuration - runDuration;
              }
              catch
              {
              }
            }
            else
              break;
          }
        }
        // The old chart contents are cleared before the extract methods assign new collections to
        // the same properties.
        this.PieChartCollection.Clear();
        this.ChartCollection.Clear();
        this.ExtractPieChartData();
        this.ExtractChartData();
        this.Is_BusyModel.SetBusyIndicator(false);
        EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
        {
          Data = (object) this.Test_Plan,
          IsBusy = false
        });
      }
      else
      {
        this.PieChartCollection.Clear();
        this.ChartCollection.Clear();
        this.History_collection = new PerformanceRunModelCollection();
        this.All_Value = 0;
        this.Pass_Value = 0;
        this.Fail_Value = 0;
        this.Warning_Value = 0;
        this.Error_Value = 0;
        this.Running_Value = 0;
        this.Final_Status = "None";
      }
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  public PerformanceRunModelCollection SelectedHistory_RunCollection
  {
    get
    {
      if (this._SelectedHistory_RunCollection == null)
        this._SelectedHistory_RunCollection = new PerformanceRunModelCollection();
      return this._SelectedHistory_RunCollection;
    }
    set
    {
      this._SelectedHistory_RunCollection = value;
      this.OnPropertyChanged<PerformanceRunModelCollection>((Expression<Func<PerformanceRunModelCollection>>) (() => this.SelectedHistory_RunCollection));
    }
  }

  public PerformanceHistoryModelCollection SelectedHistory_Collection
  {
    get
    {
      if (this._SelectedHistory_Collection == null)
        this._SelectedHistory_Collection = new PerformanceHistoryModelCollection();
      return this._SelectedHistory_Collection;
    }
    set
    {
      this._SelectedHistory_Collection = value;
      this.OnPropertyChanged<PerformanceHistoryModelCollection>((Expression<Func<PerformanceHistoryModelCollection>>) (() => this.SelectedHistory_Collection));
    }
  }

  /// <summary>
  /// Rebuilds the page drop-down from the in-range runs and tries to keep the current choice. It
  /// puts the 'All Pages' entry first, then one entry per distinct TestCaseId, PageName and
  /// PagePath combination.
  /// </summary>
  private async void ProcessPageNames()
  {
    try
    {
      // The previous choice is captured before the page list is cleared, since Selected_Page's
      // getter reads from that list.
      PerformanceModelCollection prev_selected = new PerformanceModelCollection(this.Selected_Page);
      this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_Collection.Select<PerformanceHistoryModel, PerformanceRunModelCollection>((Func<PerformanceHistoryModel, PerformanceRunModelCollection>) (r => r.Collection)));
      PerformanceRunModelCollection collection = this.SelectedHistory_RunCollection;
      var nameKeys = collection.GroupBy(l => new
      {
        l.Model.TestCaseId,
        l.Model.PageName,
        l.Model.PagePath
      }).Select(g => g.Key);
      this.PageCollection.Clear();
      Collection<PerformanceModel> pageCollection = this.PageCollection;
      PerformanceModel performanceModel = new PerformanceModel();
      performanceModel.TestCaseId = -100;
      performanceModel.PageName = "All Pages";
      pageCollection.Add(performanceModel);
      foreach (var nameKey in nameKeys)
        this.PageCollection.Add(new PerformanceModel()
        {
          TestCaseId = nameKey.TestCaseId,
          PageName = nameKey.PageName,
          PagePath = nameKey.PagePath
        });
      try
      {
        // The previous choice is matched by page name only, so when two test cases share a name
        // the first one listed is chosen. Assigning Selected_Page also queues
        // ProcessSelectedPageData.
        if (prev_selected.Count > 0 && prev_selected.FirstOrDefault<PerformanceModel>() != null)
          this.Selected_Page = this.PageCollection.Where<PerformanceModel>((Func<PerformanceModel, bool>) (r => r.PageName == prev_selected.FirstOrDefault<PerformanceModel>().PageName)).FirstOrDefault<PerformanceModel>();
      }
      catch
      {
      }
      // If the old page is gone, the selection falls back to the first entry, which is 'All
      // Pages'.
      if (this.Selected_Page == null)
        this.Selected_Page = this.PageCollection.FirstOrDefault<PerformanceModel>();
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Assigning a collection recomputes the totals from it. All counts every slice with a name; each
  /// status count matches slice names, upper-cased and trimmed, against PASS, FAIL, WARNING, ERROR
  /// or RUNNING.
  /// </summary>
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
        this.All_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name != string.Empty)).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        this.Pass_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "PASS")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        this.Fail_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "FAIL")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        this.Warning_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "WARNING")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        this.Error_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "ERROR")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        this.Running_Value = this.PieChartCollection.Where<ChartModel>((Func<ChartModel, bool>) (r => r.Name.ToUpper().Trim() == "RUNNING")).Sum<ChartModel>((Func<ChartModel, int>) (r => r.Count));
        // The overall status is Pass only when every counted row passed. For example, 8 Pass and 2
        // Fail slices give All 10 and Pass 8, so the result is Fail.
        this.Final_Status = this.All_Value != this.Pass_Value ? "Fail" : "Pass";
      }
      this.OnPropertyChanged<ChartModelCollection>((Expression<Func<ChartModelCollection>>) (() => this.PieChartCollection));
    }
  }

  public PerformanceRunModelCollection History_collection
  {
    get => this._history_collection;
    set
    {
      this._history_collection = value;
      this.OnPropertyChanged<PerformanceRunModelCollection>((Expression<Func<PerformanceRunModelCollection>>) (() => this.History_collection));
    }
  }

  /// <summary>
  /// Applies the status filter to the grid. Null empties the grid, 'All' in any case shows every
  /// page row, and any other text keeps rows whose RunStatus enum name equals it, ignoring case.
  /// </summary>
  private void ResultsSelectionAction(object param)
  {
    try
    {
      if (param == null)
      {
        this.History_collection = new PerformanceRunModelCollection();
      }
      else
      {
        string FilterString = param.ToString();
        if (this.SelectedHistory_RunCollection != null)
        {
          // This compares the enum name from ToString, whereas the pie slices are named with the
          // enum description, so the filter strings must be the enum names.
          this.History_collection = !(FilterString.ToUpper() != "ALL") ? new PerformanceRunModelCollection(this.SelectedHistory_RunCollection) : new PerformanceRunModelCollection(this.SelectedHistory_RunCollection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.RunStatus.ToString().ToUpper() == FilterString.ToUpper())));
        }
        else
        {
          this.History_collection = new PerformanceRunModelCollection();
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

  /// <summary>
  /// Reading never returns null: an unset or empty value is returned as an empty string.
  /// </summary>
  public string Final_Status
  {
    get
    {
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

  public Selvivik.Common.Command.DelegateCommand<string> ResultsSelectionCommand
  {
    get
    {
      if (this._resultsSelectionCommand == null)
        this._resultsSelectionCommand = new Selvivik.Common.Command.DelegateCommand<string>(new Action<string>(this.ResultsSelectionAction));
      return this._resultsSelectionCommand;
    }
  }

  public ChartModelCollection ChartCollection
  {
    get
    {
      if (this._ChartCollection == null)
        this._ChartCollection = new ChartModelCollection();
      return this._ChartCollection;
    }
    set
    {
      this._ChartCollection = value;
      this.OnPropertyChanged<ChartModelCollection>((Expression<Func<ChartModelCollection>>) (() => this.ChartCollection));
    }
  }

  /// <summary>
  /// Each set reloads data for the new range. A caller changing both bounds triggers two loads, one
  /// per setter.
  /// </summary>
  public DateTime StartRunHistory
  {
    get => this._startRunHistory;
    set
    {
      this._startRunHistory = value;
      this.OnPropertyChanged<DateTime>((Expression<Func<DateTime>>) (() => this.StartRunHistory));
      this.OnRunHistorySelectionChanged(value, this.EndRunHistory);
    }
  }

  /// <summary>
  /// The run chosen in the runs list: the range becomes that run's time alone, so its results and
  /// charts are shown, read once.
  /// </summary>
  public PerformanceHistoryModel SelectedRun
  {
    get => this._selectedRun;
    set
    {
      this._selectedRun = value;
      this.OnPropertyChanged<PerformanceHistoryModel>((Expression<Func<PerformanceHistoryModel>>) (() => this.SelectedRun));
      if (value == null)
        return;
      // The backing fields are written directly so the two bound setters do not each start a
      // separate reload; the range collapses to this run's exact time.
      this._startRunHistory = value.Time;
      this._endRunHistory = value.Time;
      this.OnPropertyChanged<DateTime>((Expression<Func<DateTime>>) (() => this.StartRunHistory));
      this.OnPropertyChanged<DateTime>((Expression<Func<DateTime>>) (() => this.EndRunHistory));
      this.OnRunHistorySelectionChanged(value.Time, value.Time);
    }
  }

  /// <summary>
  /// Loads run rows for each run in range on a worker thread, then queues the page-list and
  /// page-data rebuild on the UI thread. IsStillLoadingData stays true until the worker finishes,
  /// so this method's finally block and OnViewModelLoaded's leave the busy indicator on until then.
  /// </summary>
  private async void LoadTestCasesData(PerformanceHistoryModelCollection _tempCollection)
  {
    try
    {
      // Culture is set first because the loaded data is parsed and formatted under it.
      ConfigurationHelper.SetCultureSettings();
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
      this.Is_BusyModel.IsStillLoadingData = true;
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      // The caller regains control at this await, so OnRunHistorySelectionChanged continues before
      // any run rows are loaded.
      await Task.Run((Action) (() =>
      {
        foreach (PerformanceHistoryModel collection in (Collection<PerformanceHistoryModel>) _tempCollection)
        {
          this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
          EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
          {
            Data = (object) this.Test_Plan,
            IsBusy = true
          });
          // Fills each history entry's run collection in place; ProcessPageNames and
          // ProcessSelectedPageData later read those collections.
          DBHelper.LoadRunTestCases(this.BIModel, collection);
        }
        this.SelectedHistory_Collection = new PerformanceHistoryModelCollection((IEnumerable<PerformanceHistoryModel>) _tempCollection);
        ApplicationDispatcher.Instance.Dispatch((Action) (() =>
        {
          // Page names must be rebuilt before ProcessSelectedPageData, because Selected_Page is
          // read from the refreshed list.
          this.ProcessPageNames();
          this.ProcessSelectedPageData(this.Selected_Page.PageName, this.Selected_Page.TestCaseId.ToString());
        }));
        // Cleared inside the worker after the UI work has been queued, so the finally block below
        // switches the indicator off once the await resumes.
        this.Is_BusyModel.IsStillLoadingData = false;
      }));
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
      this.Is_BusyModel.IsStillLoadingData = false;
    }
    finally
    {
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

  public DateTime EndRunHistory
  {
    get => this._endRunHistory;
    set
    {
      this._endRunHistory = value;
      this.OnPropertyChanged<DateTime>((Expression<Func<DateTime>>) (() => this.EndRunHistory));
      this.OnRunHistorySelectionChanged(this.StartRunHistory, value);
    }
  }

  /// <summary>
  /// Builds the line-chart points from the in-range runs, oldest first, with x-positions numbered
  /// 0, 1, 2 and so on. A specific page gets one point per distinct duration of that page in each
  /// run; All Pages gets one averaged point per run.
  /// </summary>
  private void ExtractChartData()
  {
    try
    {
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading Charts ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      ChartModelCollection chartModelCollection1 = new ChartModelCollection();
      PerformanceRunModelCollection performanceRunModelCollection = new PerformanceRunModelCollection();
      PerformanceRunModelCollection collection = new PerformanceRunModelCollection(this.SelectedHistory_RunCollection);
      string s1 = this.Selected_Page.PageName.ToString();
      string s2 = this.Selected_Page.TestCaseId.ToString();
      if (s1.ToUpper().Trim() != "ALL PAGES")
      {
        int runIndex = 0;
        foreach (PerformanceHistoryModel performanceHistoryModel in this.SelectedHistory_Collection.OrderBy<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)))
        {
          if (s1.ToUpper().Trim() == "LOGIN")
            collection = new PerformanceRunModelCollection(performanceHistoryModel.Collection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() == "LOGIN")));
          else if (s1.ToUpper().ToString().Trim() == "ALL PAGES")
            collection = new PerformanceRunModelCollection(performanceHistoryModel.Collection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() != "LOGIN")));
          else
            collection = new PerformanceRunModelCollection(performanceHistoryModel.Collection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() == s1.ToUpper().Trim() && r.Model.TestCaseId.ToString().ToUpper().Trim() == s2.ToUpper().Trim() && r.Model.PageName.ToUpper().Trim() != "LOGIN")));
          // Grouping by name and duration means equal durations within one run collapse into a
          // single point. For example, durations 2.0, 2.0 and 3.0 in one run give two points.
          var list = collection.GroupBy(r => new
          {
            r.Model.PageName,
            r.RunDuration
          }).Select(grp => new
          {
            DisplayName = grp.Key.PageName,
            grp.Key.RunDuration
          }).ToList();
          // Colours are taken in order from this twelve-entry palette for each point within a run,
          // restarting at the first entry for every run.
          string[] strArray = new string[12]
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
          int index = 0;
          foreach (var item in list)
          {
            chartModelCollection1.Add(new ChartModel()
            {
              Id = performanceHistoryModel.Id,
              Time_hours = (double) runIndex,
              Time = performanceHistoryModel.Time,
              Value = item.RunDuration,
              Name = item.DisplayName,
              Color = (System.Windows.Media.Brush) new SolidColorBrush(HexToColor.GetColorFromHexString(strArray[index]))
            });
            ++index;
          }
          ++runIndex;
        }
      }
      else
      {
        int index = 0;
        int num = 0;
        foreach (PerformanceHistoryModel performanceHistoryModel in this.SelectedHistory_Collection.OrderBy<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)))
        {
          // Login rows are left out of the average, just as they are left out of the All Pages
          // rows.
          performanceRunModelCollection = new PerformanceRunModelCollection(performanceHistoryModel.Collection.Where<PerformanceRunModel>((Func<PerformanceRunModel, bool>) (r => r.Model.PageName.ToUpper().Trim() != "LOGIN")));
          double num1 = 0.0;
          string[] strArray = new string[12]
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
          // An empty run plots 0. Otherwise the point is the plain mean; durations 2, 4 and 6 give
          // 4.
          if (performanceRunModelCollection.Count > 0)
            num1 = performanceRunModelCollection.Select<PerformanceRunModel, double>((Func<PerformanceRunModel, double>) (r => r.RunDuration)).Average();
          // index is never advanced in this branch, so every All Pages point takes the palette's
          // first colour.
          chartModelCollection1.Add(new ChartModel()
          {
            Id = performanceHistoryModel.Id,
            Time_hours = (double) num,
            Time = performanceHistoryModel.Time,
            Value = num1,
            Name = "All Pages",
            Color = (System.Windows.Media.Brush) new SolidColorBrush(HexToColor.GetColorFromHexString(strArray[index]))
          });
          ++num;
        }
      }
      // A new collection is assigned rather than refilled, so the setter raises change
      // notification and the chart rebinds.
      ChartModelCollection chartModelCollection2 = new ChartModelCollection((IEnumerable<ChartModel>) chartModelCollection1);
      if (this.ChartCollection != null)
        this.ChartCollection.Clear();
      this.ChartCollection = chartModelCollection2;
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
      if (this.ChartCollection == null)
        return;
      this.ChartCollection.Clear();
    }
  }

  /// <summary>
  /// Counts the page rows by run status to build the pie. Each slice is named with the status's
  /// enum description and holds the count as both Value and Count.
  /// </summary>
  private void ExtractPieChartData()
  {
    try
    {
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading Charts ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      ChartModelCollection chartModelCollection2 = new ChartModelCollection();
      string[] strArray = new string[12]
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
      var list = this.SelectedHistory_RunCollection.GroupBy(r => new
      {
        r.RunStatus
      }).Select(grp => new
      {
        DisplayName = EnumHelper.GetEnumDescription((Enum) grp.Key.RunStatus),
        grp.Key.RunStatus,
        Count = grp.Count<PerformanceRunModel>()
      }).ToList();
      int index = 0;
      foreach (var item in list)
      {
        chartModelCollection2.Add(new ChartModel()
        {
          Value = (double) item.Count,
          Count = item.Count,
          Name = item.DisplayName,
          Color = (System.Windows.Media.Brush) new SolidColorBrush(HexToColor.GetColorFromHexString(strArray[index]))
        });
        ++index;
      }
      // Assigning through the property, not the field, is what recomputes the status totals and
      // Final_Status.
      this.PieChartCollection = chartModelCollection2;
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Unsubscribes from the static events, which otherwise keep this instance reachable and still
  /// answering email requests, then releases the base class.
  /// </summary>
  public void DisposeViewModel()
  {
    EventsHandler.OnSendEmail -= new EventHandler<CommonEventArgs>(this.EventsHandler_OnSendEmail);
    EventsHandler.OnTPClosed -= new EventHandler<CommonEventArgs>(this.EventsHandler_OnTPClosed);
    this.Dispose();
  }

  /// <summary>
  /// Reloading after the view is shown only adds runs not seen before; it does not rebuild the
  /// list.
  /// </summary>
  public void RefreshModelLoaded() => this.RefreshSelectedRun();

  /// <summary>
  /// First load of the screen. It reads the plan and BI user from CurrentStep, parses the plan's
  /// settings, resets the page list to 'All Pages', and loads saved runs on the thread pool.
  /// Outside server mode it then tells the menu that Run History is now showing.
  /// </summary>
  public async void OnViewModelLoaded()
  {
    try
    {
      this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
      EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
      {
        Data = (object) this.Test_Plan,
        IsBusy = true
      });
      if (this.CurrentStep != null && this.CurrentStep.Parameters != null)
      {
        this.Test_Plan = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
        this.BIModel = this.CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
        // Throws when CurrentStep has no TestPlan, because the cast above leaves Test_Plan null;
        // the catch then logs and the rest of loading is skipped.
        this.Settings.LoadSettings(this.Test_Plan.Settings.ToString());
        this.PageCollection.Clear();
        this.PageCollection.Add(new PerformanceModel()
        {
          TestCaseId = -100,
          PageName = "All Pages"
        });
        // LoadSavedRunHistory ends by setting the range, which starts LoadTestCasesData; the
        // finally below therefore leaves the indicator on while that load is still running.
        await Task.Run((Func<Task>) (() => this.LoadSavedRunHistory()));
        if (!GlobalSharedData.Instance.IsServer)
          EventsHandler.RaiseOnMenuSelectionChanged((object) this, new CommonEventArgs()
          {
            Tag = ((object) "Run History"),
            Data = ((object) this.Test_Plan)
          });
      }
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
    finally
    {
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

  /// <summary>
  /// Adds runs stored since the last load without rebuilding the list. It queries on a background
  /// thread with a 256 KB stack, queues each new run onto the UI thread, then on the UI thread sets
  /// the range to the newest run's day and resets the status filter.
  /// </summary>
  private void RefreshSelectedRun()
  {
    this.Is_BusyModel.SetBusyIndicator(true, (object) "Loading ...");
    EventsHandler.RaiseOnBusyCursorChanged((object) this.Test_Plan, new CommonEventArgs()
    {
      Data = (object) this.Test_Plan,
      IsBusy = true
    });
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
        PerformanceHistoryModelCollection runHistoryModel = DBHelper.LoadRunHistory(this.Test_Plan, this.BIModel);
        // Runs whose id is already in the list are skipped, so repeated refreshes never add
        // duplicates; new runs are appended at the end, not sorted in.
        List<PerformanceHistoryModel> performanceHistoryModelList = runHistoryModel.Where<PerformanceHistoryModel>((Func<PerformanceHistoryModel, bool>) (r => !this.PerformanceModelHistory_Collection.Select<PerformanceHistoryModel, int>((Func<PerformanceHistoryModel, int>) (c => c.Id)).ToList<int>().Contains(r.Id))).ToList<PerformanceHistoryModel>();
        foreach (PerformanceHistoryModel runHistory in performanceHistoryModelList)
          ApplicationDispatcher.Instance.Dispatch((Action) (() => this.PerformanceModelHistory_Collection.Add(runHistory)));
        ApplicationDispatcher.Instance.Dispatch((Action) (() =>
        {
          this.OnPropertyChanged<PerformanceHistoryModelCollection>((Expression<Func<PerformanceHistoryModelCollection>>) (() => this.PerformanceModelHistory_Collection));
          if (this.PerformanceModelHistory_Collection.Count > 0)
          {
            // End is set before Start so the second reload, triggered by StartRunHistory, sees the
            // final range. Start is the newest run's time cut to midnight by formatting and
            // parsing the short date string under the current culture.
            this.EndRunHistory = this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time;
            this.StartRunHistory = DateTime.Parse(this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time.ToShortDateString());
          }
          try
          {
            this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_Collection.Select<PerformanceHistoryModel, PerformanceRunModelCollection>((Func<PerformanceHistoryModel, PerformanceRunModelCollection>) (r => r.Collection)));
          }
          catch
          {
          }
          // The grid is reset to all statuses after the range change.
          this.ResultsSelectionAction((object) "All");
        }));
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
        Logger4Net.Write(LogLevel.Error, ex.StackTrace);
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
    }), 262144)
    {
      IsBackground = true
    }.Start();
  }

  /// <summary>
  /// Loads all stored runs for the plan and connection, adds any whose id is not already listed,
  /// newest first, then replaces the list with a copy sorted newest first and sets the range to the
  /// newest run's day.
  /// </summary>
  private async Task LoadSavedRunHistory()
  {
    try
    {
      ConfigurationHelper.SetCultureSettings();
      Logger4Net.Write(LogLevel.Info, "Loading run history details.");
      this.Is_BusyModel.ChangeMessage("Loading run /'lhistory details.. Please wait...");
      PerformanceHistoryModelCollection runHistoryModel = DBHelper.LoadRunHistory(this.Test_Plan, this.BIModel);
      List<PerformanceHistoryModel> list = runHistoryModel.Where<PerformanceHistoryModel>((Func<PerformanceHistoryModel, bool>) (r => !this.PerformanceModelHistory_Collection.Select<PerformanceHistoryModel, int>((Func<PerformanceHistoryModel, int>) (c => c.Id)).ToList<int>().Contains(r.Id))).OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).ToList<PerformanceHistoryModel>();
      foreach (PerformanceHistoryModel runHistory in list)
        ApplicationDispatcher.Instance.Dispatch((Action) (() => this.PerformanceModelHistory_Collection.Add(runHistory)));
      // The replacement is a new sorted collection, so bindings see one change instead of the
      // order in which the adds arrived.
      this.PerformanceModelHistory_Collection = new PerformanceHistoryModelCollection((IEnumerable<PerformanceHistoryModel>) this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (o => o.Time)));
      this.OnPropertyChanged<PerformanceHistoryModelCollection>((Expression<Func<PerformanceHistoryModelCollection>>) (() => this.PerformanceModelHistory_Collection));
      if (this.PerformanceModelHistory_Collection.Count > 0)
      {
        // As in RefreshSelectedRun, End is set before Start, giving a range from midnight of the
        // newest run's day to that run's time.
        this.EndRunHistory = this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time;
        this.StartRunHistory = DateTime.Parse(this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time.ToShortDateString());
      }
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Accepts the bounds in either order and swaps them when needed, then keeps runs whose time lies
  /// inside the range, both ends included. For example, passing 18:00 then 09:00 keeps runs from
  /// 09:00 to 18:00.
  /// </summary>
  private void OnRunHistorySelectionChanged(DateTime startRunHistory, DateTime EndRunHistory)
  {
    try
    {
      Logger4Net.Write(LogLevel.Info, "Loading run history chart details for selected run.");
      DateTime startTime = DateTime.Now;
      DateTime endTime = DateTime.Now;
      if (startRunHistory < EndRunHistory)
      {
        startTime = startRunHistory;
        endTime = EndRunHistory;
      }
      else
      {
        startTime = EndRunHistory;
        endTime = startRunHistory;
      }
      PerformanceHistoryModelCollection timeBasedChartData = new PerformanceHistoryModelCollection(this.PerformanceModelHistory_Collection.Where<PerformanceHistoryModel>((Func<PerformanceHistoryModel, bool>) (r => r.Time >= startTime && r.Time <= endTime)).AsEnumerable<PerformanceHistoryModel>());
      // Starts the background load of run rows; this returns at its first await, so the next lines
      // run before the rows are loaded.
      this.LoadTestCasesData(timeBasedChartData);
      // Set now so the grid and charts point at the new range at once; LoadTestCasesData assigns
      // it again once rows are loaded.
      this.SelectedHistory_Collection = new PerformanceHistoryModelCollection((IEnumerable<PerformanceHistoryModel>) timeBasedChartData);
      this.ResultsSelectionAction((object) "All");
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Shows the metrics stored with a run row; items that are not run rows, or rows with no metrics
  /// bytes, are ignored. The bytes are decoded as UTF-16 text.
  /// </summary>
  private void ViewMetricsData(object item)
  {
    if (!(item is PerformanceRunModel))
      return;
    PerformanceRunModel performanceRunModel1 = (PerformanceRunModel) item;
    if (performanceRunModel1.MetricsData == null || performanceRunModel1.MetricsData.Length <= 0)
      return;
    try
    {
      DataTable table = new DataTable();
      int result;
      int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out result);
      // JavaScript-format runs keep raw text, which is shown as is. Tableau API runs keep a JSON
      // table; every other run keeps a JSON WebResponseModelCollection that is turned into a
      // table.
      if (performanceRunModel1.Model.SelectedFormat.ToUpper().Equals("JAVASCRIPT"))
      {
        string xml = Encoding.Unicode.GetString(performanceRunModel1.MetricsData);
        this.ViewXml(true, xml, "Message");
      }
      else
      {
        if (performanceRunModel1.Model.BITab_runtype == BITableauRunType.Tableau_API)
        {
          string str = Encoding.Unicode.GetString(performanceRunModel1.MetricsData);
          table = JsonConvert.DeserializeObject<DataTable>(str);
        }
        else
        {
          string str1 = Encoding.Unicode.GetString(performanceRunModel1.MetricsData);
          table = JsonConvert.DeserializeObject<WebResponseModelCollection>(str1).ModelCollectionToDataTable();
        }
        // An empty table shows and logs the message under code 0xBIV265 instead of an empty grid.
        if (table.Rows.Count > 0)
          ApplicationDispatcher.Instance.Dispatch((Action) (() => RunHistoryViewModel.ShowData(table, "Metrics Data")));
        else
          ApplicationDispatcher.Instance.Dispatch((Action) (() =>
          {
            RadWindow.Alert(new DialogParameters()
            {
              Content = ((object) new System.Windows.Controls.TextBlock()
              {
                MaxWidth = 350.0,
                TextWrapping = System.Windows.TextWrapping.Wrap,
                Text = ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")).ToString()
              }),
              Header = ((object) "Alert"),
              Owner = ((ContentControl) Application.Current.MainWindow)
            });
            Logger4Net.Write(LogLevel.Warn, ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")).ToString());
          }));
      }
    }
    catch (Exception ex)
    {
      // Any decode or parse failure shows the message under code 0xBIV296 and logs the exception
      // on the UI thread.
      ApplicationDispatcher.Instance.Dispatch((Action) (() =>
      {
        RadWindow.Alert(new DialogParameters()
        {
          Content = ((object) new System.Windows.Controls.TextBlock()
          {
            MaxWidth = 350.0,
            TextWrapping = System.Windows.TextWrapping.Wrap,
            Text = ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296")).ToString()
          }),
          Header = ((object) "Alert"),
          Owner = ((ContentControl) Application.Current.MainWindow)
        });
        Logger4Net.Write(LogLevel.Error, ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296")).ToString());
        Logger4Net.WriteException(ex);
      }));
    }
  }

  /// <summary>
  /// Opens a run's stored result by format. DATA results are parsed from CSV into a grid, capped by
  /// the configured MaxRowsCount. Every other format is written to a temporary file whose extension
  /// CreateBenchmarkFile chooses, and that path is passed to Process.Start.
  /// </summary>
  private void ViewResultData(object item)
  {
    try
    {
      if (!(item is PerformanceRunModel))
        return;
      PerformanceRunModel performanceRunModel = (PerformanceRunModel) item;
      if (performanceRunModel.ResultData != null && performanceRunModel.ResultData.Length > 0)
      {
        if (performanceRunModel.Model.SelectedFormat.ToUpper().Equals("DATA"))
        {
          try
          {
            int result;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out result);
            DataTable table = ByteDataHelper.ReadToDataTable(performanceRunModel.ResultData, result, true, false, ".csv");
            if (table.Rows.Count > 0)
              ApplicationDispatcher.Instance.Dispatch((Action) (() => RunHistoryViewModel.ShowData(table, "Result Data")));
            else
              ApplicationDispatcher.Instance.Dispatch((Action) (() =>
              {
                RadWindow.Alert(new DialogParameters()
                {
                  Content = ((object) new System.Windows.Controls.TextBlock()
                  {
                    MaxWidth = 350.0,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    Text = ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")).ToString()
                  }),
                  Header = ((object) "Alert"),
                  Owner = ((ContentControl) Application.Current.MainWindow)
                });
                Logger4Net.Write(LogLevel.Warn, ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265")).ToString());
              }));
          }
          catch (Exception ex)
          {
            ApplicationDispatcher.Instance.Dispatch((Action) (() =>
            {
              RadWindow.Alert(new DialogParameters()
              {
                Content = ((object) new System.Windows.Controls.TextBlock()
                {
                  MaxWidth = 350.0,
                  TextWrapping = System.Windows.TextWrapping.Wrap,
                  Text = ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296")).ToString()
                }),
                Header = ((object) "Alert"),
                Owner = ((ContentControl) Application.Current.MainWindow)
              });
              Logger4Net.Write(LogLevel.Error, ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296")).ToString());
              Logger4Net.WriteException(ex);
            }));
          }
        }
        else if (performanceRunModel.Model.SelectedFormat.ToUpper().Equals("PDF"))
        {
          bool flag = false;
          try
          {
            using (StreamReader streamReader = new StreamReader((Stream) new MemoryStream(performanceRunModel.ResultData), Encoding.UTF8))
            {
              // Flags results whose trimmed text starts with 'mime' in any case; for Cognos such
              // content is saved as .mht instead of .pdf.
              if (streamReader.ReadToEnd().Trim().ToLower().StartsWith("mime"))
                flag = true;
            }
          }
          catch
          {
          }
          if (performanceRunModel.Model.BIModel.BI_Type.softwareType == BISoftware.COGNOS && flag)
          {
            string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".mht");
            if (!string.IsNullOrEmpty(filename))
              Process.Start(filename);
          }
          else
          {
            string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".pdf");
            if (!string.IsNullOrEmpty(filename))
              Process.Start(filename);
          }
        }
        else if (performanceRunModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2003"))
        {
          string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".xls");
          if (!string.IsNullOrEmpty(filename))
            Process.Start(filename);
        }
        else if (performanceRunModel.Model.SelectedFormat.ToUpper().Equals("EXCEL2007"))
        {
          string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".xlsx");
          if (!string.IsNullOrEmpty(filename))
            Process.Start(filename);
        }
        else if (performanceRunModel.Model.SelectedFormat.ToUpper().Equals("JAVASCRIPT"))
        {
          // JavaScript-format results are saved as PNG images; formats not matched above default
          // to .html.
          string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".png");
          if (!string.IsNullOrEmpty(filename))
            Process.Start(filename);
        }
        else
        {
          string filename = this.CreateBenchmarkFile(performanceRunModel.ResultData, ".html");
          if (!string.IsNullOrEmpty(filename))
            Process.Start(filename);
        }
      }
      else
        ApplicationDispatcher.Instance.Dispatch((Action) (() =>
        {
          RadWindow.Alert(new DialogParameters()
          {
            Content = ((object) new System.Windows.Controls.TextBlock()
            {
              MaxWidth = 350.0,
              TextWrapping = System.Windows.TextWrapping.Wrap,
              Text = ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297")).ToString()
            }),
            Header = ((object) "Alert"),
            Owner = ((ContentControl) Application.Current.MainWindow)
          });
          Logger4Net.Write(LogLevel.Info, ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV297")).ToString());
        }));
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  /// <summary>
  /// Shows a table in a resizable 800 by 600 modal window using the data-differences view.
  /// colorCode is passed through to that view, and every caller here leaves it false.
  /// </summary>
  private static void ShowData(DataTable diff_table, string header, bool colorCode = false)
  {
    RadWindow radWindow = new RadWindow();
    ((HeaderedContentControl) radWindow).Header = (object) header;
    ((FrameworkElement) radWindow).Height = 600.0;
    ((FrameworkElement) radWindow).Width = 800.0;
    ((WindowBase) radWindow).Owner = (ContentControl) Application.Current.MainWindow;
    radWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
    ((WindowBase) radWindow).ResizeMode = ResizeMode.CanResize;
    DataDifferencesView dataDifferencesView = new DataDifferencesView("Only in Benchmark", "Only in Result");
    ((FrameworkElement) dataDifferencesView).HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
    ((FrameworkElement) dataDifferencesView).VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
    dataDifferencesView.SetDataBindings(diff_table, colorCode);
    ((ContentControl) radWindow).Content = (object) dataDifferencesView;
    radWindow.ShowDialog();
  }

  /// <summary>
  /// Writes result bytes to a new file named with a GUID under the application's PerformanceCheck
  /// folder and returns its path. It returns an empty string when data is null or the write fails,
  /// which callers check before opening.
  /// </summary>
  public string CreateBenchmarkFile(byte[] data, string ext)
  {
    try
    {
      if (data == null)
      {
        Logger4Net.WriteException((Exception) new ArgumentNullException("Result Data cannot be null."));
        return string.Empty;
      }
      string path = Path.Combine(ConfigurationHelper.AppDirectory, "PerformanceCheck");
      // The bytes are read as text only to sniff the content. For non-Excel extensions, text
      // starting with <!DOCTYPE, or OBIEE content containing HTML, forces .html; for example
      // PDF-format bytes that start with <!DOCTYPE are saved as .html.
      using (StreamReader streamReader = new StreamReader((Stream) new MemoryStream(data)))
      {
        string content = streamReader.ReadToEnd();
        if (ext != ".xlsx" && ext != ".xls")
        {
          if (content.Trim().StartsWith("<!DOCTYPE") || this.BIModel.BI_Type.softwareType == BISoftware.OBIEE && CheckHtml.ContainsHTML(content.ToString().Trim()))
            ext = ".html";
        }
      }
      // An .xlsx request is kept only when the UseXLSXfor2007 setting parses as true; a missing or
      // unparsable value gives false and the file is saved as .xls.
      if (ext.ToUpper() == ".XLSX")
      {
        bool useXlsx = false;
        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseXLSXfor2007"].ToString(), out useXlsx);
        ext = useXlsx ? ".xlsx" : ".xls";
      }
      // A fresh GUID per call means the existence check normally passes and earlier files are
      // never overwritten.
      string filename = Path.Combine(path, (Guid.NewGuid().ToString() + ext));
      if (!System.IO.File.Exists(filename))
      {
        if (!Directory.Exists(path))
          Directory.CreateDirectory(path);
        try
        {
          using (FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write))
          {
            // The original bytes are written unchanged; the text read above serves only to choose
            // the extension.
            fileStream.Write(data, 0, data.Length);
            fileStream.Close();
          }
          return filename;
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
      }
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
    return string.Empty;
  }

  /// <summary>
  /// Deletes runs from the database and the list. 'All' asks for confirmation and then removes
  /// every run; 'Selected' asks with the current range in the message and then removes the runs
  /// inside it. refreshRuns then resets the range and filter to match what is left.
  /// </summary>
  private void RemoveTestPlanRuns(object param)
  {
    try
    {
      Action refreshRuns = (Action) (() =>
      {
        this.OnPropertyChanged<PerformanceHistoryModelCollection>((Expression<Func<PerformanceHistoryModelCollection>>) (() => this.PerformanceModelHistory_Collection));
        // With no runs left, the range is set to now and both charts are cleared; otherwise the
        // range becomes the newest remaining run's day, End set before Start.
        if (this.PerformanceModelHistory_Collection.Count <= 0)
        {
          this.StartRunHistory = DateTime.Now;
          this.EndRunHistory = DateTime.Now;
          try
          {
            this.SelectedHistory_RunCollection = new PerformanceRunModelCollection(this.SelectedHistory_Collection.Select<PerformanceHistoryModel, PerformanceRunModelCollection>((Func<PerformanceHistoryModel, PerformanceRunModelCollection>) (r => r.Collection)));
          }
          catch
          {
          }
          this.PieChartCollection.Clear();
          this.ChartCollection.Clear();
        }
        else
        {
          this.EndRunHistory = this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time;
          this.StartRunHistory = DateTime.Parse(this.PerformanceModelHistory_Collection.OrderByDescending<PerformanceHistoryModel, DateTime>((Func<PerformanceHistoryModel, DateTime>) (r => r.Time)).FirstOrDefault<PerformanceHistoryModel>().Time.ToShortDateString());
        }
        this.ResultsSelectionAction((object) "All");
      });
      if (param.ToString() == "All" && this.PerformanceModelHistory_Collection.Count > 0)
      {
        DialogParameters dialogParameters = new DialogParameters();
        dialogParameters.Owner = (ContentControl) Application.Current.MainWindow;
        dialogParameters.DialogStartupLocation = WindowStartupLocation.CenterOwner;
        dialogParameters.Content = (object) ((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV205")).ToString();
        dialogParameters.Closed = (EventHandler<WindowClosedEventArgs>) ((s, args) =>
        {
          bool? dialogResult = args.DialogResult;
          // Proceeds only on an explicit true result; closing the dialog or cancelling leaves the
          // runs in place.
          if (!(dialogResult.GetValueOrDefault() & dialogResult.HasValue))
            return;
          DBHelper.RemoveAllTestPlanRuns(this.Test_Plan, this.BIModel);
          this.PerformanceModelHistory_Collection.Clear();
          Logger4Net.Write(LogLevel.Info, "Cleared all runs.");
          this.ChartCollection.Clear();
          ApplicationDispatcher.Instance.Dispatch(refreshRuns);
        });
        RadWindow.Confirm(dialogParameters);
      }
      else if (param.ToString() == "Selected")
      {
        DialogParameters dialogParameters = new DialogParameters();
        dialogParameters.Owner = (ContentControl) Application.Current.MainWindow;
        dialogParameters.DialogStartupLocation = WindowStartupLocation.CenterOwner;
        // The message under code 0xBIV373 is used as a format string, with the start and end of
        // the range as its two arguments.
        dialogParameters.Content = (object) string.Format(((object) GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV373")).ToString(), (object) this.StartRunHistory.ToString(), (object) this.EndRunHistory.ToString());
        dialogParameters.Closed = (EventHandler<WindowClosedEventArgs>) ((s, args) =>
        {
          bool? dialogResult = args.DialogResult;
          if (!(dialogResult.GetValueOrDefault() & dialogResult.HasValue))
            return;
          DateTime startTime = DateTime.Now;
          DateTime endTime = DateTime.Now;
          // The bounds are put in order, as in OnRunHistorySelectionChanged, so a reversed range
          // deletes the same runs.
          if (this.StartRunHistory < this.EndRunHistory)
          {
            startTime = this.StartRunHistory;
            endTime = this.EndRunHistory;
          }
          else
          {
            startTime = this.EndRunHistory;
            endTime = this.StartRunHistory;
          }
          ApplicationDispatcher.Instance.Dispatch((Action) (() =>
          {
            PerformanceHistoryModelCollection collection = new PerformanceHistoryModelCollection(this.PerformanceModelHistory_Collection.Where<PerformanceHistoryModel>((Func<PerformanceHistoryModel, bool>) (r => r.Time >= startTime && r.Time <= endTime)).AsEnumerable<PerformanceHistoryModel>());
            // The loop walks a filtered copy, so removing each run from
            // PerformanceModelHistory_Collection does not disturb the enumeration.
            foreach (PerformanceHistoryModel historyModel in (Collection<PerformanceHistoryModel>) collection)
            {
              DBHelper.RemoveSelectedTestPlanRun(historyModel, this.BIModel);
              Logger4Net.Write(LogLevel.Info, $"{historyModel.TP_Name} {historyModel.Time} removed.");
              this.PerformanceModelHistory_Collection.Remove(historyModel);
            }
            refreshRuns();
          }));
        });
        RadWindow.Confirm(dialogParameters);
      }
      // Also queued right after RadWindow.Confirm returns, regardless of the answer, and for any
      // other argument, so the range and filter are refreshed in every case.
      ApplicationDispatcher.Instance.Dispatch(refreshRuns);
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }

  public Selvivik.Common.Command.DelegateCommand<object> ViewRunMetaDataCommand
  {
    get
    {
      if (this._viewRunMetaDataCommand == null)
        this._viewRunMetaDataCommand = new Selvivik.Common.Command.DelegateCommand<object>(new Action<object>(this.ViewRunMetaDataAction));
      return this._viewRunMetaDataCommand;
    }
  }

  /// <summary>
  /// Lists a run row's metadata entries in a table window titled Run Details; null or non-run
  /// items, and a null table, show nothing.
  /// </summary>
  private void ViewRunMetaDataAction(object obj)
  {
    try
    {
      if (obj == null || !(obj is PerformanceRunModel))
        return;
      DataTable dataTable = ClassToDataTable.CreateDataTable<TestCaseMetaData>((IEnumerable<TestCaseMetaData>) ((PerformanceRunModel) obj).MetaData.ToList<TestCaseMetaData>());
      if (dataTable == null)
        return;
      RunHistoryViewModel.ShowData(dataTable, "Run Details");
    }
    catch (Exception ex)
    {
      Logger4Net.WriteException(ex);
    }
  }
}
