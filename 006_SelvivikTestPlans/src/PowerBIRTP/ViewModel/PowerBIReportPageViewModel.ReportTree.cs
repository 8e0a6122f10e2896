/*
 * Lets the user pick child visuals of a Power BI model in a grid dialog and adds them to the test
 * plan's report tree. AddReportsToTree raises the busy state and runs AddReportsToCollection on a
 * worker thread. That method fills the model's children, loading the matching group-users node
 * from the service context when they are missing, then turns them into selectable rows and wraps
 * each chosen BIModel in a PBIVisual. The caller then updates the tree and fills in default user
 * counts. It can benchmark the new items, then saves, refreshes and finally clears the busy state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
  public partial class PowerBIReportPageViewModel : Selvivik.Lib.SchedulerViewModelBase, Selvivik.Entities.IViewModel
  {
    /// <summary>
    /// Returns a new collection that receives items only inside the dialog's Closed handler. Any
    /// exception is logged and the collection gathered so far, often empty, is returned.
    /// </summary>
    private async Task<PBITestCaseBaseCollection> AddReportsToCollection(BIModel model, bool IsSearch)
    {
      var rP_Collection = new PBITestCaseBaseCollection();
      try
      {
        // Children that already exist only get their Parent link set. A null or childless model
        // takes the lookup branch, where a null model throws on model.Page_Id and ends in the
        // outer catch.
        if (model != null && model.Children != null && model.Children.Count() > 0)
        {
          model.Children.ToList().ForEach(f => f.Parent = model);
        }
        else
        {
          // Finds the first workspace node in the global tree and, among its descendants, the
          // GROUP_USERS node whose page, report and group ids match the model.
          var ModelUsers = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault()
            .Children.Where(t => t.App_Type.Equals(PowerBiAppType.WorkSpace))
            .Where(t => t.Id.Equals(BIModel.Id))
            .FirstOrDefault().Children.FindItem(m => m.Children).Where(p => p.ModelType.Equals(BIModelType.GROUP_USERS)
            && p.Page_Id.Equals(model.Page_Id)
            && p.Report_Id.Equals(model.Report_Id)
            && p.Group_Id.Equals(model.Group_Id)).FirstOrDefault();
          // The service is queried only when the matching node has no cached children, so repeated
          // calls reuse the children already loaded.
          if (ModelUsers != null && ModelUsers.Children.Count() == 0)
          {
            // Runs the service call off the calling thread and passes the parent's dataset id and
            // the configured user/role setting.
            var list = await Task.Run(() => PowerBIServiceContext.Instance.GetBIModelChildren(ModelUsers, model.Parent.DataSetId, Settings.UserandRoles));

            if (list != null && list.Count > 0)
            {
              if (ModelUsers.Children == null)
              {
                ModelUsers.Children = new BIModelCollection();
              }

              // The collection is changed through the application dispatcher because it may be
              // bound to the UI.
              ApplicationDispatcher.Instance.Dispatch(() =>
              {
                list.ForEach(f => ModelUsers.Children.Add(f));
              });
            }

            // HasChildren mirrors the node's child count after loading, so the tree shows an
            // expander only when there is something under it.
            if (ModelUsers.Children.Count > 0)
            {
              ModelUsers.HasChildren = true;
            }
            else
            {
              ModelUsers.HasChildren = false;
            }

            if (list != null && list?.Count() > 0)
            {
              ApplicationDispatcher.Instance.Dispatch(() =>
              {
                model.Children.Clear();
                // Each result is added to the model as a TreeClone copy, so the model's children
                // are separate objects from those held by the group-users node.
                list.ForEach(f => model.Children.Add((BIModel)f.TreeClone()));
              });

              ApplicationDispatcher.Instance.Dispatch(() =>
              {
                // Parent links are set in a separate dispatch after the clones have been added.
                model.Children.ToList().ForEach(f => f.Parent = model);
              });
            }
          }
        }

        // The header strings must equal the Property names used for each row, which is how the
        // grid matches cells to columns.
        var selectionList = new List<DataRecord>();
        var columnHeaders = new List<string>();
        columnHeaders.Add("Id");
        columnHeaders.Add("Visual Id");
        columnHeaders.Add("Visual Type");
        columnHeaders.Add("Type");
        // The Id column is a 1-based running number. A model with three children gives rows 1, 2
        // and 3.
        var Id = 0;
        foreach (var item in model.Children)
        {
          Id = Id + 1;
          var row = new DataRecord(new List<Property>() { new Property("Id", Id), new Property("Visual Id", item.Visual_Id), new Property("Visual Type", item.Visual_Type), new Property("Type", item.ModelType) }.ToArray());
          // SourceModel keeps the BIModel behind the row so the selected rows can be mapped back
          // to models once the dialog closes.
          row.SourceModel = item;
          selectionList.Add(row);
        }
        // With no children there is nothing to choose, so only a status text is set and the empty
        // collection is returned without opening the dialog.
        if (selectionList != null && selectionList.Count == 0)
        {
          ApplicationDispatcher.Instance.Dispatch(() =>
           {
             LocalizeDictionary.Instance.SetCurrentUIText("Reports are not there in this Group.");
            
             LocalizeDictionary.Instance.SetCurrentUIText("No Reports present in this workspace.");
           });
          return rP_Collection;
        }
        ApplicationDispatcher.Instance.Dispatch(() =>
        {
          var itemSelector = new ItemSelectorGridView(columnHeaders, selectionList);

          // Owning the dialog by the main window keeps it modal over the application.
          itemSelector.Owner = Application.Current.MainWindow;
          itemSelector.Closed += (s, e) =>
          {
            try
            {
              var currentSelection = s as ItemSelectorGridView;
              // Only an explicit OK result (DialogResult true) adds items. Cancel or closing the
              // window leaves the collection empty.
              if (currentSelection.DialogResult != null && currentSelection.DialogResult.Value == true)
              {
                var selectedPBIReports =
                  currentSelection.ViewModel.DataRecordCollection
                    .Where(r => r.Selected)
                    .Select(m => m.SourceModel).ToList();
                foreach (BIModel item in selectedPBIReports)
                {
                  // Each selected model is wrapped in a PBIVisual before it is added to the
                  // returned collection.
                  var pbiDataSet = new PBIVisual(item);
                  rP_Collection.Add(pbiDataSet);
                }
              }
            }
            catch (Exception ex)
            {
              Logger4Net.WriteException(ex);
            }
          };
          itemSelector.ShowDialog();
        });
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      return rP_Collection;
    }

    /// <summary>
    /// Declared async void, so callers cannot await it. Every exception is therefore caught here
    /// and logged instead of being passed on.
    /// </summary>
    public async void AddReportsToTree(BIModel model, bool IsSearch)
    {
      this.HideWaterMarkText = Visibility.Collapsed;
      BusyModel.SetBusyIndicator(true, "Loading ...");
      TestPlan tp = this.TestPlan;
      CommonEventArgs cea = new CommonEventArgs();
      cea.Data = this.TestPlan;
      cea.IsBusy = true;
      EventsHandler.RaiseOnBusyCursorChanged(tp, cea);
      try
      {
        ConfigurationHelper.SetCultureSettings();
        // Task.Run unwraps the returned Task, so the await yields the finished collection from the
        // worker thread.
        var reportCollection = await Task.Run(() => AddReportsToCollection(model, IsSearch));
        Update_Report_Tree_Collection();
        foreach (var item in reportCollection)
        {
          // Items with no user count take the configured default. For example, 0 becomes
          // Settings.NoOfUsers while 5 is kept.
          if (item.NoOfUsers == 0)
          {
            item.NoOfUsers = Settings.NoOfUsers;
          }
        }
        try
        {
          // Indexing WorkspaceCollection[0] throws when there are no workspaces. The local catch
          // logs this so loading and saving still go ahead.
          Change_Grid_Selection(WorkspaceCollection[0]);
          ReportSelectedIndex = 0;
          PBI_selected = WorkspaceCollection[0];
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
        // The benchmark runs only when automatic benchmark or verify is enabled, timed by bm_timer
        // around the awaited run.
        if (TreeModelData.Instance.AutoBenchmarkOrVerify)
        {
          bm_timer.Start();
          var reportList = reportCollection.ToList();
          await BenchmarkSelectedModels(reportList, true, IsSearch);
          BusyModel.SetBusyIndicator(true, "Saving ...");
          TestPlan tp_1 = this.TestPlan;
          CommonEventArgs cea_1 = new CommonEventArgs();
          cea_1.Data = this.TestPlan;
          cea_1.IsBusy = true;

          EventsHandler.RaiseOnBusyCursorChanged(tp_1, cea_1);
          Logger4Net.Write(LogLevel.Debug, "Completed benchmark for all Reports");
          bm_timer.Stop();

          foreach (var item in reportCollection)
          {
            var organization = string.Empty;
            switch (item.ModelType)
            {
              case BIModelType.Report:
              case BIModelType.REPORT_USERS:
                organization = string.Format("{0}_{1}_{2}", this.TestPlan.Id, item.TestCaseId, item.Name);
                break;
              case BIModelType.GROUP_USERS:
                organization = string.Format("{0}_{1}_{2}", this.TestPlan.Id, item.Parent.TestCaseId, item.Parent.Name);
                break;
              case BIModelType.PAGE_USERS:
                organization = string.Format("{0}_{1}_{2}", this.TestPlan.Id, item.Parent.Parent.TestCaseId, item.Parent.Parent.Name);
                break;
              case BIModelType.VISUAL_USERS:
                break;
            }
      
          }
        }
        // On a server the collection is saved on the current thread. Otherwise the save is moved
        // to a worker thread and awaited.
        if (GlobalSharedData.Instance.IsServer)
        {
          SaveReportsCollection();
        }
        else
        {
          await Task.Run(() => SaveReportsCollection());
        }
        try
        {
          Change_Grid_Selection(WorkspaceCollection[0]);
          ReportSelectedIndex = 0;
        }
        catch (Exception ex)
        {
          Logger4Net.WriteException(ex);
        }
        ApplicationDispatcher.Instance.Dispatch(new Action(() => Refresh_PageCount(WorkspaceCollection[0])));
        ApplicationDispatcher.Instance.Dispatch(new Action(() => Refresh()));
      }
      catch (OperationCanceledException ocex)
      {
        Logger4Net.Write(LogLevel.Info, string.Format(("{0} Test Plan Execution Aborted"), this.TestPlan.Name));
        Logger4Net.WriteException(ocex);
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      finally
      {
        // Runs on every path so the busy cursor is always cleared and the workspace counters, when
        // a workspace is present, are reset to zero.
        ApplicationDispatcher.Instance.Dispatch(() => Refresh());
        Selvivik.Common.Events.EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new Selvivik.Common.Events.CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
        var firstWorkspace = this.WorkspaceCollection.FirstOrDefault() as PBIWorkspace;
        if (firstWorkspace != null)
        {
          firstWorkspace.PageCount = 0;
          firstWorkspace.VisualCount = 0;
          firstWorkspace.ReportCount = 0;
        }
      }
    }
  }
}
