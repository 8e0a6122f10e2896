using System.Linq;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// The text with only the first occurrence of search replaced; unchanged when search does
        /// not occur (a Tableau "workbook/view" path becomes "workbook/sheets/view").
        /// </summary>
        private static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search, System.StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        /// <summary>
        /// A BusinessObjects document of an imported link, found on the plan's connection by its
        /// CUID or its id (as the link's IDTYPE says); the link's page path follows "--".
        /// </summary>
        private void Import_SAP_Reports(string docId, string sid_type, string report_type, string r_path, string Selected_format, StressModelCollection collection)
        {
            var reportModel = new StressModel { BIModel = BIModel };
            if (string.Equals((sid_type ?? string.Empty).Trim(), "CUID", System.StringComparison.OrdinalIgnoreCase))
            {
                reportModel.SAP_REPORT_CUID = docId;
                reportModel.PagePath = SAPBOServiceContext.Instance.GetReportID(BIModel, docId);
            }
            else
            {
                reportModel.PagePath = docId;
                reportModel.SAP_REPORT_CUID = SAPBOServiceContext.Instance.GetInfoObjectCUID(BIModel, docId);
            }
            if (!string.IsNullOrEmpty(r_path))
            {
                reportModel.PagePath += "--" + r_path;
            }
            reportModel.PageName = SAPBOServiceContext.Instance.GetReportName(BIModel, reportModel.SAP_REPORT_CUID);
            reportModel.Model_type = ImportedType(report_type, BIModelType.SAPReport);
            AddImportedReport(reportModel, Selected_format, "PDF", collection);
        }

        /// <summary>
        /// A Cognos report of an imported link, found on the plan's connection by its path.
        /// </summary>
        private void Import_Cognos_Reports(string docId, StressModel reportModel, string Selected_format, StressModelCollection collection)
        {
            reportModel.BIModel = BIModel;
            reportModel.PagePath = docId;
            reportModel.SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(BIModel, docId);
            reportModel.PageName = CognosServiceContext.Instance.GetReportName(BIModel, docId);
            reportModel.Model_type = BIModelType.Cognos_Report;
            AddImportedReport(reportModel, Selected_format, "PDF", collection);
        }

        /// <summary>
        /// A Tableau view of an imported link, with the ids the link names.
        /// </summary>
        private void Import_Tableau_Reports(string pagePath, string tableauContenturl, string projectid, string workbookid, string tabuserid, string viewid, string siteid, string sap_item_cuid, string report_type, string pageName, string Selected_format, StressModelCollection collection)
        {
            AddImportedReport(ImportedView(pagePath, tableauContenturl, projectid, workbookid, tabuserid, viewid, siteid, sap_item_cuid, pageName, ImportedType(report_type, BIModelType.TableauData)), Selected_format, "DATA", collection);
        }

        /// <summary>
        /// A MicroStrategy document of an imported link, with the ids the link names.
        /// </summary>
        private void Import_Micro_Reports(string pagePath, string tableauContenturl, string projectid, string workbookid, string tabuserid, string viewid, string siteid, string sap_item_cuid, string report_type, string pageName, string Selected_format, StressModelCollection collection)
        {
            AddImportedReport(ImportedView(pagePath, tableauContenturl, projectid, workbookid, tabuserid, viewid, siteid, sap_item_cuid, pageName, ImportedType(report_type, BIModelType.MicroStrategyDashboard)), Selected_format, "Html", collection);
        }

        private StressModel ImportedView(string pagePath, string contentUrl, string projectid, string workbookid, string tabuserid, string viewid, string siteid, string sap_item_cuid, string pageName, BIModelType type)
        {
            return new StressModel
            {
                BIModel = BIModel,
                PageName = pageName,
                PagePath = pagePath,
                tableau_content_url = contentUrl,
                Project_Id = projectid,
                Workbook_id = workbookid,
                Tab_User_id = tabuserid,
                View_id = viewid,
                SiteId = siteid,
                SAP_REPORT_CUID = sap_item_cuid,
                Model_type = type
            };
        }

        /// <summary>
        /// The link's REPORT_TYPE when it names a model type, else the given one.
        /// </summary>
        private static BIModelType ImportedType(string report_type, BIModelType otherwise)
        {
            return System.Enum.TryParse(report_type, out BIModelType type) ? type : otherwise;
        }

        /// <summary>
        /// The link's format when the model offers it, else the given one; the model joins the
        /// import.
        /// </summary>
        private static void AddImportedReport(StressModel reportModel, string Selected_format, string otherwise, StressModelCollection collection)
        {
            reportModel.SelectedFormat = reportModel.FormatCollection.Where(f => f == Selected_format).FirstOrDefault() ?? otherwise;
            lock (collection)
            {
                collection.Add(reportModel);
            }
        }
    }
}
