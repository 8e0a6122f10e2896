using System;
using System.Data;
using System.IO;
using System.Linq;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel
    {
        private VisualDataRulesRunCollection _Rule_Run_Collection;

        /// <summary>The results of the visual's data rules in this run.</summary>
        public VisualDataRulesRunCollection Rule_Run_Collection
        {
            get { return _Rule_Run_Collection ?? (_Rule_Run_Collection = new VisualDataRulesRunCollection()); }
            set { _Rule_Run_Collection = value; OnPropertyChanged(() => Rule_Run_Collection); }
        }

        /// <summary>
        /// Runs each enabled data rule of the visual on its work table in the current work schema,
        /// as the rule editor's test does: the table's row count, the rows the rule returns (its bad
        /// or its good records), those rows as XML, and Fail when there are bad records. A rule
        /// that cannot run keeps its error message.
        /// </summary>
        private void Assert_Rules(VisualDataRulesCollection rules)
        {
            VisualDataRulesRunCollection runs = new VisualDataRulesRunCollection();
            string tableName = (Model as PBIVisual).Table_Name;
            foreach (Visual_DataRules rule in rules.Where(r => r.Is_Enabled != false))
            {
                Visual_Rule_Run run = new Visual_Rule_Run();
                run.Query = rule.Query;
                run.Rule_Id = rule.Rule_Id;
                run.Rule_Name = rule.Rule_Name;
                run.Description = rule.Rule_Description;
                run.Table_Name = tableName;
                run.bad_records = rule.bad_records;
                try
                {
                    DBManager.AddDatabase(TreeModelData.Instance.CurrentWorkschema);
                    Database database = DBManager.Databases[TreeModelData.Instance.CurrentWorkschema.Display_name];
                    DataSet count = DB.CreateDataSet(database, "select count(*) from " + tableName, "Test");
                    if (count.Tables[0].Rows.Count > 0 && !string.IsNullOrEmpty(count.Tables[0].Rows[0][0].ToString()))
                        run.Total_Count = int.Parse(count.Tables[0].Rows[0][0].ToString());
                    DataSet result = DB.CreateDataSet(database, rule.Query, "Test");
                    StringWriter rows = new StringWriter();
                    result.WriteXml(rows);
                    run.Result_Data = rows.ToString();
                    if (rule.bad_records)
                    {
                        run.Bad_Records_Count = result.Tables[0].Rows.Count;
                        run.Good_Records_Count = run.Total_Count - run.Bad_Records_Count;
                    }
                    else
                    {
                        run.Good_Records_Count = result.Tables[0].Rows.Count;
                        run.Bad_Records_Count = run.Total_Count - run.Good_Records_Count;
                    }
                    bool failed = run.Bad_Records_Count > 0;
                    run.Run_Status = failed ? "Fail" : "Pass";
                    run.Rule_Run_Status_Foreground = failed ? System.Drawing.Brushes.Red : System.Drawing.Brushes.Green;
                    run.Status_Foreground = failed ? "Red" : "Green";
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    run.Run_Status = "Fail";
                    run.Run_Error_Message = ex.Message;
                    run.Rule_Run_Status_Foreground = System.Drawing.Brushes.Red;
                    run.Status_Foreground = "Red";
                }
                runs.Add(run);
            }
            Rule_Run_Collection = runs;
        }
    }
}
