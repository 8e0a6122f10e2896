/*
 * Reads the workbook permissions for a Tableau test case and stores them as UTF-8 bytes on the
 * job. GetData clones the test case's BI connection, sets the clone's content URL to the test
 * object's path, checks the session and then asks TableauServiceContext for the permissions
 * string. Benchmark writes the result to Data and Run writes it to RunData. Both set EndTime and
 * mark the job Passed only when the stored bytes are non-empty, so an exception or an empty
 * permissions string ends in Failed with a note appended to RunLog.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selvivik.CommonControls.Model
{
    public class PermissionsJob : JobBase
    {
        public override DataStoreType ContentType
        {
            get
            {
                return DataStoreType.BI;
            }
        }
        /// <summary>
        /// Returns an empty string when the session check fails, so callers treat an unreachable
        /// connection like a workbook with no permissions. A test case that is not a
        /// FunctionalTestCaseModel, or whose BiObject is not a TableauObject, throws here, and
        /// Benchmark or Run catches it.
        /// </summary>
        public async Task<string> GetData(ITestCaseModel testcase)
        {

            string permissions = string.Empty;

            FunctionalTestCaseModel biTestCase = testcase as FunctionalTestCaseModel;
            // The content URL is written to the object returned by Clone, and the session check
            // and the permissions call both use that object rather than BIConnection.
            var TempBIModel = (BIModel)biTestCase.BIConnection.Clone();
            TableauObject bif = (TableauObject)biTestCase.BiObject;
            TempBIModel.tableau_content_url = bif.Path;
            bool isConnectionValid = await BIOperationsManager.Instance.CheckConnectionSession(biTestCase.BIConnection.BI_Type.softwareType, new List<BIModel> { TempBIModel });

            if (!isConnectionValid)
            {
                return permissions;
            }
            permissions = TableauServiceContext.Instance.GetWorkBookPermissions(TempBIModel, TempBIModel.SiteId, TempBIModel.Workbook_id);
            if (!string.IsNullOrEmpty(permissions))
            {
                return permissions;
            }
            return permissions;  
        }
        public override async Task Benchmark(ITestCaseModel testCase)
        {
            try
            {
                string permissions = await GetData(testCase);
                Data = System.Text.Encoding.UTF8.GetBytes(permissions);
            }
            catch (Exception ex)
            {
                Data = new byte[0];
                Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                EndTime = DateTime.Now;
                if (Data == null || Data.Length == 0)
                {
                    Status = RunStatus.Failed;
                    RunLog += "Permissions data not available";
                }
                else
                {
                    Status = RunStatus.Passed;
                }
            }
        }
        public override async Task Run(ITestCaseModel testCase)
        {
            try
            {
                string permissions = await GetData(testCase);
                RunData = System.Text.Encoding.UTF8.GetBytes(permissions);
            }
            catch (Exception ex)
            {
                RunData = new byte[0];
                Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {
                EndTime = DateTime.Now;
                if (RunData == null || RunData.Length == 0)
                {
                    Status = RunStatus.Failed;
                    RunLog += "Permissions run data not available";
                }
                else
                {
                    Status = RunStatus.Passed;
                }
            }
        }
        public override async Task Set(ITestCaseModel testCase)
        {

        }
    }
}
