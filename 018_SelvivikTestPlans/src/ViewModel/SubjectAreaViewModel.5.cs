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

        private async void NavigateAction(object item)
        {
            // A navigation request while the screen is busy is refused, which blocks re-entry into
            // this async void handler. On the server nothing can answer a dialog, so the request
            // proceeds even when busy.
            if (this.Is_BusyModel.IsBusy && !GlobalSharedData.Instance.IsServer) { RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00273).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow }); return; }

            try
            {
                // The busy indicator and busy cursor switched on here are always cleared in the
                // finally block, including after the early return and after an exception.
                this.Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                var mainTestplancls_ = this.Test_Plan;

                CommonEventArgs cmtpack_ = new CommonEventArgs();
                cmtpack_.Data = this.Test_Plan;
                cmtpack_.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(mainTestplancls_, cmtpack_);

                if (item != null)
                {
                    if (item.ToString().Equals(ConstantNames.Back))
                        this.CurrentStep.NavigateToName = ConstantNames.Start;

                    else if (item.ToString().Equals(ConstantNames.Next))
                    {

                        // The collection is stored before the selection is examined, so the next
                        // step receives it even when navigation is refused below.
                        this.CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, this.SubjectArea_Collection);
                        await Task.Run(() =>
                        {
                            this.CurrentStep.Parameters.SetParameterValue(
                            ConstantNames.Settings, this.Test_Plan.Settings);
                        });
                        SubjectAreaItemCollection collection = new SubjectAreaItemCollection();
                        SubjectAreaItemCollection collectionwithcolumns = new SubjectAreaItemCollection();
                        // This builds one entry per subject area, holding its selected children. A
                        // subject area with no selected child still adds an empty entry, so the
                        // count equals the number of subject areas.
                        foreach (var subjectArea in this.SubjectArea_Collection)
                        {
                            var children = subjectArea.Children;
                            var filteredChildren = new SubjectAreaItemCollection(children.Where(child => child.Is_Selected));
                            var childrenWithColumns = children;
                            var childrenfilteredColumns = new SubjectAreaItemCollection(childrenWithColumns.Where(child => child.Is_Selected));
                            collection.Add(filteredChildren);
                            collectionwithcolumns.Add(childrenfilteredColumns);

                        }

                        // This is true whenever at least one subject area exists, whatever is
                        // selected. The alert branch is reached only when the subject area
                        // collection is empty.
                        if (collection.Count > 0 || (collectionwithcolumns.Count > 0))
                        {
                            // Selected test types are stored as comma-joined names; for example,
                            // two selected types give "TypeA,TypeB". LoadScreenData splits this
                            // same format, so the separator must stay "," in both places.
                            this.Settings.SubjectAreaTestType_Selected = String.Join(",", this.SubjectAreaTestType_Collection.Where(r => r.Is_Selected).Select(r => r.SubjectArea_type.ToString()).ToList());
                            // Settings are serialized into the test plan before they are pushed to
                            // the step parameters, so the Run step reads the updated string.
                            this.Test_Plan.Settings = this.Settings.ToString();
                            this.CurrentStep.Parameters.SetParameterValue(
                                ConstantNames.Settings, this.Test_Plan.Settings);
                            await Task.Run(() =>
                            {
                                this.CurrentStep.Parameters.SetParameterValue(
                                    ConstantNames.Settings, this.Test_Plan.Settings);
                            });
                            // NavigateToName is set only on success. The publish below carries
                            // whatever target is current.
                            this.CurrentStep.NavigateToName = ConstantNames.Run;
                        }
                        else
                        {
                            if (!GlobalSharedData.Instance.IsServer) { RadWindow.Alert(new DialogParameters() { Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00343).ToString() }, Header = "Alert", Owner = Application.Current.MainWindow }); }
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(Messages.MSG00343).ToString());
                            // The return skips the publish, so the wizard stays on this step. The
                            // finally block still resets the busy state.
                            return;
                        }

                    }
                }

                // This is also reached when item is null or is neither Back nor Next, which
                // republishes the step with its existing target.
                EventAggManager.Publish(this.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
                CommonEventArgs cmtpack_ = new CommonEventArgs();
                cmtpack_.Data = this.Test_Plan;
                cmtpack_.IsBusy = false;
                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, cmtpack_);
            }

        }


        private async Task OnSaveEntity(object item)
        {
            // Saving happens only on a client with a loaded test plan; otherwise the method does
            // nothing.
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
                        // A new table is created per subject area, so each area's XML holds only
                        // its own selected tables.
                        DataTable tableCollection = new DataTable("Selected Subject Areas");
                        tableCollection.Columns.Add(new DataColumn("Subject Area"));
                        tableCollection.Columns.Add(new DataColumn("Subject Area Table Item"));
                        tableCollection.Columns.Add(new DataColumn("Is_FactFolder"));
                        tableCollection.Columns.Add(new DataColumn("Selected Columns"));
                        var children = list.Children;
                        var filteredChildren = new SubjectAreaItemCollection(
                            (children.Where(child => child.Is_Selected == true)));

                        foreach (var child in filteredChildren)
                        {
                            dr = tableCollection.NewRow();
                            dr["Subject Area"] = list.SubjectArea_Name;
                            dr["Subject Area Table Item"] = child.SubjectArea_Name;
                            dr["Is_FactFolder"] = child.Is_FactFolder;

                            // The selected columns of a table are serialized into their own XML
                            // string, which is stored in one cell of the outer row. A table with
                            // no selected column still gets a row whose XML has no rows.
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
                        // The XML is attached to the subject area before the parallel save, which
                        // reads it.
                        list.Selected_Children_Xml = DBHelper.ConvertDatatableToXML(tableCollection);
                    };

                    await Task.Run(async () =>
                    {
                        //Save the Subject areas.
                        var bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                        int parallelCount = 0;
                        ParallelOptions po = new ParallelOptions();
                        // A missing or non-numeric setting leaves parallelCount at 0, which
                        // becomes 1, meaning sequential saves. A value of "4" allows up to four
                        // subject areas to be saved at once.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelCount);
                        po.MaxDegreeOfParallelism = (parallelCount == 0) ? 1 : parallelCount;
                        Parallel.ForEach(this.SubjectArea_Collection, po, (runModel) =>
                        {
                            // Tc_Id 0 marks a test case not yet stored, so it is inserted. Only a
                            // positive id with pending changes is updated; other cases are left
                            // alone.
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
                    // Failures are logged and not rethrown, so callers awaiting this method cannot
                    // tell whether the save completed.
                    Logger4Net.WriteException(ex);
                }
            }
        }

    }
}
