using System;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Data;

using Selvivik.Common.Events;
using Selvivik.CommonControls.Views;
using Selvivik.Data.Helper;
using Selvivik.CommonControls.Model.Report;
using System.Windows.Controls;
using System.Text;
using System.Web.Services.Protocols;
using System.Data.SqlTypes;
using System.IO.Compression;
using System.Data.SQLite;
using Telerik.Windows.Controls.ChartView;
using Selvivik.Common;
using System.Xml;
using System.Xml.Schema;
using System.Security.Policy;
using DiffPlex.Wpf.Controls;
using System.Diagnostics.Eventing;
using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Concurrent;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public DelegateCommand BenchmarkReportsCommand
        {
            get
            {
                if (_benchmarkReportsCommand == null)
                {
                    _benchmarkReportsCommand = new DelegateCommand(BenchmarkAction);
                }
                return _benchmarkReportsCommand;
            }
        }
    
        /// <summary>
        /// Handles email requests for every plan. It sends only when the event is for this plan,
        /// the selected tab shows this plan, and the tag holds the recipient with IsEmail set.
        /// </summary>
        private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                TestPlan tpr = (TestPlan)(e.Plan);
                var run_report = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (tpr.Id == TestPlan.Id)
                {
               
                    if (run_report != null && run_report.TestPlan.Name == TestPlan.Name)
                    {
                        int Id = e.Id;
                        if (e.Tag != null && e.IsEmail == true)
                        {
                            // The tag text, trimmed, is passed on as the recipient string
                            // unchanged.
                            string email_id = e.Tag.ToString().Trim();
                            try
                            {
                                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                                DataTable mtd = Format_Run_Data(History_collection);

                                TreeModelData.Instance.SendNotificationEmail(mtd, TestPlan, email_id,Id);
                                Logger4Net.Write(LogLevel.Trace, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
                            }
                            catch (Exception generalException)
                            {
                                Logger4Net.WriteException(generalException);
                                Logger4Net.Write(LogLevel.Error, generalException.Message.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception generalException)
            {
                Logger4Net.WriteException(generalException);
            }
            finally
            {
                // The busy indicator is cleared on every path, including the early returns where
                // it was never set.
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
}
}
