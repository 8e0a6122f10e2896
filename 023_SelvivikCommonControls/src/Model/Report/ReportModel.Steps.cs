using System.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportModel
    {
        /// <summary>
        /// The browser steps for one worksheet of this report, built as a run of this report
        /// builds them.
        /// </summary>
        private DataTable GetSeleniumStepsForRun(BIModel model, string worksheetName, TableauInitializationParameters initParams)
        {
            return StepsRunModel().GetSeleniumStepsForRun(model, worksheetName, initParams);
        }

        /// <summary>
        /// The browser steps for all sheets of this report in one browser run, built as a run of
        /// this report builds them.
        /// </summary>
        private DataTable GetSeleniumStepsForRun(BIModel model)
        {
            return StepsRunModel().GetSeleniumStepsForRun(model);
        }

        /// <summary>
        /// A run of this report with its settings, properties and one sheet run per sheet, which
        /// the step builders read.
        /// </summary>
        private ReportRunModel StepsRunModel()
        {
            ReportRunModelCollection sheetRuns = new ReportRunModelCollection();
            foreach (ReportModel sheet in SheetModelCollection)
            {
                sheetRuns.Add(new ReportRunModel { Model = sheet, Settings = Settings });
            }
            return new ReportRunModel { Model = this, Settings = Settings, Properties = Properties, SheetsModelRunCollection = sheetRuns };
        }
    }
}
