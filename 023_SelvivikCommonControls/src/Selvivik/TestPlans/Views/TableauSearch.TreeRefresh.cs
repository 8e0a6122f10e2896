/*
 * Loads a project node's children for the search tree and copies its Tableau workbooks into
 * BI_Search, adding a name only if no entry with that name, ignoring case, is already there. If
 * the project's child count equals that of its matching Users node, only the workbook copy runs.
 * If the Users node is empty, children come from filtering vlist under semaphore_prj and are added
 * through ApplicationDispatcher. Otherwise the project is cleared and reloaded by OpenProject on a
 * background thread. The "Most Viewed" node never feeds BI_Search; after a reload it fills the
 * views grid instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Selvivik.Entities;
using System.Runtime.CompilerServices;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
namespace Selvivik.TestPlans.Views
{
    public partial class TableauSearch : UserControl
    {
    private async Task RefreshTreviewDataAsync(BIModel sender, List<BIModel> vlist)
{
try { 
Selvivik.Entities.BIModel Project = sender;
// The Users-type node is found by name among the items FindItem yields from the connection's
// Children.
BIModel ModelUsers = BIConnection.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Users) && p.Name.Equals(Project.Name)).FirstOrDefault();  
// Equal counts mean the project already holds its children, so nothing is reloaded.
if (Project.Children != null && Project.Children.Count() > 0 && ModelUsers.Children.Count == Project.Children.Count)
{
if(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
{
return;
}
var projectWorkbooks = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
foreach(var rd in projectWorkbooks)
{
// The lookup runs over the search tree, so a workbook is added only once.
BIModel breadcurmb = BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
if(breadcurmb == null)
{
BI_Search.Children.Add(rd);
}
}
return;
}
if(Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
{
return;
}
if (ModelUsers.Children.Count <= 0)
{
List<BIModel> list = new List<BIModel>();
// Wait is synchronous and blocks the calling thread.
semaphore_prj.Wait();
try
{
if (!string.IsNullOrEmpty(Project.sap_item_CUID))
{
// With a CUID, items must share it and contain the search box text, ignoring case; for example,
// text "sales" keeps "Q1 Sales".
list = vlist.Where(p => !string.IsNullOrEmpty(p.sap_item_CUID) && p.sap_item_CUID.Equals(Project.sap_item_CUID) && p.Name.ToUpper().Contains(ProjectsSearcher.Text.ToUpper())).ToList();
}
else
{
// Without a CUID, the search text is not applied; only an exact name match, ignoring case, is
// kept.
list = vlist.Where(p => !string.IsNullOrEmpty(p.Name) && p.Name.ToUpper().Equals(Project.Name.ToUpper())).ToList();
}

list = list.OrderBy(r => r.Name).ToList();
}
finally
{
semaphore_prj.Release();
}
if (list != null && list.Count > 0)
{
if (ModelUsers.Children == null)
{
ModelUsers.Children = new BIModelCollection();
}
    ApplicationDispatcher.Instance.Dispatch(() => { ModelUsers.Children.AddCollection(list); });
}
if (ModelUsers.Children.Count > 0)
{
ModelUsers.HasChildren = true ;
}
else
{
    ModelUsers.HasChildren = false;
}
        if (list != null)
        {
            // The same list goes to both nodes, so a later call can find their counts equal and
            // take the first branch.
            ApplicationDispatcher.Instance.Dispatch(() => { Project.Children.AddCollection(list); });

            if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
            {
                return;
            }
            var projectWorkbooks = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
            foreach (var rd in projectWorkbooks)
            {
                BIModel breadcurmb = BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
                if (breadcurmb == null)
                {
                    BI_Search.Children.Add(rd);
                }
            }
        }
        return;
}
// Children are cleared so OpenProject fills the node from scratch rather than appending
// duplicates.
Project.Children.Clear();
// The await resumes afterwards, so the grid and BI_Search updates below see the reloaded children.
await Task.Run(() => { OpenProject(Project); });
if (Project.Paths.Equals("Most Viewed") && Project.Name.Equals("Most Viewed"))
{
Views_Grid.Visibility = Visibility.Visible;
Sheets_Grid.Visibility = Visibility.Collapsed;
Workbook_Grid.Visibility = Visibility.Collapsed;
Views_Data.ItemsSource = Project.Children.ToList();
Views_Count.Text = Project.Children.Count().ToString();
}
else
{
var toString = Project.Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.TableauWorkbook)).ToList();
foreach (var rd in toString)
{
BIModel breadcurmb = BI_Search.Children.Where(r => r.Name.ToUpper() == rd.Name.ToUpper()).FirstOrDefault();
if (breadcurmb == null)
{
BI_Search.Children.Add(rd);
}
}
}
}catch(Exception ex)
{
    // Exceptions are logged and swallowed, so callers never see a failure.
    Logger4Net.WriteException(ex);
}
}
    }
}
