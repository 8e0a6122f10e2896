using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// The plan's notification contacts, read from the repository on first use (after a run
        /// the field is cleared so the current list is read again).
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    ObservableCollection<Notification> notificationCollection = new ObservableCollection<Notification>();
                    foreach (NotifyModel model in TreeModelData.Instance.GetNotificaitons(TestPlan))
                    {
                        notificationCollection.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, model.EMAIL_SUBSCRIPTION == "Y" ? Notification.NotificationType.Subscribed : Notification.NotificationType.Unsubscribed, model.ID, TestPlan));
                    }
                    notify = new QueryableCollectionView(notificationCollection);
                }
                return notify;
            }
            set { notify = value; }
        }

        /// <summary>
        /// Mails the run's results (one row per dashboard, see Format_Run_Data) to the plan's
        /// contacts; a failure to send is logged and does not end the run.
        /// </summary>
        private void CreateAndSendNotificationData(StressRunResultCollection run_Notify_Collection, int tprunid)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                DataTable result = Format_Run_Data(run_Notify_Collection);
                notify = null;
                TreeModelData.Instance.SendNotificationEmail(result, TestPlan, Notify, tprunid);
                Logger4Net.Write(LogLevel.Info, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
        }

        /// <summary>
        /// One row per dashboard result: its page path and page, then one column per group and
        /// run ("Group_Run"), added as the results name them.
        /// </summary>
        private DataTable Format_Run_Data(StressRunResultCollection run_Notify_Collection)
        {
            DataTable result = new DataTable();
            result.Columns.Add(new DataColumn("Page Path"));
            result.Columns.Add(new DataColumn("Page"));
            foreach (StressRunResult tr in run_Notify_Collection)
            {
                DataRow dr = result.NewRow();
                if (tr.DashboardModel != null)
                {
                    dr["Page Path"] = tr.DashboardModel.PagePath;
                    dr["Page"] = tr.DashboardModel.PageName;
                }
                foreach (RunInformation info in tr.RunCollection)
                {
                    string column = info.GroupName + "_" + info.Key;
                    if (!result.Columns.Contains(column))
                    {
                        result.Columns.Add(new DataColumn(column));
                    }
                    dr[column] = info.Value;
                }
                result.Rows.Add(dr);
            }
            return result;
        }
    }
}
