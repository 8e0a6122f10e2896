/*
 * Collects the runs of several plans into one flat collection by calling the plan run procedure
 * once per parsed id against the repository's database. The database is registered with DBManager
 * and then fetched by the repository's display name, so those two calls must stay in this order.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;

namespace Selvivik.CommonControls.RunHistory
{
    public partial class HistoryModel
    {
        /// <summary>
        /// The runs of every plan in the comma-separated id list (for example "4,7,12"), read from
        /// the repository's plan run procedure one plan at a time, for the run history calendar.
        /// A plan whose runs cannot be read is logged and left out.
        /// </summary>
        public RunHistory_ItemCollection LoadAllRunHistory(Repository repository, string testPlanIds)
        {
            RunHistory_ItemCollection runHistoryCollection = new RunHistory_ItemCollection();
            // A null repository, or a null or empty id list, returns the empty collection without
            // touching the database.
            if (repository == null || string.IsNullOrEmpty(testPlanIds))
            {
                return runHistoryCollection;
            }
            ConfigurationHelper.SetCultureSettings();
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            // RemoveEmptyEntries drops blanks and each id is trimmed, so "4,, 7" yields plans 4
            // and 7; a non-numeric id throws inside the try, so only that id is skipped.
            foreach (string id in testPlanIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                    {
                        cmd.SetParameter("V_TP_ID", int.Parse(id.Trim()));
                        // Only the first table of the result set is read, and rows are appended in
                        // call order with no sorting or de-duplication.
                        DataTable runTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                        if (runTable != null)
                        {
                            foreach (DataRow row in runTable.Rows)
                            {
                                RunHistory_Item item = new RunHistory_Item();
                                item.Id = int.Parse(row["TP_RUN_ID"].ToString());
                                item.TP_Id = int.Parse(row["TP_ID"].ToString());
                                item.TP_Name = row["TP_NAME"].ToString();
                                // A null TP_RUNTIME makes Convert.ToDateTime throw, which drops
                                // the rest of that plan's rows while rows already added stay in
                                // the collection.
                                item.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                                runHistoryCollection.Add(item);
                            }
                        }
                        DB.Close(cmd);
                    }
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }
            return runHistoryCollection;
        }
    }
}
