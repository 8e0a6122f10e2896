/*
 * Reads and writes rule metadata through stored procedures on the database registered for a given
 * repository. Each method first applies culture settings, registers the repository with DBManager
 * and fetches the database by the repository's display name, then runs one procedure. Long text
 * fields are stored as UTF-16 byte arrays and decoded the same way on load, and flags are stored
 * as 'Y' or 'N'. Every method catches and logs exceptions instead of throwing, so callers see
 * failure only as an unchanged item or a short or empty collection.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Selvivik.TestPlans.Rules.Data
{
    public class DBHelper
    {
        /// <summary>
        /// Inserts a rule row and writes the resulting id back into ruleItem.Id. The item is also
        /// changed in place: a missing created or modified date is set to DateTime.Now before being
        /// sent, so the caller's object carries the same timestamps as the stored row.
        /// </summary>
        public static void SaveRules(RuleItem ruleItem, Repository repository)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                using (var cmd = Common.Data.DB.CreateProcedure(db, "INSERT_METADATA_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", ruleItem.Id);
                    cmd.SetParameter("V_RULE_GUID", ruleItem.Rule_GUID);
                    cmd.SetParameter("V_RULE_NAME", ruleItem.Name);
                    cmd.SetParameter("V_DESCRIPTION", ruleItem.Description);
                    // Booleans travel as single characters, true as 'Y' and false as 'N';
                    // LoadRules reads back only "Y" as true.
                    cmd.SetParameter("V_IS_ACTIVE", ruleItem.Rule_Is_Active ? 'Y' : 'N');
                    cmd.SetParameter("V_IS_CUSTOM", ruleItem.Rule_Is_Custom? 'Y' : 'N');
                    // Null and empty text are both sent as null, so an empty example loads back as
                    // the property's default. Non-empty text becomes UTF-16 bytes, two per basic
                    // character; for example "x = 1" (5 characters) becomes 10 bytes.
                    if (!string.IsNullOrEmpty(ruleItem.Rule_NonCompliant))
                    {
                        cmd.SetParameter("V_NON_COMPLAINT_EX", Encoding.Unicode.GetBytes(ruleItem.Rule_NonCompliant));
                    }
                    else
                    {
                        cmd.SetParameter("V_NON_COMPLAINT_EX", null);
                    }
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Compliant))
                    {
                        cmd.SetParameter("V_COMPLAINT_EX", Encoding.Unicode.GetBytes(ruleItem.Rule_Compliant));
                    }
                    else
                    {
                        cmd.SetParameter("V_COMPLAINT_EX", null);
                    }
                    // The estimated fix time is always sent as 0, whatever the item holds.
                    cmd.SetParameter("V_ESTIMATED_FIX_TIME", 0);
                    if(!ruleItem.Rule_CreatedDate.HasValue)
                    {
                        ruleItem.Rule_CreatedDate = DateTime.Now;
                    }
                    if (!ruleItem.Rule_ModifiedDate.HasValue)
                    {
                        ruleItem.Rule_ModifiedDate = DateTime.Now;
                    }
                    cmd.SetParameter("V_CREATED_DATE", ruleItem.Rule_CreatedDate);
                    cmd.SetParameter("V_UPDATED_DATE", ruleItem.Rule_ModifiedDate);
                    cmd.SetParameter("V_RULE_TYPE", ruleItem.Rule_type);
                    cmd.SetParameter("V_RULE_SEVERITY", ruleItem.Rule_severity);
                    cmd.SetParameter("V_RULE_TAG", ruleItem.Tag);
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Query))
                    {
                        cmd.SetParameter("V_RULE_QUERY", Encoding.Unicode.GetBytes(ruleItem.Rule_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_RULE_QUERY", null);
                    }
                    // A null Rule_DataModel throws NullReferenceException here, before the
                    // procedure runs. The catch below only logs it, so nothing is inserted and Id
                    // keeps its old value.
                    cmd.SetParameter("V_RULE_MODEL", ruleItem.Rule_DataModel.Id);
                    cmd.SetParameter("V_RULE_BI_TOOL", ruleItem.Rule_bitool);
                    cmd.SetParameter("V_RULE_BI_OBJ_TYPE", ruleItem.Rule_OBJ_TYPE);
                    cmd.SetParameter("V_CREATED_BY", ruleItem.Owner_Created);
                    cmd.SetParameter("V_UPDATED_BY", ruleItem.Owner_updated);
                    // The failure type is sent as the enum member name, which LoadRules turns back
                    // into the enum with Enum.Parse.
                    cmd.SetParameter("V_RULE_FAILURE_TYPE", ruleItem.Rule_FailureType.ToString());
                    cmd.ExecuteNonQuery();
                    // After execution the V_RULE_ID parameter value is parsed as an int. A null or
                    // non-numeric value throws here, after the procedure has already run, and is
                    // only logged.
                    ruleItem.Id = int.Parse(cmd.GetParameterValue("V_RULE_ID").ToString());
                    Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sends every field of ruleItem under the same parameter names as SaveRules, but reads
        /// nothing back. A modified date that is already set is sent unchanged, so it advances only
        /// if the caller sets Rule_ModifiedDate; only a missing date is filled with DateTime.Now.
        /// </summary>
        public static void UpdateRules(RuleItem ruleItem, Repository repository)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                using (var cmd = Common.Data.DB.CreateProcedure(db, "UPDATE_METADATA_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", ruleItem.Id);
                    cmd.SetParameter("V_RULE_GUID", ruleItem.Rule_GUID);
                    cmd.SetParameter("V_RULE_NAME", ruleItem.Name);
                    cmd.SetParameter("V_DESCRIPTION", ruleItem.Description);
                    cmd.SetParameter("V_IS_ACTIVE", ruleItem.Rule_Is_Active ?'Y' : 'N');
                    cmd.SetParameter("V_IS_CUSTOM", ruleItem.Rule_Is_Custom ?'Y' : 'N');
                    if (!string.IsNullOrEmpty(ruleItem.Rule_NonCompliant))
                    {
                        cmd.SetParameter("V_NON_COMPLAINT_EX", Encoding.Unicode.GetBytes(ruleItem.Rule_NonCompliant));
                    }
                    else
                    {
                        cmd.SetParameter("V_NON_COMPLAINT_EX", null);
                    }
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Compliant))
                    {
                        cmd.SetParameter("V_COMPLAINT_EX", Encoding.Unicode.GetBytes(ruleItem.Rule_Compliant));
                    }
                    else
                    {
                        cmd.SetParameter("V_COMPLAINT_EX", null);
                    }
                    cmd.SetParameter("V_ESTIMATED_FIX_TIME", 0);
                    if (!ruleItem.Rule_CreatedDate.HasValue)
                    {
                        ruleItem.Rule_CreatedDate = DateTime.Now;
                    }
                    if (!ruleItem.Rule_ModifiedDate.HasValue)
                    {
                        ruleItem.Rule_ModifiedDate = DateTime.Now;
                    }
                    cmd.SetParameter("V_CREATED_DATE", ruleItem.Rule_CreatedDate);
                    cmd.SetParameter("V_UPDATED_DATE", ruleItem.Rule_ModifiedDate);
                    cmd.SetParameter("V_RULE_TYPE", ruleItem.Rule_type);
                    cmd.SetParameter("V_RULE_SEVERITY", ruleItem.Rule_severity);
                    cmd.SetParameter("V_RULE_TAG", ruleItem.Tag);
                    if (!string.IsNullOrEmpty(ruleItem.Rule_Query))
                    {
                        cmd.SetParameter("V_RULE_QUERY", Encoding.Unicode.GetBytes(ruleItem.Rule_Query));
                    }
                    else
                    {
                        cmd.SetParameter("V_RULE_QUERY", null);
                    }
                    // As in SaveRules, a null Rule_DataModel throws before execution, so the
                    // update is skipped and only a log entry is written.
                    cmd.SetParameter("V_RULE_MODEL", ruleItem.Rule_DataModel.Id);
                    cmd.SetParameter("V_RULE_BI_TOOL", ruleItem.Rule_bitool);
                    cmd.SetParameter("V_RULE_BI_OBJ_TYPE", ruleItem.Rule_OBJ_TYPE);
                    cmd.SetParameter("V_CREATED_BY", ruleItem.Owner_Created);
                    cmd.SetParameter("V_UPDATED_BY", ruleItem.Owner_updated);
                    cmd.SetParameter("V_RULE_FAILURE_TYPE", ruleItem.Rule_FailureType.ToString());
                    cmd.ExecuteNonQuery();
                    Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Returns the rules matching ruleItem.Id, sorted by Name; no other field of ruleItem is
        /// used. Data models are fetched first so each row's RULE_MODEL value can be matched to a
        /// model object. If that fetch, or any step before the row loop, fails, the result is
        /// empty.
        /// </summary>
        public static RuleItemCollection LoadRules(RuleItem ruleItem, Repository repository)
        {
            var rules = new RuleItemCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                var dataModelCollection = DBManager.GetAllDataModel(repository);
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                using (var cmd = Common.Data.DB.CreateProcedure(db, "GET_METADATA_RULES"))
                {
                    cmd.SetParameter("V_RULE_ID", ruleItem.Id);
                    // Only the first table of the returned data set is read.
                    var dt = Common.Data.DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            var item = new RuleItem();
                            try
                            {
                            // A non-numeric RULE_ID or an unknown failure-type name throws here,
                            // which skips only that row; the error is logged and the other rows
                            // still load.
                            item.Id = int.Parse(row["RULE_ID"].ToString());
                            item.Rule_GUID = row["RULE_GUID"].ToString();
                            item.Name = row["RULE_NAME"].ToString();
                            item.Description = row["DESCRIPTION"].ToString();
                            // Any value other than exactly "Y" gives false, including "N" and a
                            // database null, which ToString turns into an empty string.
                            item.Rule_Is_Active = (row["IS_ACTIVE"].ToString() == "Y") ? true : false;
                            item.Rule_Is_Custom = (row["IS_CUSTOM"].ToString() == "Y") ? true : false;
                            // Binary columns are decoded as UTF-16, matching how SaveRules encodes
                            // them; a database null leaves the property at its default.
                            var nonCompliant = row["NON_COMPLAINT_EX"];
                            if(nonCompliant != DBNull.Value)
                            {
                                item.Rule_NonCompliant = Encoding.Unicode.GetString((byte[])nonCompliant);
                            }
                            var complaint = row["COMPLAINT_EX"];
                            if (complaint != DBNull.Value)
                            {
                                item.Rule_Compliant = Encoding.Unicode.GetString((byte[])complaint);
                            }
                            var createdDate = row["CREATED_DATE"];
                            if (createdDate != DBNull.Value)
                            {
                                // Dates pass through TreeModelData.Instance.ParseRequestDate
                                // before being stored on the item.
                                item.Rule_CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(createdDate));
                            }
                            var updatedDate = row["UPDATED_DATE"];
                            if (updatedDate != DBNull.Value)
                            {
                                item.Rule_ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(updatedDate));
                            }
                            item.Rule_type = row["RULE_TYPE"].ToString();
                            item.Rule_FailureType = (RuleFailureType)Enum.Parse(typeof(RuleFailureType), row["RULE_FAILURE_TYPE"].ToString());
                            item.Rule_severity = row["RULE_SEVERITY"].ToString();
                            item.Tag = row["RULE_TAG"].ToString();
                            var rulesql = row["RULE_QUERY"];
                            if (rulesql != DBNull.Value)
                            {
                                item.Rule_Query = Encoding.Unicode.GetString((byte[])rulesql);
                            }
                            try
                            {
                                // Ids are matched as text, so a model with Id 7 matches a cell
                                // whose text is "7". No match gives null through FirstOrDefault,
                                // and any error in the lookup is swallowed here, so the rule still
                                // loads without a data model. Saving that rule back then fails at
                                // Rule_DataModel.Id and is only logged.
                                item.Rule_DataModel = dataModelCollection.Where(r => r.Id.ToString() == row["RULE_MODEL"].ToString()).FirstOrDefault();
                            }
                            catch(Exception)
                            {

                            }
                            item.Rule_bitool = row["RULE_BI_TOOL"].ToString();
                            item.Rule_OBJ_TYPE = row["RULE_BI_OBJ_TYPE"].ToString();
                            item.Owner_Created = row["CREATED_BY"].ToString();
                            item.Owner_updated = row["UPDATED_BY"].ToString();
                            rules.Add(item);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Sorting runs after the catch, so a partial list from a failed read is still returned
            // in order. OrderBy is stable, so rules with equal names keep their row order.
            rules = new RuleItemCollection(rules.OrderBy(r => r.Name));
            return rules;
        }

        /// <summary>
        /// Loads saved views into RuleItem objects by reusing rule fields: VIEW_GUID goes to
        /// Rule_GUID, QUERY_SQL to Rule_Query, BASE_XML_PATH to Rule_XMLBasePath and SAMPLE_CONTENT
        /// to Rule_XML. No parameter is passed, so every row the procedure returns is loaded.
        /// </summary>
        public static RuleItemCollection LoadRulesViews(Repository repository)
        {
            var rules = new RuleItemCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(repository);
                var db = DBManager.Databases[repository.Display_name];
                using (var cmd = Common.Data.DB.CreateProcedure(db, "GET_METADATA_VIEWS"))
                {
                    var dt = Common.Data.DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {                        
                        // Unlike LoadRules, there is no per-row catch, so one bad row stops the
                        // loop. The rows read before it are still returned, sorted, after the
                        // outer catch logs the error.
                        foreach (DataRow row in dt.Rows)
                        {
                            var item = new RuleItem();                            
                            item.Rule_GUID = row["VIEW_GUID"].ToString();
                            item.Name = row["VIEW_NAME"].ToString();
                            var createdDate = row["CREATED_DATE"];
                            if (createdDate != DBNull.Value)
                            {
                                item.Rule_CreatedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(createdDate));
                            }
                            var updatedDate = row["UPDATED_DATE"];
                            if (updatedDate != DBNull.Value)
                            {
                                item.Rule_ModifiedDate = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(updatedDate));
                            }
                            var rulesql = row["QUERY_SQL"];
                            if (rulesql != DBNull.Value)
                            {
                                // Decoded as UTF-16, the same way as the rule query in LoadRules.
                                item.Rule_Query = Encoding.Unicode.GetString((byte[])rulesql);
                            }
                            item.Rule_XMLBasePath = row["BASE_XML_PATH"].ToString();
                            item.Rule_XML = row["SAMPLE_CONTENT"].ToString();
                            item.Rule_bitool = row["BI_TOOL"].ToString();
                            item.Owner_Created = row["CREATED_BY"].ToString();
                            item.Owner_updated = row["UPDATED_BY"].ToString();
                            rules.Add(item);
                        }
                    }
                    Common.Data.DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            rules = new RuleItemCollection(rules.OrderBy(r => r.Name));
            return rules;
        }
    }
}
