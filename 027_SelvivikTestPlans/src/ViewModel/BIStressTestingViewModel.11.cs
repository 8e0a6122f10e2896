/*
 * Handles three kinds of activity for the stress-testing view model: saving run settings when
 * asked, applying dashboard edits made elsewhere to this plan's stress models or run results, and
 * importing a list of user accounts from a text file. Dashboard edits are written to the database
 * through DBHelper and then announced with property-change notifications so bound views refresh.
 * The import parses the file on a background task and hands every UI change back through
 * ApplicationDispatcher, finishing by clearing the busy indicator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {




        /// <summary>
        /// Async void event handler, so the click returns before SaveRunSettings completes.
        /// </summary>
        private async void OnSaveClickEvent(object sender, EventArgs e)
        {
            await this.SaveRunSettings();
        }


        /// <summary>
        /// Events are raised for every plan; this handler filters them down to the plan shown by
        /// this view model.
        /// </summary>
        private async void HandleDashboardUpdatedEvent(CommonEventArgs e)
        {
            try
            {
                TestPlan tp = (TestPlan)e.Plan;
                TabModel t = TreeModelData.Instance.TabsData.Where<TabModel>((Func<TabModel, bool>)(r => (TestPlan)r.TestPlan == tp)).FirstOrDefault<TabModel>();
                // Acts only when the event's plan has this plan's Id, a tab holds that exact plan
                // instance, and the tab's plan name matches; otherwise the event is ignored.
                if (tp.Id == this.TestPlan.Id && t != null && t.TestPlan.Name == this.TestPlan.Name)
                {
                    int model_id = e.Id;
                    if (e.Tag != null)
                    {
                        // Is_description selects the target: true edits a stress model's
                        // description by Id, false edits a run result's disposition matched on
                        // TcId.
                        if (e.Is_description)
                        {
                            StressModel stressModel = this.StressDataCollection.Where<StressModel>((Func<StressModel, bool>)(r => r.Id == model_id)).FirstOrDefault<StressModel>();
                            stressModel.Description = e.Tag.ToString().Trim();
                            stressModel.IsDirty = true;
                            DBHelper.UpdateDashboard(this.TestPlan, this.BIModel, stressModel);
                            this.OnPropertyChanged<StressModelCollection>((Expression<Func<StressModelCollection>>)(() => this.StressDataCollection));
                        }
                        else
                        {
                            StressRunResult stressRunResult = this.RunData.Where<StressRunResult>((Func<StressRunResult, bool>)(r => r.TcId == model_id)).FirstOrDefault<StressRunResult>();
                            stressRunResult.Disposition = e.Tag.ToString().Trim();
                            // The run history row is keyed by the test case run id, found from the
                            // result's dashboard model and the current stress run's TestPlanRunId
                            // before the update.
                            int testCaseRunId = DBHelper.GetTestCaseRunId(this.BIModel, stressRunResult.DashboardModel.Id, this.TestPlan.Id, StressModel.StressRun_Details.TestPlanRunId);
                            DBHelper.UpdateResultToRunHistory(stressRunResult, this.BIModel, this.TestPlan, StressModel.StressRun_Details.TestPlanRunId, testCaseRunId);
                            this.OnPropertyChanged<StressRunResultCollection>((Expression<Func<StressRunResultCollection>>)(() => this.RunData));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so an async void handler does not throw back
                // to the event source.
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Parsing runs on a thread-pool task; every UI and binding change below is marshalled back
        /// through ApplicationDispatcher.
        /// </summary>
        private void HandleConfIdLaunchFromCms(string impFileName) => Task.Run((Action)(() =>
       {
           ConfigurationHelper.SetCultureSettings();
           try
           {
               string[] source = File.ReadAllLines(impFileName);
               ObservableCollection<string> userColl = new ObservableCollection<string>();
               foreach (string str1 in source)
               {
                   if (!string.IsNullOrEmpty(str1))
                   {
                       // With UsersWithPassword, a line is kept only if it has a comma and becomes
                       // first field plus last field, both trimmed: " bob , x , pw " gives
                       // "bob,pw".
                       if (this.Settings.UsersWithPassword)
                       {
                           if (((IEnumerable<char>)str1).Contains<char>(','))
                           {
                               string str2 = ((IEnumerable<string>)str1.Split(',')).FirstOrDefault<string>().Trim();
                               string item = string.Format("{0},{1}", (object)str2, (object)((IEnumerable<string>)((IEnumerable<string>)str1.Split(',')).LastOrDefault<string>().Trim().Split(',')).LastOrDefault<string>());
                               userColl.Add(item);
                           }
                       }
                       else if (this.Settings.UsersOnly)
                       {
                           // With UsersOnly, every comma-separated piece of the line is added
                           // untrimmed, so "a,b" adds two entries.
                           foreach (string str3 in str1.Split(','))
                               userColl.Add(str3);
                       }
                   }
               }
               // Without a licence key more than 20 parsed entries are refused: an alert is shown
               // and the current account list is left unchanged.
               if (!TrialValidator.Instance.HasLicKey && userColl.Count > 20)
                   ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                  {
                      RadWindow.Alert(new DialogParameters()
                      {
                          Content = (object)new TextBlock()
                          {
                              MaxWidth = 350.0,
                              TextWrapping = TextWrapping.Wrap,
                              Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV278").ToString()
                          },
                          Header = (object)"Alert",
                          Owner = (ContentControl)Application.Current.MainWindow
                      });
                      this.IsBuzySetting.SetBusyIndicator(false);
                  }));
               else
                   ApplicationDispatcher.Instance.Dispatch((Action)(() =>
                  {
                      // Settings is checked again on the UI thread because the import finishes
                      // some time after it was started.
                      if (this.Settings == null)
                          return;
                      this.Settings.BIUserAccountCollection = userColl;
                      // Selection is reset to the first imported account.
                      this.Settings.biUserAccountIndex = 0;
                      this.OnPropertyChanged<ObservableCollection<string>>((Expression<Func<ObservableCollection<string>>>)(() => this.Settings.BIUserAccountCollection));
                      this.OnPropertyChanged<int>((Expression<Func<int>>)(() => this.Settings.biUserAccountIndex));
                  }));
           }
           catch (Exception ex)
           {
               Logger4Net.WriteException(ex);
           }
           // Runs after success, refusal or a logged exception alike, so the busy indicator is
           // cleared in every case.
           ApplicationDispatcher.Instance.Dispatch((Action)(() =>
          {
              this.IsBuzySetting.SetBusyIndicator(false);
              this.OnPropertyChanged<ObservableCollection<string>>((Expression<Func<ObservableCollection<string>>>)(() => this.Settings.BIUserAccountCollection));
          }));
       }));
    }
}
