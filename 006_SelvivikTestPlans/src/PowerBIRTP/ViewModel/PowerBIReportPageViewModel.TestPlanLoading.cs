/*
 * Turns a BIModel item that was dragged in or found by search into test-case nodes in the
 * test-plan tree rooted at WorkspaceCollection[0], and returns those nodes in a collection.
 * LoadTestPlan first shows the busy state, rejects drops it cannot handle, and for stress runs
 * overwrites the shared Settings flags. It then switches on the model type. Each case either
 * reuses a node already in the tree, found by an IdName key built from TestPlan.GroupId and
 * zero-padded ids, or builds a new workspace → report → page → visual chain and attaches it with
 * AddToTestCaseCollection. Settings flow down the chain through CopySettings, and the test plan's
 * settings are applied through LoadSettings. At the end the created or reused node goes into the
 * result and PBI_selected is pointed at the node to select, while a finally block clears the busy
 * indicator through the dispatcher.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.Charting;
using Telerik.Windows.Controls.GridView;
using System.Data;
using Timer = System.Threading.Timer;
using Selvivik.Entities;
using Selvivik.CommonControls.Model;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// model is the dragged or searched item. IsSearch switches between two behaviours: a
        /// search merges into an existing workspace without asking, while a drop warns about
        /// duplicates and asks for confirmation. The method returns null for the two rejected drops
        /// (a report page in a stress run, and any visual). It returns an empty collection when
        /// nothing is added or an error is caught, and otherwise a collection holding the single
        /// built or reused node.
        /// </summary>
        public async Task<PBITestCaseBaseCollection> LoadTestPlan(BIModel model, bool IsSearch)
        {
            ConfigurationHelper.SetCultureSettings();
            // The busy indicator and the busy-cursor event are raised before any check, so every
            // early return below has to undo the indicator itself.
            BusyModel.SetBusyIndicator(true, "Loading ...");
            CommonEventArgs eargs = new CommonEventArgs();
            eargs.Data = this.TestPlan;
            eargs.IsBusy = true;
            // Raises the busy-cursor event with the test plan as both the sender and eargs.Data,
            // and with IsBusy set to true.
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, eargs);
            // A stress run cannot start from a single report page. Callers must tell this null
            // result apart from the empty collection that other rejections return.
            if (this.TestPlan.IsStressRun && model.ModelType == BIModelType.ReportPage)
            {
                // These early returns sit outside the try block, so the finally block that
                // normally clears the indicator does not run for them; the indicator is cleared
                // here directly.
                BusyModel.SetBusyIndicator(false);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    MessageBox.Show("Please select any Reports or Workspace to create Stress run", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                });
                return null;
            }
            // A visual dropped on the plan is rejected whether or not the plan is a stress run,
            // again with a null result.
            if (model.ModelType == BIModelType.Visual)
            {
                BusyModel.SetBusyIndicator(false);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    MessageBox.Show("Comparing a visual with visual is not supported", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                });
                return null;
            }
            // For a stress run, every Settings flag below is overwritten: filters are fetched at
            // report, page and visual level, no PDFs are produced, no list or filter comparisons
            // run, and CompareRowsCount becomes 1. The values stay on Settings after this call
            // returns.
            if (this.TestPlan.IsStressRun)
            {
                // For stress run check for only data validation
                Settings.Get_Report_Filters = true;
                Settings.Get_Report_PDF = false;
                Settings.Get_Page_PDF = false;
                Settings.Compare_Report_Filters = false;
                Settings.Comp_Page_List = false;
                Settings.Get_Page_Filters = true;
                Settings.Compare_Page_Filters = false;
                Settings.Comp_Visual_List = false;
                Settings.Get_Visual_Filters = true;
                Settings.Compare_Visual_Filters = false;
                Settings.CompareRowsCount = 1;
            }
            // Node is the method's result. It stays empty on every return inside the try block
            // that happens before the node is added, and it is replaced by a fresh empty
            // collection when an exception is caught.
            PBITestCaseBaseCollection Node = new PBITestCaseBaseCollection();
            // Drageddmodel starts as a placeholder workspace, and the matching case replaces it.
            // PBI_selected keeps pointing at this placeholder unless the selection switch at the
            // end assigns it again.
            PBITestCaseBase Drageddmodel = new PBIWorkspace();
            PBI_selected = Drageddmodel;
            IEnumerable<PBITestCaseBase> WorkspaceTest = WorkspaceCollection[0].Children.FindItem(i => i.Children).Select(i => i);
            // The root is expanded before any checks, so it stays expanded even when the method
            // returns early below.
            WorkspaceCollection[0].IsExpanded = true;
            try
            {

                // Test-plan, project and server items add nothing to the tree, and the method
                // returns the empty collection.
                if (model == null || model.ModelType == BIModelType.PowerBITestPlan || model.ModelType == BIModelType.PowerBIProject || model.ModelType == BIModelType.PowerBIServer)
                {
                    return Node;
                }

                // Only these five model types build nodes. Any other type skips the whole block,
                // and the method returns the empty Node.
                if (model.ModelType == BIModelType.ReportPage || model.ModelType == BIModelType.Report || model.ModelType == BIModelType.PowerBIDataFolder || model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.PowerBIReportFolder)
                {
                    switch (model.ModelType)
                    {
                        case BIModelType.WorkSpace:
                            {
                                // For a drop, a duplicate is detected by the key TestPlan.GroupId
                                // + Parent_Id + Project_Id, with each id padded to four digits.
                                // For example, Parent_Id 3 and Project_Id 15 give the group id
                                // followed by "00030015". If any node in the tree has that IdName,
                                // the method warns and returns a new empty collection.
                                if (!IsSearch)
                                {
                                    IEnumerable<PBITestCaseBase> TestCase = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                    if (TestCase.Where(p =>  p.IdName==this.TestPlan.GroupId + model.Parent_Id.ToString("0000") + model.Project_Id.ToString("0000")).Count() > 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            MessageBox.Show("The node is already existing. Please refer the tree structure to view the test case", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        });
                                        return new PBITestCaseBaseCollection();
                                    }
                                }
                                bool isExisting = false;
                                // For a search, the workspace key is TestPlan.GroupId + Project_Id
                                // only, so Project_Id 15 gives the group id followed by "0015". A
                                // match means the workspace already exists: reports are merged
                                // into it rather than a new node being created.
                                if (IsSearch)
                                {
                                    IEnumerable<PBITestCaseBase> TestCase = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                    if (TestCase.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Count() > 0)
                                    {
                                        IEnumerable<PBITestCaseBase> test = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                        var list = test.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Select(i => i);
                                        // The Count check above guarantees a match here. If that
                                        // match is not a PBIWorkspace, the cast throws, and the
                                        // catch block reports the error.
                                        PBIWorkspace x = (PBIWorkspace)list.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).FirstOrDefault();
                                        x.IsExpanded = true;
                                        // The view model takes over the existing node's BusyModel,
                                        // so the finally block later clears this node's indicator.
                                        this.BusyModel = x.BusyModel;
                                        x.Data_ResultSet = Settings.Data_ResultSet;
                                        x.TestPlan = this.TestPlan;
                                        // AddReports receives the dragged model and the user and
                                        // role settings, and adds its reports under the existing
                                        // workspace.
                                        x.AddReports(model, IsSearch, Settings.UserandRoles);
                                        Drageddmodel.Data_ResultSet = Settings.Data_ResultSet;
                                        // From here on, Drageddmodel is the existing workspace, so
                                        // the settings loop and the result below act on it.
                                        Drageddmodel = x;
                                        // Raises change notification for WorkspaceCollection,
                                        // because the tree was changed inside an existing node and
                                        // not through AddToTestCaseCollection.
                                        OnPropertyChanged(() => WorkspaceCollection);
                                        isExisting = true;
                                    }

                                }
                                // No workspace was reused, so a new one is built. This path runs
                                // for every drop that passed the duplicate check, and for every
                                // search that found no match.
                                if (!isExisting)
                                {
                                    // Only drops ask for confirmation; a search adds the workspace
                                    // without asking.
                                    if (!IsSearch)
                                    {
                                        // isConfirmed stays false, and the method returns the
                                        // empty Node, unless the OK answer has been stored by the
                                        // time Dispatch returns.
                                        bool isConfirmed = false; ;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            isConfirmed = ((MessageBox.Show("Do you wish to add Workspce node", "Information", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK) ? true : false);
                                        });
                                        if (!isConfirmed)
                                        {
                                            return Node;
                                        }
                                    }
                                    // The new workspace is built from the dragged model and placed
                                    // under the root. BIModel = BIModel copies this view model's
                                    // own BIModel property, not the model parameter.
                                    Drageddmodel = new PBIWorkspace(model)
                                    {
                                        TestPlan = this.TestPlan,
                                        Parent = WorkspaceCollection[0],
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        BIModel = BIModel
                                    };
                                    Drageddmodel.IsExpanded = true;
                                    // The busy indicator now follows the new node, and the finally
                                    // block clears this node's indicator.
                                    this.BusyModel = Drageddmodel.BusyModel;
                                    ((PBIWorkspace)Drageddmodel).AddReports(model, IsSearch, Settings.UserandRoles);
                                    // AddToTestCaseCollection attaches the new workspace and its
                                    // reports to the tree.
                                    AddToTestCaseCollection((PBIWorkspace)Drageddmodel);
                                }
                                // The test plan's settings are loaded into the workspace after its
                                // reports exist. Then each child that is not a report page gets
                                // the root's settings through CopySettings. Each child is cast to
                                // PBIReport, so a child of another type throws, and the catch
                                // block handles it.
                                Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                foreach (PBIReport Rnode in Drageddmodel.Children)
                                {
                                    if (Rnode.ModelType != BIModelType.ReportPage)
                                        CopySettings(Rnode, WorkspaceCollection[0]);
                                }
                                break;
                            }
                        // A report folder is handled like a workspace, but with keys and
                        // construction based on model.Parent. The drop check uses the parent's
                        // Parent_Id and Project_Id, and a new workspace is built from
                        // model.Parent.
                        case BIModelType.PowerBIReportFolder:
                            {
                                if (!IsSearch)
                                {
                                    IEnumerable<PBITestCaseBase> test = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                    // Example: if model.Parent has Parent_Id 2 and Project_Id 40,
                                    // the duplicate key is the group id followed by "00020040".
                                    if (test.Where(p => p.IdName == this.TestPlan.GroupId + model.Parent.Parent_Id.ToString("0000") + model.Parent.Project_Id.ToString("0000")).Count() > 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            MessageBox.Show("The node is already existing. Please refer the tree structure to view the test case", "Information", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        });
                                        return new PBITestCaseBaseCollection();
                                    }
                                }
                                bool isExisting = false;
                                if (IsSearch)
                                {
                                    // The search lookup here uses the folder's own Project_Id,
                                    // unlike the drop check above, which uses the folder's parent.
                                    IEnumerable<PBITestCaseBase> test1 = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                    if (test1.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Count() > 0)
                                    {
                                        IEnumerable<PBITestCaseBase> test = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                        var list = test.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Select(i => i);
                                        PBIWorkspace x = (PBIWorkspace)list.Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).FirstOrDefault();
                                        x.IsExpanded = true;
                                        this.BusyModel = x.BusyModel;
                                        x.Data_ResultSet = Settings.Data_ResultSet;
                                        // Unlike the workspace case, this reuse path does not set
                                        // x.TestPlan before merging the reports.
                                        x.AddReports(model, IsSearch, Settings.UserandRoles);
                                        Drageddmodel.Data_ResultSet = Settings.Data_ResultSet;
                                        Drageddmodel = x;
                                        OnPropertyChanged(() => WorkspaceCollection);
                                        isExisting = true;
                                    }
                                }

                                if (!isExisting)
                                {
                                    if (!IsSearch)
                                    {
                                        bool isConfirmed = false; ;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                            isConfirmed = ((MessageBox.Show("Do you wish to add Workspce node", "Information", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.OK) ? true : false);
                                        });
                                        if (!isConfirmed)
                                        {
                                            return Node;
                                        }
                                    }
                                    // The workspace node and its reports come from the folder's
                                    // parent, not from the folder itself.
                                    Drageddmodel = new PBIWorkspace(model.Parent)
                                    {
                                        TestPlan = this.TestPlan,
                                        Parent = WorkspaceCollection[0],
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        BIModel = BIModel
                                    };
                                    Drageddmodel.IsExpanded = true;
                                    this.BusyModel = Drageddmodel.BusyModel;
                                    ((PBIWorkspace)Drageddmodel).AddReports(model.Parent, IsSearch, Settings.UserandRoles);
                                    AddToTestCaseCollection((PBIWorkspace)Drageddmodel);
                                }
                                // In this case every child report gets the root's settings,
                                // including report pages, and no LoadSettings call is made for the
                                // workspace.
                                foreach (PBIReport Rnode in Drageddmodel.Children)
                                {
                                    CopySettings(Rnode, WorkspaceCollection[0]);
                                }
                                break;
                            }

                        // A single report becomes a PBIReport that keeps the dragged model in
                        // DraggedBIModel and carries the user and role list. It is then placed
                        // under a workspace node, which is either found in the tree or newly
                        // built.
                        case BIModelType.Report:
                            {
                                Drageddmodel = new PBIReport(model)
                                {
                                    TestPlan = this.TestPlan,
                                    BIModel = BIModel,
                                    DraggedBIModel = model,
                                    Data_ResultSet = Settings.Data_ResultSet,
                                    IsMissing = false,
                                    IsExpanded = true,
                                    UsersRoleList = Settings.UserandRoles
                                };

                                // A bookmark is copied only when one is present; an empty or null
                                // Bookmark_Data leaves BookmarkData unset.
                                if (!string.IsNullOrEmpty(model.Bookmark_Data))
                                {
                                    (Drageddmodel as Selvivik.CommonControls.Model.PowerBI.PBIReport).BookmarkData = model.Bookmark_Data;
                                }
                                // The root's settings are copied first, and the test plan's
                                // settings are loaded after them.
                                CopySettings(Drageddmodel, WorkspaceCollection[0]);
                                Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                // A workspace is looked up by TestPlan.GroupId + the report's own
                                // Project_Id in four digits. For example, Project_Id 7 gives the
                                // group id followed by "0007".
                                if (WorkspaceCollection[0].Children.FindItem(i => i.Children).Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Count() > 0)
                                {
                                    PBIWorkspace workspacenode = null;
                                    workspacenode = (PBIWorkspace)WorkspaceCollection[0].Children.FindItem(i => i.Children).Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).FirstOrDefault();
                                    workspacenode.IsExpanded = true;
                                    // A report with the key GroupId + parent's Project_Id + own
                                    // Project_Id counts as already present under that workspace.
                                    // Only when none is present is Parent set without renaming.
                                    if (workspacenode.Children.Where(p => p.IdName == this.TestPlan.GroupId + model.Parent.Project_Id.ToString("0000") + model.Project_Id.ToString("0000")).Count() == 0)
                                    {
                                        Drageddmodel.Parent = workspacenode;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                    else
                                    {
                                        Drageddmodel.Parent = workspacenode;
                                        // A report already present gets a random suffix so that
                                        // the names differ. Next(0, 9999) yields 0 to 9998, and
                                        // "D4" pads it: for example, 42 gives Name + "_0042". Two
                                        // drops can still draw the same number.
                                        Random rnd = new Random();
                                        int r = rnd.Next(0, 9999);
                                        string no = r.ToString("D4");
                                        Drageddmodel.Name = Drageddmodel.Name + "_" + no;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                }
                                else
                                {
                                    // No workspace matched, so one is built from the report's
                                    // parent and placed under the root. The report is added as its
                                    // child, and the workspace is attached to the tree with
                                    // AddToTestCaseCollection.
                                    PBIWorkspace workspacenode = new PBIWorkspace(model.Parent)
                                    {
                                        Parent = WorkspaceCollection[0],
                                        BIModel = BIModel,
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        IsMissing = false,
                                        IsExpanded = true
                                    }
                                    ;
                                    CopySettings(workspacenode, WorkspaceCollection[0]);
                                    workspacenode.Parent = WorkspaceCollection[0];
                                    Drageddmodel.Parent = workspacenode;
                                    workspacenode.Children.Add(Drageddmodel);
                                    AddToTestCaseCollection(workspacenode);
                                }
                                break;
                            }
                        // A report page is also wrapped in a PBIReport built from the dragged
                        // model. Stress runs never reach this case, because they were rejected at
                        // the top of the method.
                        case BIModelType.ReportPage:
                            {
                                Drageddmodel = new PBIReport(model)
                                {
                                    TestPlan = this.TestPlan,
                                    BIModel = BIModel,
                                    DraggedBIModel = model,
                                    Data_ResultSet = Settings.Data_ResultSet,
                                    IsMissing = false,
                                    IsExpanded = true,
                                    UsersRoleList = Settings.UserandRoles
                                };
                                // If the new node reports itself as a report page, only
                                // Get_Report_PDF is switched on; no settings are copied or loaded.
                                // The else branch repeats the Report case's settings steps.
                                if (Drageddmodel.ModelType == BIModelType.ReportPage)
                                {
                                    Drageddmodel.Get_Report_PDF = true;
                                }
                                else
                                {
                                    CopySettings(Drageddmodel, WorkspaceCollection[0]);
                                    Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                }
                                // From here on, the workspace lookup, the duplicate check, the
                                // random suffix and the new-workspace path are the same as in the
                                // Report case. The bookmark step is not repeated here.
                                if (WorkspaceCollection[0].Children.FindItem(i => i.Children).Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).Count() > 0)
                                {
                                    PBIWorkspace workspacenode = null;
                                    workspacenode = (PBIWorkspace)WorkspaceCollection[0].Children.FindItem(i => i.Children).Where(p => p.IdName == this.TestPlan.GroupId + model.Project_Id.ToString("0000")).FirstOrDefault();
                                    workspacenode.IsExpanded = true;
                                    if (workspacenode.Children.Where(p => p.IdName == this.TestPlan.GroupId + model.Parent.Project_Id.ToString("0000") + model.Project_Id.ToString("0000")).Count() == 0)
                                    {
                                        Drageddmodel.Parent = workspacenode;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                    else
                                    {
                                        Drageddmodel.Parent = workspacenode;
                                        Random rnd = new Random();
                                        int r = rnd.Next(0, 9999);
                                        string no = r.ToString("D4");
                                        Drageddmodel.Name = Drageddmodel.Name + "_" + no;
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                }
                                else
                                {
                                    // No workspace matched, so a new one built from the page's
                                    // parent holds the node and is attached to the tree.
                                    PBIWorkspace workspacenode = new PBIWorkspace(model.Parent)
                                    {
                                        Parent = WorkspaceCollection[0],
                                        BIModel = BIModel,
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        IsMissing = false,
                                        IsExpanded = true
                                    };
                                    CopySettings(workspacenode, WorkspaceCollection[0]);
                                    workspacenode.Parent = WorkspaceCollection[0];
                                    Drageddmodel.Parent = workspacenode;
                                    workspacenode.Children.Add(Drageddmodel);
                                    AddToTestCaseCollection(workspacenode);
                                }
                                break;
                            }
                        // A page from a data folder becomes a chain of workspace → report → page →
                        // the chosen visuals. Under a stress run, no selection dialog is shown and
                        // VisualNodes stays empty, so the page is added without visual children.
                        case BIModelType.PowerBIDataFolder:
                            {
                                PBITestCaseBaseCollection VisualNodes = new PBITestCaseBaseCollection();
                                if (!this.TestPlan.IsStressRun)
                                {
                                    // The user picks the visuals here. Picking none adds nothing
                                    // and returns an empty collection.
                                    VisualNodes = await Select_Visuals(model);
                                    if (VisualNodes.Count == 0)
                                    {
                                        return Node;
                                    }
                                }
                                // The busy indicator is raised again after the awaited visual
                                // selection, before the tree is searched.
                                BusyModel.SetBusyIndicator(true, "Loading...");
                                IEnumerable<PBITestCaseBase> WorkspaceTestCase = WorkspaceCollection[0].Children.FindItem(i => i.Children);
                                // Here the workspace key is TestPlan.GroupId alone, with no ids
                                // appended.
                                if (WorkspaceTestCase.Where(p => p.IdName == this.TestPlan.GroupId).Count() > 0)
                                {
                                    PBIWorkspace workspacenode = (PBIWorkspace)(WorkspaceCollection[0].Children.FindItem(i => i.Children).Where(p => p.IdName == this.TestPlan.GroupId).FirstOrDefault());
                                    workspacenode.IsExpanded = true;

                                    // The report is looked for by GroupId + the parent report's
                                    // Project_Id. If one exists, a new report node with a random
                                    // suffix is still built next to it, instead of the existing
                                    // node being reused.
                                    if (workspacenode.Children.Where(p => p.IdName == this.TestPlan.GroupId + model.Parent.Project_Id.ToString("0000")).Count() > 0)
                                    {
                                        // ReportId is taken from the parent report's Project_Id.
                                        // The page and the visuals below copy their GroupId and
                                        // ReportId from this node.
                                        PBIReport ReportNode = new PBIReport(model.Parent)
                                        {
                                            TestPlan = this.TestPlan,
                                            BIModel = BIModel,
                                            Parent = workspacenode,
                                            GroupId = workspacenode.GroupId,
                                            ReportId = model.Parent.Project_Id,
                                            Data_ResultSet = Settings.Data_ResultSet,
                                            IsMissing = false,
                                            IsExpanded = true,
                                            UsersRoleList = Settings.UserandRoles
                                        };
                                        CopySettings(ReportNode, WorkspaceCollection[0]);

                                        Random rnd = new Random();
                                        int r = rnd.Next(0, 9999);
                                        string no = r.ToString("D4");
                                        // The same suffix rule as above applies: a number from 0
                                        // to 9998 padded to four digits, for example 7 gives Name
                                        // + "_0007".
                                        ReportNode.Name = ReportNode.Name + "_" + no;
                                        if (!string.IsNullOrEmpty(model.Bookmark_Data))
                                        {
                                            ReportNode.BookmarkData = model.Bookmark_Data;
                                        }
                                        // The page key is GroupId + report id + page id. The check
                                        // runs on the children of the report node that was just
                                        // built.
                                        if (ReportNode.Children.Where(p => p.IdName == this.TestPlan.GroupId + model.Parent.Project_Id.ToString("0000") + model.Project_Id.ToString("0000")).Count() == 0)
                                        {
                                            // The page takes its group and report ids from the
                                            // report node. It receives the report's settings, then
                                            // the test plan's settings.
                                            Drageddmodel = new PBIPage(model)
                                            {
                                                BIModel = BIModel,
                                                TestPlan = this.TestPlan,
                                                Parent = ReportNode,
                                                GroupId = ReportNode.GroupId,
                                                ReportId = ReportNode.ReportId,
                                                IsExpanded = true
                                            };
                                            if (!string.IsNullOrEmpty(model.Bookmark_Data))
                                            {
                                                ReportNode.BookmarkData = model.Bookmark_Data;
                                            }
                                            CopySettings(Drageddmodel, ReportNode);
                                            Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                            // Each chosen visual gets the page as its parent,
                                            // along with the page's ids and settings. A visual
                                            // whose IdName is already a child of the page is
                                            // skipped, so a visual picked twice is added once.
                                            foreach (PBIVisual visual in VisualNodes)
                                            {
                                                visual.Parent = Drageddmodel;
                                                visual.TestPlan = this.TestPlan;
                                                visual.BIModel = BIModel;
                                                visual.GroupId = Drageddmodel.GroupId;
                                                visual.ReportId = Drageddmodel.ReportId;
                                                visual.PageId = Drageddmodel.PageId;
                                                CopySettings(visual, Drageddmodel);
                                                if (Drageddmodel.Children.Where(p => p.IdName == visual.IdName).Count() == 0)
                                                {
                                                    Drageddmodel.Children.Add(visual);
                                                }
                                            }
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                            });
                                        }
                                        else
                                        {
                                            // This branch builds a second suffixed report from the
                                            // same parent, with its own Random instance, and puts
                                            // a new page under it.
                                            PBIReport Report = new PBIReport(model.Parent)
                                            {
                                                TestPlan = this.TestPlan,
                                                BIModel = BIModel,
                                                Parent = workspacenode,
                                                GroupId = workspacenode.GroupId,
                                                ReportId = model.Parent.Project_Id,
                                                Data_ResultSet = Settings.Data_ResultSet,
                                                IsMissing = false,
                                                IsExpanded = true,
                                                UsersRoleList = Settings.UserandRoles
                                            };
                                            CopySettings(Report, WorkspaceCollection[0]);
                                            Random reportRnd = new Random();
                                            int reportR = reportRnd.Next(0, 9999);
                                            string reportNo = reportR.ToString("D4");
                                            Report.Name = Report.Name + "_" + reportNo;
                                            if (!string.IsNullOrEmpty(model.Bookmark_Data))
                                            {
                                                Report.BookmarkData = model.Bookmark_Data;
                                            }
                                            Drageddmodel = new PBIPage(model)
                                            {
                                                BIModel = BIModel,
                                                TestPlan = this.TestPlan,
                                                Parent = Report,
                                                GroupId = Report.GroupId,
                                                ReportId = Report.ReportId,
                                                IsExpanded = true
                                            };

                                            CopySettings(Drageddmodel, Report);
                                            Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                            // The visuals are wired to this page in the same way
                                            // as in the branch above, and duplicates by IdName are
                                            // skipped.
                                            foreach (PBIVisual visual in VisualNodes)
                                            {
                                                visual.Parent = Drageddmodel;
                                                visual.TestPlan = this.TestPlan;
                                                visual.BIModel = BIModel;
                                                visual.GroupId = Drageddmodel.GroupId;
                                                visual.ReportId = Drageddmodel.ReportId;
                                                visual.PageId = Drageddmodel.PageId;
                                                CopySettings(visual, Drageddmodel);
                                                if (Drageddmodel.Children.Where(p => p.IdName == visual.IdName).Count() == 0)
                                                {
                                                    Drageddmodel.Children.Add(visual);
                                                }
                                            }
                                            ApplicationDispatcher.Instance.Dispatch(() =>
                                            {
                                            });

                                        }
                                    }
                                    else
                                    {
                                        // No report matched under the workspace, so the report
                                        // keeps its name without a suffix. The page sets PageId
                                        // from the dragged model's Project_Id, along with
                                        // Data_ResultSet and IsMissing.
                                        PBIReport Report = new PBIReport(model.Parent)
                                        {
                                            TestPlan = this.TestPlan,
                                            BIModel = BIModel,
                                            Parent = workspacenode,
                                            GroupId = workspacenode.GroupId,
                                            ReportId = model.Parent.Project_Id,
                                            Data_ResultSet = Settings.Data_ResultSet,
                                            IsMissing = false,
                                            IsExpanded = true,
                                            UsersRoleList = Settings.UserandRoles
                                        };
                                        CopySettings(Report, WorkspaceCollection[0]);
                                        if (!string.IsNullOrEmpty(model.Bookmark_Data))
                                        {
                                            Report.BookmarkData = model.Bookmark_Data;
                                        }
                                        Drageddmodel = new PBIPage(model)
                                        {
                                            BIModel = BIModel,
                                            TestPlan = this.TestPlan,
                                            Parent = Report,
                                            GroupId = Report.GroupId,
                                            ReportId = Report.ReportId,
                                            PageId = model.Project_Id,
                                            Data_ResultSet = Settings.Data_ResultSet,
                                            IsMissing = false,
                                            IsExpanded = true
                                        };
                                        CopySettings(Drageddmodel, Report);
                                        Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                        // The same visual wiring as above: parent, ids and
                                        // settings come from the page, and each IdName is added
                                        // once.
                                        foreach (PBIVisual visual in VisualNodes)
                                        {
                                            visual.Parent = Drageddmodel;
                                            visual.TestPlan = this.TestPlan;
                                            visual.BIModel = BIModel;
                                            visual.GroupId = Drageddmodel.GroupId;
                                            visual.ReportId = Drageddmodel.ReportId;
                                            visual.PageId = Drageddmodel.PageId;
                                            CopySettings(visual, Drageddmodel);
                                            if (Drageddmodel.Children.Where(p => p.IdName == visual.IdName).Count() == 0)
                                            {
                                                Drageddmodel.Children.Add(visual);
                                            }
                                        }
                                        ApplicationDispatcher.Instance.Dispatch(() =>
                                        {
                                        });
                                    }
                                }
                                else
                                {
                                    // No workspace with the bare group-id key exists. The
                                    // workspace model is found in the shared tree data: take the
                                    // first root item, keep its Server children, walk their
                                    // descendants with FindItem, and pick the first one whose Name
                                    // equals the test plan's name.
                                    BIModel ws = Data.TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(i => i.ModelType == BIModelType.Server).FindItem(i => i.Children).Where(i => i.Name == TestPlan.Name).FirstOrDefault();
                                    // This chain is built bottom-up below. Each level copies its
                                    // parent's settings and then loads the test plan's settings,
                                    // and only the finished workspace is attached with
                                    // AddToTestCaseCollection.
                                    PBIWorkspace workspacenode = new PBIWorkspace(ws)
                                    {
                                        Parent = WorkspaceCollection[0],
                                        BIModel = BIModel,
                                        Data_ResultSet = Settings.Data_ResultSet
                                    };
                                    CopySettings(workspacenode, WorkspaceCollection[0]);
                                    workspacenode.Settings.LoadSettings(TestPlan.Settings);
                                    PBIReport Report = new PBIReport(model.Parent)
                                    {
                                        TestPlan = this.TestPlan,
                                        BIModel = BIModel,
                                        Parent = workspacenode,
                                        GroupId = workspacenode.GroupId,
                                        ReportId = model.Parent.Project_Id,
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        IsMissing = false,
                                        UsersRoleList = Settings.UserandRoles
                                    };
                                    CopySettings(Report, workspacenode);
                                    Report.Settings.LoadSettings(TestPlan.Settings);
                                    Drageddmodel = new PBIPage(model)
                                    {
                                        TestPlan = this.TestPlan,
                                        BIModel = BIModel,
                                        Parent = Report,
                                        GroupId = Report.GroupId,
                                        ReportId = Report.ReportId,
                                        PageId = model.Project_Id,
                                        Data_ResultSet = Settings.Data_ResultSet,
                                        IsMissing = false,
                                        IsExpanded = true
                                    };
                                    CopySettings(Drageddmodel, Report);
                                    Drageddmodel.Settings.LoadSettings(TestPlan.Settings);
                                    // The visuals get their parent and ids from the page. Here no
                                    // CopySettings call is made for them, and IdName duplicates
                                    // are still skipped.
                                    foreach (PBIVisual visual in VisualNodes)
                                    {
                                        visual.Parent = Drageddmodel;
                                        visual.TestPlan = this.TestPlan;
                                        visual.BIModel = BIModel;
                                        visual.GroupId = Drageddmodel.GroupId;
                                        visual.ReportId = Drageddmodel.ReportId;
                                        visual.PageId = Drageddmodel.PageId;
                                        if (Drageddmodel.Children.Where(p => p.IdName == visual.IdName).Count() == 0)
                                        {
                                            Drageddmodel.Children.Add(visual);
                                        }
                                    }
                                    // Children are added from the page upward before the workspace
                                    // is attached, so the whole chain goes into the tree in one
                                    // step.
                                    Report.Children.Add(Drageddmodel);
                                    workspacenode.Children.Add(Report);
                                    AddToTestCaseCollection(workspacenode);
                                }
                                break;
                            }
                    }
                    // The view model's BusyModel now follows the built or reused node, so the
                    // finally block clears that node's indicator.
                    BusyModel = Drageddmodel.BusyModel;
                    if (Drageddmodel != null)
                    {
                        // The result holds exactly one item: the node built or reused by the case
                        // above.
                        Node.Add(Drageddmodel);
                        // PBI_selected points at the node to select. For a workspace it is the
                        // node itself; for a report or report page it is the parent workspace; for
                        // a data-folder page it is the page's grandparent, its workspace. A report
                        // folder has no case here, so PBI_selected keeps the placeholder set
                        // before the try block.
                        switch (model.ModelType)
                        {
                            case BIModelType.WorkSpace:
                                {
                                    PBI_selected = Drageddmodel;
                                    break;
                                }
                            case BIModelType.Report:
                                {
                                    PBI_selected = Drageddmodel.Parent;
                                    break;
                                }
                            case BIModelType.PowerBIDataFolder:
                                {
                                    PBI_selected = Drageddmodel.Parent.Parent;
                                    break;
                                }
                            case BIModelType.ReportPage:
                                {
                                    PBI_selected = Drageddmodel.Parent;
                                    break;
                                }


                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // On any exception, the partial result is discarded and the user sees the
                // exception message. Nodes already attached to the tree before the throw are not
                // removed here.
                Node = new PBITestCaseBaseCollection();
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    MessageBox.Show("Unable to load the selected item: " + ex.Message, "Information", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
            finally
            {
                // This runs for every exit from the try block, including early returns and caught
                // exceptions, and clears the busy indicator through the dispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    BusyModel.SetBusyIndicator(false);
                });
            }
            // Reached after a case completes normally, or after the catch block has replaced Node
            // with an empty collection.
            return Node;
        }
    }
}
