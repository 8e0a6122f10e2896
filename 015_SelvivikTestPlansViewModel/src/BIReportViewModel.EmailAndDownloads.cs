/*
 * Handles the email and download actions of a run-history report view. Two commands are created on
 * first use. One opens a modal window with an email viewer for the selected run. The other raises
 * a download-differences event tagged with a configured report file type. Helper methods write PDF
 * bytes to a uniquely named file, write a DataTable as CSV, and build an HTML email body by
 * filling placeholders in a per-plan template. The send-email event handler acts only for this
 * view's plan and the selected tab, and it sends the formatted run history with the busy indicator
 * shown.
 */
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
        #region Testing Tools
        #region Events


        /// <summary>
        /// The command is created on the first get and cached in _SendEmailCommand, so later reads
        /// return the same instance.
        /// </summary>
        public DelegateCommand SendEmailCommand
        {
            get
            {
                if (_SendEmailCommand == null)
                {
                    _SendEmailCommand = new DelegateCommand(SendEmailAction);
                }
                return _SendEmailCommand;
            }
        }

        /// <summary>
        /// A new window is built on each call, and ShowDialog blocks until it closes. If no run is
        /// selected, reading SelectedRunHistory.Id throws NullReferenceException, which the catch
        /// logs.
        /// </summary>
        private void SendEmailAction(object obj)
        {

            try
            {
               
                ScrollViewer sv = new ScrollViewer();
                RadWindow rw = new RadWindow();
                rw.Header = "Add Email Id";
              
                rw.Owner = Application.Current.MainWindow;
                rw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rw.ResizeMode = ResizeMode.CanResizeWithGrip;
             
                // The viewer gets the email flag, the run Id and the plan before it is shown, so
                // it knows which run the email concerns.
                EmailViewer empv = new EmailViewer();
                empv.Is_Email = true;
                empv.Id = SelectedRunHistory.Id;
                empv.Plan = TestPlan;
              // The viewer sits inside a ScrollViewer so its content can scroll when the resizable
              // window is made smaller.
              sv.Content = empv;
                rw.Content = sv;
                rw.ShowDialog();

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }



        public DelegateCommand DownloadFilesCommand
        {
            get
            {
                if (_DownloadFilesCommand == null)
                {
                    _DownloadFilesCommand = new DelegateCommand(DownloadFilesAction);
                }
                return _DownloadFilesCommand;
            }
        }

        /// <summary>
        /// The report file type is chosen from configuration by the PDF compare mode and sent as
        /// the event Tag. Any exception is logged and not rethrown.
        /// </summary>
        private void DownloadFilesAction(object obj)
        {
            try
            {
                string allowed = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
                string text = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
                string report_file_type = "";
                // Only Y_PDF selects the appearance string; every other compare value selects the
                // text string.
                if (Settings.PdfCompare == EPDFCompare.Y_PDF)
                    report_file_type = allowed;
                else
                    report_file_type = text;

                // The run Id, plan and file type travel together in the event args to whatever
                // handles RaiseOnDownloadDifferences.
                CommonEventArgs event_args = new CommonEventArgs { Id = SelectedRunHistory.Id, Plan = TestPlan, Tag = report_file_type };
                EventsHandler.RaiseOnDownloadDifferences(this, event_args);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        /// <summary>
        /// Returns the full path of the written file, or an empty string if the name already exists
        /// or the write fails. Because the name is a new Guid, the exists check almost never fails.
        /// </summary>
        public string CreatePdfFile(byte[] data)
        {
            string directory = Path.Combine(ConfigurationHelper.AppDirectory, "Report");
            string fname = Path.Combine(directory, Guid.NewGuid().ToString() + ".pdf");
            if (!File.Exists(fname))
            {
                // The Report folder is created on demand outside the try, so an error creating it
                // propagates to the caller instead of being logged.
                if (!Directory.Exists(directory)) { Directory.CreateDirectory(directory); }

                try
                {
                    using (FileStream fileStream = new FileStream(fname, FileMode.Create, FileAccess.Write))
                    {
                        // The whole array is written in one call. A null array throws inside the
                        // try, so the method logs it and returns an empty string.
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();
                    }

                    return fname;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Writes a header line of columns and then one line per row, overwriting any existing file
        /// because append is false. Only values containing a comma are wrapped in double quotes, so
        /// a,b becomes "a,b".
        /// </summary>
        public void ToCSV(System.Data.DataTable dtDataTable, string strFilePath)
        {
            StreamWriter sw = new StreamWriter(strFilePath, false);
            //headers    
            for (int i = 0; i < dtDataTable.Columns.Count; i++)
            {
                sw.Write(dtDataTable.Columns[i]);
                // The separator is skipped after the last column, so three columns give A,B,C with
                // no trailing comma.
                if (i < dtDataTable.Columns.Count - 1)
                {
                    sw.Write(",");
                }
            }
            sw.Write(sw.NewLine);
            foreach (DataRow dr in dtDataTable.Rows)
            {
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    // A DBNull cell writes nothing, but its separator is still written below, so
                    // later values keep their column positions.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        string value = dr[i].ToString();
                        if (value.Contains(','))
                        {
                            value = String.Format("\"{0}\"", value);
                            sw.Write(value);
                        }
                        else
                        {
                            sw.Write(dr[i].ToString());
                        }
                    }
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        sw.Write(",");
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }





       
        /// <summary>
        /// Builds the email HTML from the template whose TestPlanName matches the plan found by
        /// TaskName. If either lookup finds nothing, a NullReferenceException escapes to the
        /// caller. The result is the main template with pass rows and fail rows substituted.
        /// </summary>
        public string Parse_Email_DataR(TestPlan testplan, DataTable mailData, DataTable mailDataFail, int tprunid)
        {

            string maindataContent = String.Empty;
            string ReportUrl = TreeModelData.Instance.LoginCredentials.Server_Url;

            // For a plan with Id 42 the link becomes Server_Url followed by /app/#/tpsummary/42.
            ReportUrl = ReportUrl + "/app/#/tpsummary/" + testplan.Id;
            TestPlan tpr = TreeModelData.Instance.TestPlans.Where(r => r.TaskName == testplan.TaskName).FirstOrDefault();
            emailTemp emlTemplaate = TreeModelData.Instance.emailTemplates.Where(r => r.TestPlanName == tpr.Name).FirstOrDefault();
            string str = emlTemplaate.MainTemplate;
            str = str.Replace("[TestPlanName]", testplan.Name);
            str = str.Replace("[ReportUrlPath]", ReportUrl);
            str = str.Replace("[ReportDiffPath]", "<td style=''width:20%''> Result </td>");
            // The start time comes from SelectedRunHistory, not from the parameters, and is
            // formatted as day/month/year with 24-hour time.
            str = str.Replace("[StartTime]", SelectedRunHistory.Time.ToString("dd/MM/yyyy HH:mm:ss"));
           
            str = str.Replace("[DISPLAY]", "");

            // The Server Link header column is added only for Server software; for other types the
            // placeholder is removed so the header matches the row cells.
            if (testplan.BIModel.BI_Type.softwareType == BISoftware.Server)
            {
                str = str.Replace("[Server Link]", "<td style=''width:25%'' nowrap=''nowrap''>Server Link</td>");

            }
            else
            {
                str = str.Replace("[Server Link]", "");
            }
            string pharseData = string.Empty;
            string passSubContentstr = emlTemplaate.SubPassTemplate;

            if (testplan.BIModel.BI_Type.softwareType == BISoftware.Server)
            {
                // The inserted cell holds a [Report_Url] placeholder. It is filled per row only if
                // the data table has a column named Report_Url.
                passSubContentstr = passSubContentstr.Replace("[Server Link Url]", @"<td nowrap=''nowrap''><a href='[Report_Url]' target='_blank'>Server Link</a></td>");

            }
            else
            {
                passSubContentstr = passSubContentstr.Replace("[Server Link Url]", "");
            }

            // Each row starts from a fresh copy of the row template, and every [ColumnName]
            // placeholder is replaced with that row's cell text.
            foreach (DataRow rw in mailData.Rows)
            {
                string tempdataContent = passSubContentstr;

                foreach (DataColumn subitem in mailData.Columns)
                {
                    if (subitem.ColumnName == "DiffFilePath")
                    {
                        string items = rw[subitem.ColumnName].ToString();
                        // DiffFilePath holds comma-separated entries. An entry containing "match"
                        // becomes a View Matched link, one containing "difference" becomes View
                        // Differences, and others are dropped. Because "match" is tested first, an
                        // entry containing both becomes View Matched.
                        string[] urltexts = items.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);



                        string linksTable = "<table width='200'>";
                        foreach (var item in urltexts)
                        {
                            if (item.ToLower().Contains("match"))
                            {
                                linksTable += "<tr><td><a href='" + item.ToString() + "' download='" + item.ToString() + "'  target='_blank'>View Matched</a></td></tr>";
                            }
                            else if (item.ToLower().Contains("difference"))
                            {
                                linksTable += "<tr><td><a href='" + item.ToString() + "' download='" + item.ToString() + "'  target='_blank'>View Differences</a></td></tr>";
                            }
                        }
                        linksTable += "</table>";
                        tempdataContent = tempdataContent.Replace("[" + subitem.ColumnName + "]", "<td nowrap=''nowrap''>" + linksTable + "</td>");
                    }
                    else
                    {
                        tempdataContent = tempdataContent.Replace("[" + subitem.ColumnName + "]", rw[subitem.ColumnName].ToString());
                    }
                }
                // Row fragments are concatenated in table order. No separator is added, so the
                // template must supply any row markup.
                pharseData += tempdataContent;
            }

            string failSubContentstr = String.Empty;
            // Failed rows go through the same substitution as passed rows, but with
            // SubFailTemplate.
            string failSubContentstrt = emlTemplaate.SubFailTemplate;

            if (testplan.BIModel.BI_Type.softwareType == BISoftware.Server)
            {
                failSubContentstrt = failSubContentstrt.Replace("[Server Link Url]", @"<td nowrap=''nowrap''><a href='[Report_Url]' target='_blank'>Server Link</a></td>");

            }
            else
            {
                failSubContentstrt = failSubContentstrt.Replace("[Server Link Url]", "");
            }

            foreach (DataRow rw in mailDataFail.Rows)
            {
                string failtempdataContent = failSubContentstrt;


                foreach (DataColumn subitem in mailDataFail.Columns)
                {
                    if (subitem.ColumnName == "DiffFilePath")
                    {
                        string items = rw[subitem.ColumnName].ToString();
                        string[] urltexts = items.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);



                        string linksTable = "<table width='200'>";
                        foreach (var item in urltexts)
                        {
                            if (item.ToLower().Contains("match"))
                            {
                                linksTable += "<tr><td><a href='" + item.ToString() + "' download='" + item.ToString() + "'  target='_blank'>View Matched</a></td></tr>";
                            }
                            else if (item.ToLower().Contains("difference"))
                            {
                                linksTable += "<tr><td><a href='" + item.ToString() + "' download='" + item.ToString() + "'  target='_blank'>View Differences</a></td></tr>";
                            }
                        }
                        linksTable += "</table>";
                        failtempdataContent = failtempdataContent.Replace("[" + subitem.ColumnName + "]", "<td nowrap=''nowrap''>" + linksTable + "</td>");

                    }

                    else
                    {
                        failtempdataContent = failtempdataContent.Replace("[" + subitem.ColumnName + "]", rw[subitem.ColumnName].ToString());
                    }
                }
                failSubContentstr += failtempdataContent;
            }

            // An empty pass or fail table leaves an empty string in its place, so that section of
            // the template shows no rows.
            str = str.Replace("[TestCasePassContent]", pharseData);
            str = str.Replace("[TestCaseFailContent]", failSubContentstr);




            StringWriter sw = new StringWriter();
            XmlTextWriter w = new XmlTextWriter(sw);
            w.Formatting = Formatting.Indented;
            w.WriteString(str);
            w.Flush();
            return str;

        }
        #endregion
        #endregion

    
        /// <summary>
        /// Acts only when the event's plan Id equals this view's plan and the selected tab shows a
        /// plan of the same name. A view model for any other plan ignores the event.
        /// </summary>
        private void EventsHandler_OnSendEmail(object sender, CommonEventArgs e)
        {
            try
            {
                // If Plan is not a TestPlan, the cast throws and the outer catch logs it.
                TestPlan tpr = (TestPlan)(e.Plan);
                var run_report = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (tpr.Id == TestPlan.Id)
                {
               
                    if (run_report != null && run_report.TestPlan.Name == TestPlan.Name)
                    {
                        int Id = e.Id;
                        // Only email events with a non-null Tag are handled. The Tag carries the
                        // recipient, trimmed of surrounding spaces.
                        if (e.Tag != null && e.IsEmail == true)
                        {
                            string email_id = e.Tag.ToString().Trim();
                            try
                            {
                                // The busy indicator stays on while the history is formatted and
                                // sent. The finally below turns it off.
                                Is_BusyModel.SetBusyIndicator(true, "Sending Email Notifications");
                                DataTable mtd = Format_Run_Data(History_collection);

                                // The formatted table, the plan, the recipient and the run Id from
                                // the event are passed to the shared notification sender.
                                TreeModelData.Instance.SendNotificationEmail(mtd, TestPlan, email_id,Id);
                                Logger4Net.Write(LogLevel.Trace, string.Format("[report] {0} Email Notifications sent.", TestPlan.Name));
                            }
                            catch (Exception generalException)
                            {
                                // The inner catch logs both the exception and its message, so a
                                // send failure does not reach the outer catch.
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
                // This runs on every path, including when the checks fail and the indicator was
                // never turned on.
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
