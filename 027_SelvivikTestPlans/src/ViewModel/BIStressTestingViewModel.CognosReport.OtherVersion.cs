/*
 * Turns one module string from a Cognos import into stress models appended to the given
 * collection. A "tableName=…columnName=…selectQuery=…" line yields one CognosStress model. Each
 * "TEST_REPORTS=" segment yields a Cognos_Report whose CUID and name are fetched from
 * CognosServiceContext with the view model's BIModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.Stress;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Helper;
using System.IO;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// lineCount numbers the TEST_REPORTS segments within this one call.
        /// </summary>
        private void _addCognosReport(string module, StressModelCollection collection, Selvivik.Common.Helper.KeyValCollection kvCollection, string Selected_format)
        {
            int lineCount = 0;
            if (module.ToUpper().Contains("TABLENAME="))
            {
                var reportModel = new StressModel();
                // After splitting on the keywords and ";", index 0 becomes the page name, index 1
                // the table name and index 2 the select query.
                var line = module.Split(new string[] { "tableName=", "columnName=", "selectQuery=", ";" }, StringSplitOptions.RemoveEmptyEntries);

                if (line.Length <=4 )
                {
                    var cQuery = line[2];
                    var cTableName = line[1];
                    reportModel.Model_type = BIModelType.CognosStress;
                    reportModel.PageName = line[0];
                    reportModel.CognosTableName = cTableName;
                    reportModel.CognosSelectQuery = cQuery;
                    reportModel.BIModel = this.BIModel;

                    // The table form always takes the first format the model offers.
                    reportModel.SelectedFormat = reportModel.FormatCollection[0];

                    collection.Add(reportModel);
                }
            }

            if (module.ToUpper().Contains("TEST_REPORTS="))
            {
                // The text between "TEST_REPORTS=" markers forms the segments.
                // "TEST_REPORTS=A;TEST_REPORTS=B" gives "A;" and "B", because the leading empty
                // piece is dropped.
                foreach (var content in module.Split(new[] { "TEST_REPORTS=" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    lineCount++;
                    // From the second segment on, an alert and an error log entry carry the
                    // segment count, and the busy indicator is cleared. The segment is still
                    // imported afterwards.
                    if (lineCount > 1)
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
                        {

                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString());

                        Is_BusyModel.SetBusyIndicator(false);
                    }

                    // The doc id is the first non-empty piece around "TEST_DOC_ID=", so
                    // "TEST_DOC_ID=X" gives "X".
                    var docId = content.Split(new[] { "TEST_DOC_ID=" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    if (docId == null)
                        continue;
                    var reportModel = new StressModel();
                    reportModel.PagePath = docId;
                    reportModel.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(this.BIModel, docId);
                    reportModel.Model_type = BIModelType.Cognos_Report;
                    reportModel.PageName = CognosServiceContext.Instance.GetReportName(this.BIModel, docId);
                    reportModel.BIModel = this.BIModel;
                    // Every report from this module gets the same CognosParameters.
                    reportModel.Parameters = kvCollection.CognosParameters;
                    try
                    {
                        // The requested format is used when the model offers it; otherwise "PDF"
                        // is used, and "PDF" is also looked up from the collection if the lookup
                        // throws.
                        reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals(Selected_format)).FirstOrDefault();
                        if (string.IsNullOrEmpty(reportModel.SelectedFormat))
                        {
                            reportModel.SelectedFormat = "PDF";
                        }
                    }
                    catch
                    {
                        reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f.Equals("PDF")).FirstOrDefault();
                    }
                    collection.Add(reportModel);

                }
            }
        }
    }
}
