using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {
        /// <summary>
        /// A report node made from the report the tree shows: a new node key, the report's name,
        /// kind, ids and urls, to be benchmarked. A failure is only logged.
        /// </summary>
        public PBIReport(BIModel model)
        {
            try
            {
                Test_CaseId = Guid.NewGuid().ToString();
                ModelType = model.ModelType;
                Name = model.Name;
                GroupId = model.Group_Id;
                ReportId = model.Report_Id;
                DatasetId = model.DataSetId;
                EmbedUrl = model.EmbedUrl;
                WebUrl = model.WebUrl;
                BenchmarkResult = "Create";
                IsExpanded = false;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public PBIReport()
        {
        }
    }
}
