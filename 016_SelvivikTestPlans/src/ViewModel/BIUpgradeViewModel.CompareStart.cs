/*
 * Drives a report comparison test: the parameter names and the two value columns of an
 * UpgradeCompareModel become selections on one micro-prompt collection, first for the source
 * report and then for the target report. Both methods get a prompt collection and stop with an
 * alert if it is null or empty. They then show it through PromptToGetValue and go on only when the
 * result equals the OK dialog resource. OnStartTestCompareReports leaves value matching to
 * UpdateValuesBasedOnFiterNames, while OnStartTestCompareReportsWithFunction matches prompt items
 * itself and stores the collection's JSON on each content selection model.
 */
namespace Selvivik.TestPlans.ViewModel
{
    #region Namespace
    using Selvivik.CommonControls.Controls;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Upgrade;
    using Selvivik.CommonControls.ViewModel;
    using Selvivik.Entities;
    using Selvivik.Entities.TaskGalery;
    using Selvivik.Lib;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Newtonsoft.Json;
    using Selvivik.Data;
    using System.Data;
    #endregion

    /// <summary>
    /// Business Intelligence ViewModel which are methods called by schedulers
    /// </summary>
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The three arrays are built from the same ContentsToBeCompared sequence, so position i in
        /// each refers to the same compared parameter.
        /// </summary>
        public async Task OnStartTestCompareReports(Selvivik.CommonControls.Model.Upgrade.UpgradeCompareModel model)
        {
            ActionLogger.Logger.Log(LogEventLevel.INFORM, "Starting comparing test", "");
            string[] paramName = model.ContentsToBeCompared.Select(x => x.ParamName).ToArray();
            string[] paramValue1 = model.ContentsToBeCompared.Select(x => x.Value1).ToArray();
            string[] paramValue2 = model.ContentsToBeCompared.Select(x => x.Value2).ToArray();

            string id1 = model.ContentSelectionModel1.ContentId;
            string id2 = model.ContentSelectionModel2.ContentId;

            // Caller-supplied command bar items win only when the array is non-null and non-empty;
            // otherwise the standard set with run-report and copy options is used.
            CommandBarItem[] comparisonComponents = model.ComparisonCommandBarItems != null && model.ComparisonCommandBarItems.Length > 0 ? model.ComparisonCommandBarItems : CommandBarItem.StandardComponentWithRunReportAndCopyOption();

            // The prompt models are built for the first content's connection but for both content
            // ids, together with the first content's saved prompt JSON.
            MicroPromptModelCollection microPromptModelCollection = await GetContentComparisonPromptModels(model.ContentSelectionModel1.UserConnection, id1, id2, microPromptModelCollectionJson: model.ContentSelectionModel1.MicroPromptModelCollectionJson, comparisonCommandBarItems: comparisonComponents);
            if (microPromptModelCollection == null || microPromptModelCollection.Count == 0)
            {
                await MicroPromptModelCollection.ShowAlertDialog("Report", "No valid microPrompt models found for current selection", Selvivik.TestPlans.Properties.Resources.Dialog_Cancel_Context);
                return;
            }

            // Initial values come from the source column only, so the dialog opens showing the
            // source report's parameters.
            MicroPromptModelCollection.UpdateInitialValues(microPromptModelCollection, paramName, paramValue1);

            // This call is not awaited, so the code here treats it as returning the dialog result
            // directly.
            string dialogResult =  MicroPromptModelCollection.PromptToGetValue(microPromptModelCollection);

            if (dialogResult == Selvivik.TestPlans.Properties.Resources.Dialog_OK_Context)
            {
                microPromptModelCollection.Update();
                ActionLogger.Logger.Log(LogEventLevel.INFORM, "Setting source filter values through microprompt", "");
                // The trailing 1 goes with the source values and the log line above; the target
                // pass below passes 2 with the target values.
                MicroPromptModelCollection.UpdateValuesBasedOnFiterNames(microPromptModelCollection, paramName, paramValue1, 1);

                microPromptModelCollection.Update();
                ActionLogger.Logger.Log(LogEventLevel.INFORM, "Setting target filter values through microprompt", "");
                MicroPromptModelCollection.UpdateValuesBasedOnFiterNames(microPromptModelCollection, paramName, paramValue2, 2);

                microPromptModelCollection.Update();
            }
        }
        /// <summary>
        /// Optional arguments change the flow: convert_1 and convert_2 rewrite the source and
        /// target value columns, getSuffixName computes a server name in the background, and either
        /// an existing collection or promptJson replaces building prompt models from the content
        /// ids.
        /// </summary>
        public async Task OnStartTestCompareReportsWithFunction(Selvivik.CommonControls.Model.Upgrade.UpgradeCompareModel model, Func<string> getSuffixName = null, string promptJson = null, Selvivik.Data.MicroPromptModelCollection microPromptModelCollectionUsedByCompareModel = null, Func<string[], string[]> convert_1 = null, Func<string[], string[]> convert_2 = null)
        {
            ActionLogger.Logger.Log(LogEventLevel.INFORM, "Starting comparing test", "");

            string[] paramNameBASE = model.ContentsToBeCompared.Select(x => x.ParamName).ToArray();
            string[] paramValue1BASE = model.ContentsToBeCompared.Select(x => x.Value1).ToArray();
            string[] paramValue2BASE = model.ContentsToBeCompared.Select(x => x.Value2).ToArray();

            string[] paramName = new string[paramNameBASE.Length];
            string[] paramValue1 = new string[paramNameBASE.Length];
            string[] paramValue2 = new string[paramNameBASE.Length];

            // A converter must return an array at least as long as the name array, because later
            // lookups index it by the original parameter position.
            if (convert_1 != null)
                paramValue1BASE = convert_1(paramValue1BASE);

            if (convert_2 != null)
                paramValue2BASE = convert_2(paramValue2BASE);

            Task<string> t = null;
            // Started before the prompt is built so it can run while the dialog is open; its
            // result is read only after the source selections are applied.
            if (getSuffixName != null)
                t = System.Threading.Tasks.Task<string>.Factory.StartNew(getSuffixName);
            MicroPromptModelCollection microPromptModelCollection = null;
            if (microPromptModelCollectionUsedByCompareModel != null)
            {
                // The supplied collection is rebuilt from the JSON of each of its models instead
                // of being used as the working object.
                microPromptModelCollection = Selvivik.Data.MicroPromptModelCollection.GetMicroPromptModelCollectionFromJSON(microPromptModelCollectionUsedByCompareModel.Select(x => x.ToJSON()).ToArray());
            }
            else
            {
                // Here the fallback is the run-report-only command bar, unlike the first method's
                // standard set with copy.
                CommandBarItem[] comparisonComponents = model.ComparisonCommandBarItems != null && model.ComparisonCommandBarItems.Length > 0 ? model.ComparisonCommandBarItems : CommandBarItem.GetOnlyRunReportCommandBarItem();

                if (promptJson == null)
                {
                    microPromptModelCollection = Selvivik.CommonControls.Model.ReportComparison.ContentSelectionModel.GetContentComparisonPromptModels(model.ContentSelectionModel1.UserConnection,
                        model.ContentSelectionModel1.ContentId, model.ContentSelectionModel2.ContentId,
                        model.ContentSelectionModel1.MicroPromptModelCollectionJson, model.RunReportCustomFunctionForSetValue, model.ContentSelectionModel1.IDSetValueFunction, model.ContentSelectionModel1.CheckData, comparisonComponents);
                }
                else
                {
                    // A non-null promptJson skips the content-id lookup, and the command bar items
                    // chosen above are not used on this path.
                    microPromptModelCollection = Selvivik.Data.MicroPromptModelCollection.GetMicroPromptModelCollectionFromJSON(promptJson);
                }
            }

            if ((null == microPromptModelCollection) || (microPromptModelCollection.Count == 0))
                {
                await MicroPromptModelCollection.ShowAlertDialog("Report",
                    "No valid microPrompt models found for current selection",
                    Selvivik.TestPlans.Properties.Resources.Dialog_Cancel_Context);
                return;
            }

            // Keeps only parameters whose name is a key in the collection and records each one's
            // original position; for names [A, B, C] with only A and C present, nice ends at 2 and
            // indexes starts [0, 2].
            int nice = 0; int[] indexes = new int[paramNameBASE.Length];
            for (int i = 0; i < paramNameBASE.Length; i++)
            {
                if (microPromptModelCollection.ContainsKey(paramNameBASE[i]))
                {
                    paramName[nice] = paramNameBASE[i];
                    paramValue1[nice] = paramValue1BASE[i];
                    paramValue2[nice] = paramValue2BASE[i];
                    indexes[nice] = i;
                    nice++;
                }
            }

            paramName = paramName.Take(nice).ToArray();
            paramValue1 = paramValue1.Take(nice).ToArray();
            paramValue2 = paramValue2.Take(nice).ToArray();

            string dialogResult =  MicroPromptModelCollection.PromptToGetValue(microPromptModelCollection);

            if (dialogResult == Selvivik.TestPlans.Properties.Resources.Dialog_OK_Context)
            {
                microPromptModelCollection.Update();
                // The first content's JSON is saved right after the dialog and saved again once
                // the source selections are applied.
                model.ContentSelectionModel1.MicroPromptModelCollectionJson = microPromptModelCollection.ToJSON();

                ActionLogger.Logger.Log(LogEventLevel.INFORM, "Setting source filter values through microprompt", "");
                for(int i= 0; i < nice; i++)
                {
                    // The indexer is safe here because the filtering loop admitted only names the
                    // collection contains.
                    var mp = microPromptModelCollection[paramName[i]];
                    int index = indexes[i];

                    var val_check = paramValue1BASE[index].ToString();
                    // A match on the item Id, compared as text, is tried first, so a numeric key
                    // in the source column selects by id before any text match.
                    var item = mp.Items.FirstOrDefault(r => r.Id.ToString() == val_check);
                    if (item == null)
                    {
                        // The fallback compares Value and the source value with case and
                        // surrounding spaces ignored, and requires full equality.
                        item = mp.Items.FirstOrDefault(r =>
                        r.Value.ToUpper().Trim() == paramValue1BASE[index].ToUpper().Trim());
                    }

                    if (item != null)
                    {
                        item.SelectedValue = true;
                    }
                    else
                    {
                        // A missing match is only logged; the loop goes on and that parameter
                        // keeps whatever items were already flagged.
                        ActionLogger.Logger.Log(LogEventLevel.ERROR,
                            $"\nValues not found.\nParamater Name = {paramName[i]}, \nParamater value = {paramValue1BASE[index]}, \nUnable to find the value to select for report1 in the microprompt",
                            "");
                    }

                    // SelectedValues is rebuilt from every item whose SelectedValue flag is true,
                    // so it lists each flagged item and not just the one matched here.
                    mp.SelectedValues.Clear();
                    foreach (MSPromptTypeItem item_S in mp.Items)
                    {
                        if (item_S.SelectedValue == true)
                        {
                            mp.SelectedValues.Add(item_S.Value);
                        }
                    }

                    mp.Update();
                }
                microPromptModelCollection.Update();
                model.ContentSelectionModel1.MicroPromptModelCollectionJson = microPromptModelCollection.ToJSON();


                // An empty or null suffix leaves ServerName as it was; if the dialog is not
                // confirmed, this task is never awaited.
                if (t != null)
                {
                    var s = await t;
                    if (!string.IsNullOrEmpty(s))
                        model.ContentSelectionModel1.ServerName = s;
                }

                for (int i = 0; i < nice; i++)
                {
                    var mp = microPromptModelCollection[paramName[i]];
                    int index = indexes[i];

                    var val_check = paramValue2BASE[index].ToString();
                    // The target pass uses the same id-first rule but reads the target column
                    // through the same saved index.
                    var item = mp.Items.FirstOrDefault(r => r.Id.ToString() == val_check);
                    if (item == null)
                    {
                        // Unlike the source pass, the target fallback accepts any item whose
                        // normalized Value contains the target value, so "WEST" would match an
                        // item "NORTH WEST".
                        item = mp.Items.FirstOrDefault(r =>
                        r.Value.ToUpper().Trim().Contains(paramValue2BASE[index].ToUpper().Trim()));
                    }
                    if (item != null)
                    {
                        item.SelectedValue = true;
                    }
                    else
                    {
                        ActionLogger.Logger.Log(LogEventLevel.ERROR,
                            $"\nValues not found.\nParamater Name = {paramName[i]}, \nParamater value = {paramValue2BASE[index]}, \nUnable to find the value to select for report2 in the microprompt",
                            "");
                    }

                    mp.SelectedValues.Clear();
                    foreach (MSPromptTypeItem item_S in mp.Items)
                    {
                        if (item_S.SelectedValue == true)
                        {
                            mp.SelectedValues.Add(item_S.Value);
                        }
                    }
                    mp.Update();
                }
                microPromptModelCollection.Update();
                // The target snapshot is taken from the same collection the source pass changed,
                // and it goes to the second content selection model.
                model.ContentSelectionModel2.MicroPromptModelCollectionJson = microPromptModelCollection.ToJSON();
            }
        }
    }
}
