/*
 * Saves the subject areas of the current test plan in two stages. First, on the calling thread,
 * each area's selected child items and each item's selected columns are turned into an XML string
 * stored on the area. Then a background task inserts new areas and updates changed ones through
 * DBHelper, in parallel. Because the XML is built first, the saved models already carry
 * Selected_Children_Xml. Any exception from either stage is logged and not passed on to the
 * caller.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Common.Data;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    using System.Threading.Tasks;

    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {



        private async Task OnSaveEntity(object item)
        {
            // Nothing is saved when there is no test plan or when the process runs as the server.
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {

                Logger4Net.Write(LogLevel.Debug, "Saving subject areas.");
                Is_BusyModel.ChangeMessage("Saving subject areas.. Please wait...");
                _ = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

                DataRow dr = null;
                try
                {
                    foreach (var list in SubjectArea_Collection)
                    {
                        // Each area gets a new table, so its XML holds only its own selected
                        // items.
                        DataTable tableCollection = new DataTable("Selected Subject Areas");
                        tableCollection.Columns.Add(new DataColumn("Subject Area"));
                        tableCollection.Columns.Add(new DataColumn("Subject Area Table Item"));
                        tableCollection.Columns.Add(new DataColumn("Is_FactFolder"));
                        tableCollection.Columns.Add(new DataColumn("Selected Columns"));
                        var children = list.Children;
                        // Only children whose Is_Selected is true become rows.
                        var filteredChildren = new SubjectAreaItemCollection(
                            (children.Where(child => child.Is_Selected == true)));

                        foreach (var child in filteredChildren)
                        {
                            dr = tableCollection.NewRow();
                            dr["Subject Area"] = list.SubjectArea_Name;
                            dr["Subject Area Table Item"] = child.SubjectArea_Name;
                            dr["Is_FactFolder"] = child.Is_FactFolder;

                            // Each item's selected columns go into their own table, whose XML
                            // becomes the text of the outer row's "Selected Columns" cell. For
                            // example, selected table T with selected columns c1 and c2 gives one
                            // outer row whose cell holds a two-row XML table. An item with no
                            // selected columns still gets a row, holding an empty table.
                            DataTable innerTableCollection = new DataTable("Selected Column Areas");
                            innerTableCollection.Columns.Add(new DataColumn("Selected_Columns"));
                            var innerChildren = child.Children;
                            var innerFilteredChildren = new SubjectAreaItemCollection((innerChildren.Where(innerChild => innerChild.Is_Selected == true)));

                            DataRow innerdr = null;

                            foreach (var innerChild in innerFilteredChildren)
                            {
                                innerdr = innerTableCollection.NewRow();
                                innerdr["Selected_Columns"] = innerChild.SubjectArea_Name;


                                innerTableCollection.Rows.Add(innerdr);
                            }
                            string toXml = DBHelper.ConvertDatatableToXML(innerTableCollection);
                            dr["Selected Columns"] = toXml;
                            tableCollection.Rows.Add(dr);
                        }
                        // An area with no selected children still receives the XML of an empty
                        // table.
                        list.Selected_Children_Xml = DBHelper.ConvertDatatableToXML(tableCollection);
                    };

                    // Database work runs off the calling thread, and the await resumes only after
                    // every area has been handled.
                    await Task.Run(async () =>
                    {
                        //Save the Subject areas.
                        var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                        int parallelCount = 0;
                        ParallelOptions po = new ParallelOptions();
                        // TryParse leaves 0 when the setting is missing or not numeric, so the
                        // save falls back to one area at a time. A value of "4" allows four.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelCount);
                        po.MaxDegreeOfParallelism = (parallelCount == 0) ? 1 : parallelCount;
                        Parallel.ForEach(this.SubjectArea_Collection, po, (runModel) =>
                        {
                            // Tc_Id 0 marks an area not yet stored, so it is inserted. A positive
                            // id with Is_Dirty set is updated and then marked clean. All other
                            // areas are skipped.
                            if (runModel.Tc_Id == 0)
                            {
                                DBHelper.SaveTestCase(runModel, bi_model, this.Test_Plan);
                                runModel.Is_Saved = true;
                            }
                            else if (runModel.Is_Dirty && runModel.Tc_Id > 0)
                            {
                                DBHelper.UpdateTestCase(runModel, bi_model, this.Test_Plan);
                                runModel.Is_Dirty = false;
                            }
                        });
                    });
                }
                catch (Exception ex)
                {
                    // A failure inside Parallel.ForEach arrives wrapped in an AggregateException.
                    // Areas saved before the failure stay saved.
                    Logger4Net.WriteException(ex);
                }
            }
        }

    }
}
