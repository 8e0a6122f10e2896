/*
 * Turns the XML stored on a rule run into a DataTable for display: assigning Visual_Rule_Run
 * parses its Result_Data with DataSet.ReadXml and publishes the first table as ResultData. The
 * constructor sets the run before the test plan, so parsing happens during construction.
 */
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using System;
using System.Data;
using System.IO;

namespace Selvivik.CommonControls.ViewModel
{
    public class Visual_Rule_Results_Viewmodel : SelvivikViewModelBase
    {
        private DataTable _ResultData;
        private TestPlan _test_plan;
        private Visual_Rule_Run _Visual_Rule_Run;
       
        public DataTable ResultData
        {
            get
            {
                return _ResultData;
            }
            set
            {
                _ResultData = value;
                OnPropertyChanged(() => ResultData);
            }
        }

        public TestPlan Test_Plan
        {
            get
            {
                return _test_plan;
            }
            set
            {
                _test_plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }

        public Visual_Rule_Run Visual_Rule_Run
        {
            get
            {
                return _Visual_Rule_Run;
            }
            set
            {
                _Visual_Rule_Run = value;
                OnPropertyChanged(() => Visual_Rule_Run);
                // Parsing runs on every assignment, after listeners have been told the run
                // changed.
                GetValidationData(Visual_Rule_Run);
            }
        }

        private void GetValidationData(Visual_Rule_Run Visual_Rule_Run)
        {
            string msrxml = string.Empty;
            // Both branches read Result_Data, so bad_records does not change what is parsed.
            if (Visual_Rule_Run.bad_records)
            {
                msrxml = Visual_Rule_Run.Result_Data;
            }
            else
            {
                msrxml = Visual_Rule_Run.Result_Data;
            }
            StringReader sr = new StringReader(msrxml);
            // Empty or whitespace-only XML leaves ResultData as it was, which is null on the first
            // load.
            if (!string.IsNullOrEmpty(msrxml.Trim()))
            {
                sr = new StringReader(msrxml);
                DataSet ds = new DataSet();
                // ReadXml infers tables from the elements; for example
                // <Rows><Row><A>1</A></Row></Rows> yields a table Row with one column A and one
                // row holding 1.
                ds.ReadXml(sr);
                if (ds.Tables != null && ds.Tables.Count > 0)
                {
                    // Copy detaches the table from the temporary DataSet.
                    ResultData = ds.Tables[0].Copy();
                }
                else
                {
                    ResultData = new DataTable();
                }
            }
        }

        public Visual_Rule_Results_Viewmodel(Model.Visual_Rule_Run run_model, TestPlan testplan)
        {
            this.Visual_Rule_Run = run_model;
            this.Test_Plan = testplan;
        }
    }
}
