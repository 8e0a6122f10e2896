using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Web;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The parameter editor of a report pair (Edit_Report_Parameters): its entries, read from the
    /// pair's parameters, and the editor's OK, which writes them back.
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The editor's entries of the pair's parameters, its "name=value" pairs joined by "&amp;"
        /// (names and values URL-decoded). For a Cognos report each entry lists the choices of the
        /// prompt whose label its name holds, those its value names ticked.
        /// </summary>
        private void FillParameterCollection(UpgradeCompareModel model, CognosPromptModelCollection prompts)
        {
            Param_Collection.Clear();
            foreach (string pair in model.Parameters.Split(new[] { "&" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                Parameter_Collection_Values entry = new Parameter_Collection_Values
                {
                    model_id = model.TestCaseId,
                    Parameter_Name = HttpUtility.UrlDecode(parts[0]).Trim(),
                    Parameter_Value = parts.Length > 1 ? HttpUtility.UrlDecode(parts[1]).Trim() : string.Empty
                };
                CognosPromptModel prompt = prompts == null ? null : prompts.FirstOrDefault(p => entry.Parameter_Name.ToUpper().Contains(HttpUtility.UrlDecode(p.Prompt_Label).ToUpper().Trim()));
                if (prompt != null)
                {
                    string[] chosen = entry.Parameter_Value.Split(new[] { "(#0#)", "(#1#)", "#_#" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string choice in prompt.Prompt_Data_List.Keys)
                        entry.Prompt_Data_List.Add(new CognosPromptTypeItem(choice, chosen.Contains(choice, StringComparer.OrdinalIgnoreCase)));
                }
                Param_Collection.Add(entry);
            }
            Parameters_Collection = null;
        }

        /// <summary>
        /// The prompts of a Cognos report (its choices), as the server lists them; null for a
        /// report of another kind, when the server lists none or cannot be asked (logged).
        /// </summary>
        private CognosPromptModelCollection GetCognosPrompts(UpgradeCompareModel model)
        {
            if (model.ConnectionOneModel.BI_Type.softwareType != BISoftware.COGNOS)
                return null;
            try
            {
                string reportName = model.ReportPath.Split(new[] { "--" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                string prompts = CognosServiceContext.Instance.GetReportPrompts(model.ConnectionOneModel, reportName, "PDF", model.sap_Report_CUID, Settings.TimeOut);
                return string.IsNullOrEmpty(prompts) ? null : XmlHelper.Deserialize<CognosPromptModelCollection>(prompts);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// The editor's OK for a pair of this plan (in the tab shown): the pair's parameters become
        /// the entries' names and values, URL-encoded, as "name=value" pairs joined by "&amp;"; the
        /// plan's Save stores them.
        /// </summary>
        private void EventsHandler_OnParametersSave(object sender, CommonEventArgs e)
        {
            try
            {
                TestPlan plan = e.Plan as TestPlan;
                TabModel tab = TreeModelData.Instance.TabsData.FirstOrDefault(t => t.IsSelected);
                if (plan == null || TestPlan == null || plan.Id != TestPlan.Id || tab == null || tab.TestPlan.Name != TestPlan.Name || !(e.Tag is ICollectionView))
                    return;
                UpgradeCompareModel model = ReportsCollection.FirstOrDefault(r => r.TestCaseId == e.Id);
                if (model == null)
                    return;
                ObservableCollection<PageParameters> entries = (ObservableCollection<PageParameters>)((ICollectionView)e.Tag).SourceCollection;
                model.Parameters = string.Join("&", entries.Select(p => HttpUtility.UrlEncode(p.Parameter_Name) + "=" + HttpUtility.UrlEncode(p.Parameter_Value)));
                TestPlan.Has_UnsavedData = true;
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV344").ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
