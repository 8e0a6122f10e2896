/*
 * Removes a test case from its parent's child list in the workspace tree. It first flattens the
 * children under the first workspace, finds the parent whose Test_CaseId matches the case's
 * Parent_Testcase_Id, and then finds the child with the case's own Test_CaseId. It removes that
 * child and refreshes the grid selection on the parent, then raises a change for PBI_selected.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Linq;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel;

/// <summary>
///   <para>this is the view model of power BI regression testing report page.</para>
/// </summary>
public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
{
    void OnCopy(PBITestCaseBase report)
    {
        // The branch depends on the type of the currently selected item (PBI_selected), not on the
        // type of the report argument.
        switch (PBI_selected.ModelType)
        {
            case BIModelType.AADUser:
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // FindItem walks the tree through each node's Children, and the first node
                        // whose Test_CaseId equals the report's Parent_Testcase_Id becomes the
                        // parent.
                        var ParentReport = WorkspaceCollection[0].Children!.FindItem(p => p.Children!).Select(p => p).ToList().Where(p => p.Test_CaseId.Equals(report.Parent_Testcase_Id)).FirstOrDefault();
                        // The cast type depends on the branch, and only a child with the same
                        // Test_CaseId as the report is taken.
                        var model = ParentReport!.Children!.Where(p => p.Test_CaseId.Equals(report.Test_CaseId)).FirstOrDefault() as PBIAadUser;
                        ParentReport!.Children!.Remove(model!);
                        // Re-selects in the grid based on the parent after its child list has
                        // changed.
                        Change_Grid_Selection(ParentReport);
                    });

                    break;
                }
            case BIModelType.DataSet:
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        var ParentReport = WorkspaceCollection[0].Children!.FindItem(p => p.Children!).Select(p => p).ToList().Where(p => p.Test_CaseId.Equals(report.Parent_Testcase_Id)).FirstOrDefault();
                        var model = ParentReport!.Children!.Where(p => p.Test_CaseId.Equals(report.Test_CaseId)).FirstOrDefault() as PBIDataSet;
                        ParentReport!.Children!.Remove(model!);
                        Change_Grid_Selection(ParentReport);
                    });
                    break;
                }
            // Both DataSource and Dataflow children are handled as PBIDataSource.
            case BIModelType.DataSource:
            case BIModelType.Dataflow:
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        var ParentReport = WorkspaceCollection[0].Children!.FindItem(p => p.Children!).Select(p => p).ToList().Where(p => p.Test_CaseId.Equals(report.Parent_Testcase_Id)).FirstOrDefault();
                        var model = ParentReport!.Children!.Where(p => p.Test_CaseId.Equals(report.Test_CaseId)).FirstOrDefault() as PBIDataSource;
                        ParentReport!.Children!.Remove(model!);
                        Change_Grid_Selection(ParentReport);
                    });
                    break;
                }
            case BIModelType.QLikRolesUsers:
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        var ParentReport = WorkspaceCollection[0].Children!.FindItem(p => p.Children!).Select(p => p).ToList().Where(p => p.Test_CaseId.Equals(report.Parent_Testcase_Id)).FirstOrDefault();
                        var model = ParentReport!.Children!.Where(p => p.Test_CaseId.Equals(report.Test_CaseId)).FirstOrDefault() as PBIQLikSpaceUser;
                        ParentReport!.Children!.Remove(model!);
                        Change_Grid_Selection(ParentReport);
                    });
                    break;
                }
            // User items are not removed here, so only the property change below happens.
            case BIModelType.User:
                {
                    break;
                }
        }
         // This runs for every model type, including User.
         OnPropertyChanged(() => PBI_selected);
    }
}
