/*
 * Runs the select-all flows of a Power BI test plan run step and opens its report mapping dialog.
 * The first handler reuses the test-case tree stored in the current step's parameters or, if that
 * tree is empty, reloads saved cases, marks them selected and stores the result back. It then
 * shows the mapping grid only if a report already has a mapping name. Two other handlers load
 * reports or report mappings on a background task, then on the dispatcher copy each loaded
 * report's mapping onto the tree node with the same Test_CaseId. Every handler clears its busy
 * indicator in a finally block.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, this method must catch its own exceptions, so both levels log them.
        /// The incoming event args are replaced before use.
        /// </summary>
        private async void CheckWorkspaceForSelectAllScenario(CommonEventArgs obj)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading...");
                ConnectionMappingVisibility = Visibility.Visible;
                MappingGridVisibility = Visibility.Collapsed;
                PBITestCaseBaseCollection pBITestCaseBases = new PBITestCaseBaseCollection();
                // The step parameter is the source of the tree. If it does not hold a
                // PBITestCaseBaseCollection, the cast gives null, the indexing below throws, and
                // the outer catch logs it.
                pBITestCaseBases = CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection) as PBITestCaseBaseCollection;
                // A missing first root, or one without children, counts as not yet loaded. Only
                // then are saved cases reloaded. Otherwise the stored tree is adopted as-is at the
                // else branch.
                if (pBITestCaseBases[0] == null || pBITestCaseBases[0].Children.Count <= 0)
                {
                    BusyModel.SetBusyIndicator(true, "Loading...");
                    try
                    {
                        BusyModel.SetBusyIndicator(true, "Loading...");
                        Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                        BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                        var testPlanRun = TestPlan;
                        obj = new CommonEventArgs();
                        obj.Data = TestPlan;
                        obj.IsBusy = true;
                        // This raises the busy cursor for the test plan. The inner finally always
                        // raises the matching IsBusy = false, even if loading fails.
                        EventsHandler.RaiseOnBusyCursorChanged(testPlanRun, obj);
                        await LoadSavedTestCases();

                        // checkall feature function

                        if (WorkspaceCollection != null && WorkspaceCollection.Count > 0)
                        {
                            var selectAll = WorkspaceCollection[0].Children;

                            // Every node FindItem yields from the root's children, walked by their
                            // Children, is marked selected.
                            selectAll.FindItem(p => p.Children).ToList().ForEach(p => p.IsSelected = true);
                            WorkspaceCollection[0].IsSelected = true;
                            pBITestCaseBases = WorkspaceCollection;
                        }

                        // checkall feature function end
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, pBITestCaseBases);
                        // This repeats the selection on the root's direct children and stores
                        // WorkspaceCollection again. If WorkspaceCollection is null or empty, this
                        // line throws, the inner catch logs it, and the parameter keeps the value
                        // written just above.
                        WorkspaceCollection[0].Children.ToList().ForEach(p => p.IsSelected = true);
                        WorkspaceCollection[0].IsSelected = true;

                        CurrentStep.Parameters.SetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection, WorkspaceCollection);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);

                    }
                    finally
                    {
                        EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                    }
                }
                else
                {
                    WorkspaceCollection = pBITestCaseBases;
                }
                var mappingMethod = ReportsCollection;

                // The grid is shown when at least one report has a non-empty Mapping_Name. For
                // example, three reports with one named mapping gives Visible, and three with none
                // gives Collapsed.
                if (mappingMethod.Where(p => (!String.IsNullOrEmpty((p as PBIReport).Mapping_Name))).Count() > 0)
                {
                    MappingGridVisibility = Visibility.Visible;
                }
                else
                {
                    MappingGridVisibility = Visibility.Collapsed;
                }
			}
			catch (Exception ex)
			{
                Logger4Net.WriteException(ex);
                
			}
			finally
			{
                BusyModel.SetBusyIndicator(false);
			}
		}

		private async void CheckReportsForSelectAllScenario()
		{
			try
			{
				#region Manually Recursive SelectAll

				// Loading runs off the UI thread. Each copy onto the tree is then queued through
				// the application dispatcher, because the tree nodes belong to the UI.
				await Task.Run(() => LoadReportsForSelectAll());

				foreach (PBIReport report in ReportsCollection)
				{
					Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
					{
						// Matching is by Test_CaseId across the whole subtree, and the first match
						// wins. If there is no match, the report is skipped.
						var _item = (PBIReport)WorkspaceCollection[0].Children.FindItem(p =>
						    p.Children).Where(p =>
						    p.Test_CaseId.Equals(((PBITestCaseBase)report).Test_CaseId))
						    .FirstOrDefault();
						_item?.CopyMapping(report);
					});
				}
				ConnectionMappingVisibility = Visibility.Collapsed;

				#endregion Manually Recursive SelectAll
			}
			catch (Exception ex)
			{
                Logger4Net.WriteException(ex);
                // The exception message is shown in a wrapped text block, at most 350 wide, in an
                // alert owned by the main window.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
			}
			finally
			{
                BusyModel.SetBusyIndicator(false);
            }
        }

		private async void CheckReportMappingsForSelectAllScenario()
		{
			try
			{
				// This follows the same flow as the reports handler, except the background step
				// loads report mappings. The per-report copy is keyed by Test_CaseId, and the
				// first match wins.
				await Task.Run(() => LoadReportMappingsForSelectAll());

				foreach (PBIReport report in ReportsCollection)
				{
					Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
					{
						var _item = (PBIReport)WorkspaceCollection[0].Children.FindItem(p =>
						    p.Children).Where(p =>
						    p.Test_CaseId.Equals(((PBITestCaseBase)report).Test_CaseId))
						    .FirstOrDefault();
						_item?.CopyMapping(report);
					});
				}
				ConnectionMappingVisibility = Visibility.Collapsed;
			}
			catch (Exception ex)
			{
                Logger4Net.WriteException(ex);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = ex.Message.ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
			}
			finally
			{
                BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Expects the command parameter to be a PBIReport. Any other value makes report null, and
        /// the first dereference lands in the catch.
        /// </summary>
        private async void ButtonEditMapping(object obj)
        {
			try
			{
				Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				Report_Page_Mapping mapping_List = null;
				var report = obj as PBIReport;

				/* Enabling Designer Visibility*/

				var DB_Collectiondetails = TreeData.Collection[0].Children.ToList();
				// Select is used only for its side effect, and ToList forces it to run. Every
				// connection under both tree roots is hidden first.
				DB_Collectiondetails.Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
				var DB_details_test_plan = TreeData.DB_Collection[0].Children.ToList();
				DB_details_test_plan.Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();

				ShowBiCons = true;
				ShowBothConnections = Visibility.Collapsed;

				// An Id of 0 means no connection is mapped, so every connection stays hidden.
				// Otherwise only the matching connection under the first root is shown again.
				if (report.Mapping_Connection.Id != 0)
				{
					if (TreeData.Collection[0].Children.Where(p => p.Id.Equals(report.Mapping_Connection.Id)).Count() > 0)
					{
						var DB_CollectiondetailsIntestPlan = TreeData.Collection[0].Children.Where(p => p.Id.Equals(report.Mapping_Connection.Id));
						DB_CollectiondetailsIntestPlan.Select(c => { c.ShowInTree = Visibility.Visible; return c; }).ToList();
					}
				}

				/* Enabling Designer Visibility*/
				var BIModelCollectionLoad = new BIModelCollection();

				var bIModelCollection = TreeData.Collection[0].Children;

				// Gives null when no model in the subtree has the mapped connection Id. The
				// following .Children access then throws, and the catch logs it.
				var BIModelClone = bIModelCollection.FindItem(p => p.Children).Where(p => p.Id.Equals(report.Mapping_Connection.Id)).FirstOrDefault();

				var tempBIModel = BIModelClone.Children;

				var findReportClone = tempBIModel.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) && p.Group_Id.Equals(report.Mapping_GroupId) && p.Report_Id.Equals(report.Mapping_ReportId)).FirstOrDefault();

				// The dialog receives a clone of the connection model. The clone is relabelled as
				// a Report node carrying the report's mapped group id, report id and mapping name.
				var orginalClone = (BIModel)BIModelClone.Clone();

				var tempClone1 = (BIModel)orginalClone.Clone();

				tempClone1.ModelType = BIModelType.Report;
				tempClone1.Group_Id = report.Mapping_GroupId;
				tempClone1.Report_Id = report.Mapping_ReportId;
				tempClone1.Name = report.Mapping_Name;
				BIModelCollectionLoad.Add(tempClone1);

				// The view model is the dialog's DataContext, so bindings inside the dialog act on
				// this class.
				mapping_List = new Report_Page_Mapping(BIModelCollectionLoad, report) { DataContext = this };
				mapping_List.Owner = Application.Current.MainWindow;
				mapping_List.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				// ShowDialog blocks until the window closes. The busy indicator is cleared only
				// afterwards, in the finally block.
				mapping_List.ShowDialog();
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(false);
			}
		}
	}

}
