/*
 * Drives one step of an upgrade comparison wizard and builds the paired report entries that
 * compare items across two BI connections. OnNext4 first checks, on a client, for comparison test
 * plans that already exist. It then runs the current progress step's work (validate and load
 * reports, save the chosen reports, or load run history), saves settings and updates the help
 * text, holding IsNext true while it runs and clearing it on every exit. AddReportsToCollection
 * wraps one catalog model in a single UpgradeCompareModel, fetching its children first when it
 * belongs to connection two, and can pass the collection to ReportsCollection through the
 * application dispatcher. GetDrillDownReports and GetDrillDownSelectorReports turn a fetched
 * drill-down list into compare entries by matching report paths and owners across the two
 * connections' ReportsTable data; the first also attaches each drill-down into the root catalog
 * node's tree, using FindPageById to locate pages.
 */
#region Using Directives

using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;

#endregion Using Directives

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Runs the current wizard step's work when the user moves forward, in a fixed order: the
        /// client-side test plan check, then the step's own action chosen by
        /// SelectedProgressItem.Id, then SaveTestPlanSettings, then the group save for step 1 and
        /// the report checks for step 2. A step Id other than 1, 2 or 3 runs no step action but
        /// still saves settings and sets the validate help text.
        /// </summary>
        public async Task OnNext4()
        {
            // IsNext is raised at the start to mark the step as running.
            IsNext = true;
            try
            {
                // Only a client checks for existing comparison plans; on the server the method
                // goes straight to the step action.
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // FirstOrDefault returns null when no plan has this name, and then no
                    // comparison plan is found below.
                    TestPlan testPlan1 = TreeModelData.Instance.TestPlanCollection.
                    Where(t => t.Name == nameof(UpgradePluginStrings.TestPlan)).FirstOrDefault();

                    // The null-conditional operators carry a missing top plan through as null, so
                    // testPlan2 and testPlan become null instead of throwing.
                    TestPlan_Collection testPlan2 = testPlan1?.Children;
                    // nameof yields the member's own identifier text, so this matches a plan
                    // literally named ComparisonOfDWH, while the UpdenComparison lookup below
                    // compares against the string value that member holds.
                    TestPlan testPlan = testPlan2?.Where(tc => tc.Name == nameof(UpgradePluginStrings.ComparisonOfDWH)).FirstOrDefault();

                    // Two combinations stop the step with a help message: no ComparisonOfDWH plan
                    // but an UpdenComparison plan, or a ComparisonOfDWH plan together with a
                    // Compare_DataWarehouse plan. Any other combination falls through to the step
                    // action.
                    if (testPlan == null)
                    {
                        TestPlan testPlanuden = testPlan2?.Where(tr => tr.Name == UpgradePluginStrings.UpdenComparison).FirstOrDefault();
                        if (testPlanuden != null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                _Helptext = UpgradePluginStrings.get_upden;
                            });
                            IsNext = false;
                            return;
                        }
                    }
                    else
                    {
                        // testPlan2 cannot be null here, because testPlan was found inside it.
                        TestPlan testPlanscompare = testPlan2.
                        Where(t => t.Name == nameof(UpgradePluginStrings.Compare_DataWarehouse)).FirstOrDefault();
                        if (testPlanscompare != null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                _Helptext = UpgradePluginStrings.SchemaComparision;
                            });
                            IsNext = false;
                            return;
                        }
                    }
                }

                // Step 1 validates the input, then loads the report list and builds help text that
                // names the first connection.
                if (SelectedProgressItem.Id == 1)
                {
                    var isValid = Validate();
                    // On a failed validation the busy indicator is turned off, a client is moved
                    // back to the first progress item, and navigation is blocked before returning.
                    if (!isValid)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                SelectedProgressItem = ProgressItemCollection[0];
                                Can_navigate = false;
                            });
                        }
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }
                    SelectedProgressItem.Isinitialized = false;

                    SetColumnToHide();
                    await LoadReportsCollection();

                    // The help text is set only after LoadReportsCollection has finished, from the
                    // _text format and the first connection's Name.
                    HelpText = string.Format(_text, BIConnectionOne.Name);
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    // ToList hands the save a separate list of the current entries, so later adds
                    // to the bound collection do not change the list being saved.
                    await SaveReportsCollection(ReportsCollection.ToList());
                }
                else if (SelectedProgressItem.Id == 3)
                {
                    // Step 3 loads the run history; the step-2 report checks below do not apply,
                    // so it ends with the validate help text.
                    await LoadRunHistory();

                }

                // Settings are saved after the step action of every step that did not return
                // early, whatever its Id.
                await SaveTestPlanSettings();

                // Test plan groups are saved only after step 1, and only on a client.
                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                // Step 2 stops when no report is listed at all or, on a client, when none is
                // selected; otherwise it sets the help text asking for a test plan. Every other
                // step sets the validate help text instead.
                if (SelectedProgressItem.Id == 2)
                {
                    if (ReportsCollection.Count == 0)
                    {
                        // Dispatch the UI update logic using the Instance property of the Dispatcher class
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            IsNext = false;
                        });

                        // The error text comes from the shared message code collection and is only
                        // written to the log, at Fatal level.
                        Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());

                        Can_navigate = false;
                        IsNext = false;
                        return;
                    }
                    else if (ReportsCollection.Where(r => r.IsSelected).Count() == 0)
                    {
                        // On the server an empty selection does not stop the step: no help text is
                        // set and the method runs on to its end.
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            // Dispatch the UI update logic using the Instance property of the Dispatcher class
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                IsNext = false;
                            });
                            Logger4Net.Write(LogLevel.Fatal, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
                            Can_navigate = false;
                            IsNext = false;
                            return;
                        }
                    }
                    else
                    {
                        // Dispatch the UI update logic using the Instance property of the Dispatcher class
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            HelpText = string.Format(_selectTestPlan, BIConnectionOne.Name);
                        });
                    }
                }
                else
                {
                    // Dispatch the UI update logic using the Instance property of the Dispatcher class
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        HelpText = string.Format(_validate, BIConnectionOne.Name);
                    });
                }

            }
            catch (Exception ex)
            {
                // Any exception in a step is logged and clears IsNext. The error is not shown
                // here.
                Logger4Net.WriteException(ex);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.IsNext = false;
                });
            }

            // This line is reached after success and after a caught exception, so IsNext is false
            // whenever the method returns.
            IsNext = false;
        }

        /// <summary>
        /// Adds a collection of compare entries to ReportsCollection on the dispatcher and raises
        /// the change notification for that property. The method contains no await, so its body
        /// runs synchronously up to the dispatch. Being async void, it cannot be awaited, and an
        /// exception rethrown from it is raised on the caller's synchronization context instead of
        /// being returned in a task.
        /// </summary>
        public async void AddConnectionReportstoCollection(UpgradeCompareModelCollection tcCollection)
        {
            try
            {
                object lockObject = new object();

                // Use a synchronous block within the async method
                lock (lockObject)
                {
                    // Add a dispatcher context switch to avoid freezing the UI
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        ReportsCollection.Add(tcCollection);
                        OnPropertyChanged(() => ReportsCollection);

                    });

                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown with `throw;`, which keeps its
                // original stack trace.
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds a one-entry compare collection for a catalog model. A model whose user is
        /// connection two's gets its children fetched first. The entry copies the model's path,
        /// dates and type, and its owner becomes the view model's Owner when the model's user
        /// matches either connection. The collection is passed to ReportsCollection only when the
        /// model has at least one child.
        /// </summary>
        private async Task<UpgradeCompareModelCollection> AddReportsToCollection(BIModel model)
        {
            try
            {
                // Get the list of reports
                if (model.ActualUserName == BIConnectionTwo.ActualUserName)
                {
                    // Get the list of children reports
                    try
                    {
                        // Children are fetched only when no child has this user name. If the check
                        // throws, the catch below fetches the children and appends them.
                        if (model.Children.Where(c => c.ActualUserName == model.ActualUserName).FirstOrDefault() == null)
                        {
                            // The service call runs on a thread pool thread through Task.Run and
                            // is awaited, and each returned child is appended to model.Children in
                            // the order returned.
                            var children = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                            children.ForEach(s => model.Children.Add(s));
                        }
                    }
                    catch (Exception ex)
                    {
                        var children = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                        children.ForEach(s => model.Children.Add(s));
                    }
                }

                // A new collection is built for each call, so nothing from an earlier call is
                // reused.
                UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();

                bool isNewCollection = false;
                if (collection.Count == 0)
                {
                    isNewCollection = true;
                }

                if (isNewCollection)
                {
                    UpgradeCompareModel compareModel = new UpgradeCompareModel();
                    compareModel.ConnectionOneModel = BIConnectionOne;
                    compareModel.ConnectionTwoModel = BIConnectionTwo;
                    compareModel.DataSource = BIConnectionOne.DataSource;
                    compareModel.ReportPath = model.ReportPath;
                    compareModel.Owner = model.Owner;
                    compareModel.CatalogNode = model;
                    compareModel.Type = model.Type;
                    compareModel.Name = model.Name;
                    // DisplayName is the last path segment; for example, a ReportPath of
                    // "/Finance/Quarterly Sales" gives "Quarterly Sales".
                    compareModel.DisplayName = System.IO.Path.GetFileName(compareModel.ReportPath);

                    compareModel.LastModifiedDate = model.LastModifiedDate;
                    compareModel.LastDeployedDate = model.LastDeployedDate;
                    compareModel.CreatedDate = model.CreatedDate;
                    compareModel.TimeToLoad = 0;

                    // LastProcessedDate takes LastRefreshed, then LastRefreshDate, then "-" when
                    // both are empty strings. A null value is not equal to "", so a null
                    // LastRefreshed is copied as null. With LastRefreshed "" and LastRefreshDate
                    // set, the result is LastRefreshDate.
                    compareModel.LastProcessedDate = model.LastRefreshed != "" ? model.LastRefreshed : model.LastRefreshDate != "" ? model.LastRefreshDate : "-";
                    // The CreatedDate copied above is replaced by PostedDate unless PostedDate is
                    // an empty string.
                    compareModel.CreatedDate = model.PostedDate != "" ? model.PostedDate : model.CreatedDate;

                    // When the model's user matches connection one or connection two, the entry
                    // shows the view model's Owner; if neither matches, model.Owner stays.
                    if (model.ActualUserName == BIConnectionOne.ActualUserName)
                    {
                        compareModel.Owner = Owner;
                    }
                    if (model.ActualUserName == compareModel.ConnectionTwoModel.ActualUserName)
                    {
                        compareModel.Owner = Owner;
                    }

                    // Both branches set ReportPath and CompleteReportPath to the model's
                    // ReportPath, so the two end up equal for every data source.
                    if (model.DataSource == "Tableau")
                    {
                        compareModel.ReportPath = model.ReportPath;
                        compareModel.CompleteReportPath = model.ReportPath;
                    }
                    else
                    {
                        compareModel.CompleteReportPath = model.ReportPath;
                        compareModel.ReportPath = model.ReportPath;
                    }

                    // For PowerBI and PBIC the entry is added to the collection directly whenever
                    // Children is not null, even with zero children; only a non-empty child list
                    // sends the collection to ReportsCollection.
                    if (model.DataSource == "PowerBI" || model.DataSource == "PBIC")
                    {
                        var sDisplayname = Path.GetFileName(model.ReportPath);
                        compareModel.DisplayName = sDisplayname;
                        if (model.Children != null)
                        {
                            collection.Add(compareModel);
                            if (model.Children.Count > 0)
                            {
                                // Each pass overwrites the same entry, so after the loop its
                                // CatalogNode, Type and Name are those of the last child, and no
                                // new entries are created. DisplayName is recomputed from the
                                // unchanged ReportPath, so it stays the model's file name. With
                                // children A then B, the entry ends with B's node and name.
                                foreach (BIModel mode in model.Children) //each dataset
                                {
                                    if (mode.ActualUserName == BIConnectionOne.ActualUserName)
                                    {
                                        compareModel.Owner = Owner;
                                    }
                                    if (mode.ActualUserName == compareModel.ConnectionTwoModel.ActualUserName)
                                    {
                                        compareModel.Owner = Owner;
                                    }
                                    compareModel.CatalogNode = mode;
                                    compareModel.Type = mode.Type;
                                    compareModel.Name = mode.Name;
                                    compareModel.DisplayName = System.IO.Path.GetFileName(compareModel.ReportPath);
                                }

                                // The call is dispatched, and AddConnectionReportstoCollection
                                // dispatches again inside, so the add passes through the
                                // dispatcher twice.
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    AddConnectionReportstoCollection(collection);
                                });
                            }
                        }
                    }
                    else
                    {
                        // For other sources, a null Children with a SelectorModel is given an
                        // empty BIModelCollection, so Children is no longer null afterwards; the
                        // other cases only log.
                        if (model.Children != null)
                        {
                            if (model.Children.Count == 0)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Model has no Children reports");
                            }
                            else
                            {
                                // If dispatching throws, the collection is returned at once and
                                // skips the final dispatched add of the entry.
                                try
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        AddConnectionReportstoCollection(collection);
                                    });
                                }
                                catch (Exception ex)
                                {
                                    return collection;
                                }

                            }
                        }
                        else if (model.SelectorModel != null)
                        {
                            Logger4Net.Write(LogLevel.Debug, "Selectors found in the model");
                            model.Children = new BIModelCollection();
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Model has no Children reports or Selector reports");
                        }
                    }

                    // Here the entry is added through the dispatcher, while the PowerBI branch
                    // above adds it directly, so it is added here only when not yet present.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        if (!collection.Contains(compareModel))
                        {
                            collection.Add(compareModel);
                        }
                    });

                    return collection;
                }
                return collection;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches the drill-down reports of one compare entry and returns one entry per
        /// drill-down, excluding the entry's own report. Before the entries are built, each
        /// drill-down is attached into the CatalogNode tree of model, so both the tree and the
        /// returned collection reflect the fetch. An empty collection comes back when the fetched
        /// list is null, lacks the entry's own ReportPath, or any step throws.
        /// </summary>
        public async Task<UpgradeCompareModelCollection> GetDrillDownReports(BIModel biConnectionOne, BIModel biConnectionTwo, UpgradeCompareModel model, int drilldown)
        {
            try
            {
                var list = await model.GetDrillDownReports(biConnectionOne, biConnectionTwo, drilldown);
                UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
                if (list != null)
                {

                    // The fetched list must contain the entry's own report, matched by ReportPath;
                    // without it nothing is attached and nothing is returned.
                    if (list.Find(r => r.ReportPath == model.ReportPath) == null)
                    {
                        return collection;
                    }

                    // Only the first item with that path is removed; any further item with the
                    // same path stays in the list and is treated as a drill-down.
                    list.Remove(list.Find(r => r.ReportPath == model.ReportPath));
                    // A drill-down whose ParentId equals the root catalog node's Id is attached to
                    // the first page found. The loop below skips it.
                    var attachedToPage = new List<BIModel>();
                    // With no datasource children, or no pages under them, this loop attaches
                    // nothing and every drill-down goes to the ordered search below.
                    foreach (BIModel datasource in model.CatalogNode.Children)
                    {
                        foreach (BIModel page in datasource.Children)
                        {
                            foreach (BIModel sLicerSheeet in list)
                            {
                                if (sLicerSheeet.ParentId == model.CatalogNode.Id && !attachedToPage.Contains(sLicerSheeet))
                                {
                                    page.Children.Add(sLicerSheeet);
                                    attachedToPage.Add(sLicerSheeet);
                                }
                            }
                        }
                    }

                    // Each drill-down not yet attached to a page is attached under the catalog node in this order:
                    // a child with the same Name, then a child named by ParentName, then a page
                    // with a matching Id under the first datasource, then such a page anywhere in
                    // the tree, and last a new page under the first datasource.
                    foreach (BIModel sLicerSheeet in list)
                    {
                        // A drill-down already placed on a page by the loop above is skipped here,
                        // so it is attached only once.
                        if (attachedToPage.Contains(sLicerSheeet))
                        {
                            continue;
                        }
                        // Name is matched against the root's direct children only, and the first
                        // match wins.
                        var r = model.CatalogNode.Children.FirstOrDefault(c => c.Name == sLicerSheeet.Name);
                        if (r != null)
                        {
                            //add to the collection
                            r.Children.Add(sLicerSheeet);
                        }
                        else
                        {
                            //find datasource by datasource name, if its happens here, then it is a drilldown of a drilldown
                            var r2 = model.CatalogNode.Children.FirstOrDefault(c => c.Name == sLicerSheeet.ParentName);
                            // ParentName is matched against the same direct children; for example,
                            // a drill-down whose parent is another root-level child lands under
                            // that child.
                            if (r2 != null)
                            {
                                //add to the collection
                                r2.Children.Add(sLicerSheeet);
                            }
                            else
                            {
                                //else add to the first datasource
                                if (model.CatalogNode.Children.Count == 0)
                                {
                                    // With no children under the root there is nowhere to attach
                                    // the drill-down; it is only logged, but it still gets a
                                    // compare entry below.
                                    Logger4Net.Write(LogLevel.Warn, "No datasource children found to attach drilldown model: " + sLicerSheeet.Name);
                                }
                                else
                                {
                                    // The root has at least one child here, and its first child is
                                    // used as the datasource that receives pages.
                                    var first = model.CatalogNode.Children[0];
                                    // find or create a page under first datasource matching sLicerSheeet.ParentId
                                    var pageNode = first.Children.FirstOrDefault(c => c.Id == sLicerSheeet.ParentId);
                                    // FindPageById searches the whole tree below the root,
                                    // including the first datasource again, so a deeper node with
                                    // that Id is also accepted.
                                    if (pageNode == null)
                                    {
                                        // try to find any datasource/page in any children that has that parent id
                                        var foundPage = FindPageById(model.CatalogNode, sLicerSheeet.ParentId);
                                        if (foundPage != null)
                                        {
                                            foundPage.Children.Add(sLicerSheeet);
                                        }
                                        else
                                        {
                                            // create a fallback page under the first datasource
                                            var newPage = new BIModel();
                                            // The new page takes the drill-down's ParentId and
                                            // ParentName, with "UNKNOWN_PAGE" when ParentName is
                                            // null. A later unmatched drill-down with the same
                                            // ParentId then finds this page under the first
                                            // datasource instead of creating another.
                                            newPage.Id = sLicerSheeet.ParentId;
                                            newPage.Name = sLicerSheeet.ParentName ?? "UNKNOWN_PAGE";
                                            newPage.Type = "Page";
                                            newPage.Owner = sLicerSheeet.Owner;
                                            first.Children.Add(newPage);
                                            newPage.Children.Add(sLicerSheeet);
                                        }
                                    }
                                    else
                                    {
                                        pageNode.Children.Add(sLicerSheeet);
                                    }
                                }
                            }
                        }
                    }




                    // Every drill-down in the list gets its own compare entry, whether or not it
                    // was attached to the tree.
                    foreach (BIModel sLicerSheeet in list)
                    {
                        var compareModel = new UpgradeCompareModel();
                        compareModel.Id = sLicerSheeet.Id;
                        compareModel.ConnectionOneModel = biConnectionOne;
                        compareModel.ConnectionTwoModel = biConnectionTwo;
                        compareModel.ConnectionOneId = biConnectionOne.Id;
                        compareModel.ConnectionTwoId = biConnectionTwo.Id;

                        // ParentId links the entry to model's ConnectionOneId, not to the
                        // drill-down's own ParentId.
                        compareModel.ParentId = model.ConnectionOneId;

                        compareModel.DataSource = BIConnectionOne.DataSource;
                        compareModel.ReportPath = sLicerSheeet.ReportPath;
                        compareModel.Owner = sLicerSheeet.Owner;
                        compareModel.CatalogNode = sLicerSheeet;
                        compareModel.Type = sLicerSheeet.Type;
                        compareModel.Name = sLicerSheeet.Name;
                        // A Tableau name with "(" before ")" loses its last three characters, e.g.
                        // "Sales (1)" becomes "Sales ". A PowerBI name with such a pair keeps its
                        // full text. Other sources, and Tableau or PowerBI names whose ")" comes
                        // before "(", take Path.GetFileName of the name.
                        if (compareModel.Name.Contains("(") && compareModel.Name.Contains(")"))
                        {
                            var DisplayName = compareModel.Name;
                            if (compareModel.CatalogNode.DataSource == "Tableau" || compareModel.CatalogNode.DataSource == "PowerBI")
                            {
                                int index1 = DisplayName.IndexOf("(");
                                int index2 = DisplayName.IndexOf(")");
                                if (index1 >= 0 && index2 > index1)
                                {
                                    if (compareModel.CatalogNode.DataSource == "Tableau")
                                    {
                                        compareModel.DisplayName = DisplayName.Substring(0, DisplayName.Length - 3);
                                    }
                                    else
                                    {
                                        compareModel.DisplayName = DisplayName;
                                    }

                                }
                                else
                                {
                                    compareModel.DisplayName = Path.GetFileName(compareModel.Name);
                                }
                            }
                            else
                            {
                                compareModel.DisplayName = Path.GetFileName(compareModel.Name);
                            }

                        }
                        else
                        {
                            // Without both brackets, a PowerBI name is used whole and any other
                            // source takes Path.GetFileName of the name.
                            if (sLicerSheeet.DataSource == "PowerBI")
                            {
                                compareModel.DisplayName = compareModel.Name;
                            }
                            else
                            {
                                compareModel.DisplayName = Path.GetFileName(compareModel.Name);
                            }

                        }

                        compareModel.LastModifiedDate = sLicerSheeet.LastModifiedDate;
                        compareModel.LastDeployedDate = sLicerSheeet.LastDeployedDate;
                        compareModel.CreatedDate = sLicerSheeet.CreatedDate;
                        // This uses the same fallback as AddReportsToCollection: LastRefreshed,
                        // then LastRefreshDate, then "-".
                        compareModel.LastProcessedDate = sLicerSheeet.LastRefreshed != "" ? sLicerSheeet.LastRefreshed : sLicerSheeet.LastRefreshDate != "" ? sLicerSheeet.LastRefreshDate : "-";
                        compareModel.CreatedDate = sLicerSheeet.PostedDate != "" ? sLicerSheeet.PostedDate : sLicerSheeet.CreatedDate;

                        // Owner comes from the view model's connection whose ActualUserName
                        // matches. If both match, connection two's owner wins because it is
                        // assigned last, and both ConnectionOneOwner and ConnectionTwoOwner are
                        // set.
                        if (sLicerSheeet.ActualUserName == BIConnectionOne.ActualUserName)
                        {
                            compareModel.Owner = BIConnectionOne.Owner;
                            compareModel.ConnectionOneOwner = BIConnectionOne.Owner;
                        }
                        if (sLicerSheeet.ActualUserName == BIConnectionTwo.ActualUserName)
                        {
                            compareModel.Owner = BIConnectionTwo.Owner;
                            compareModel.ConnectionTwoOwner = BIConnectionTwo.Owner;
                        }


                        // For Tableau, CompleteReportPath takes RepoPath while ReportPath keeps
                        // ReportPath; other sources use ReportPath for both.
                        if (sLicerSheeet.DataSource == "Tableau")
                        {

                            compareModel.CompleteReportPath = sLicerSheeet.RepoPath;
                            compareModel.ReportPath = sLicerSheeet.ReportPath;
                        }
                        else
                        {
                            compareModel.CompleteReportPath = sLicerSheeet.ReportPath;
                            compareModel.ReportPath = sLicerSheeet.ReportPath;
                        }

                        // PowerBI and PBIC entries are added here when they have children and
                        // are not added again at the end of the loop.
                        if (sLicerSheeet.DataSource == "PowerBI" || sLicerSheeet.DataSource == "PBIC")
                        {
                            if (sLicerSheeet.Children != null)
                            {
                                collection.Add(compareModel);
                            }
                        }
                        else
                        {
                            // For other sources this only logs, except that a null Children with a
                            // SelectorModel is given an empty BIModelCollection.
                            if (sLicerSheeet.Children != null)
                            {
                                if (sLicerSheeet.Children.Count == 0)
                                {
                                    Logger4Net.Write(LogLevel.Debug, "Model has no Children reports");
                                }
                            }
                            else if (sLicerSheeet.SelectorModel != null)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Selectors found in the model");
                                sLicerSheeet.Children = new BIModelCollection();
                            }
                            else
                            {
                                Logger4Net.Write(LogLevel.Debug, "Model has no Children reports or Selector reports");
                            }
                        }

                        // An entry with header selectors is added before its selector benchmark is
                        // awaited; otherwise its paths are matched against both ReportsTable
                        // tables.
                        if (compareModel.SelectorModel != null && compareModel.SelectorModel.SelectorsOnSheetHeader.Count() > 0)
                        {
                            collection.Add(compareModel);
                            await compareModel.CreateSelectorsBenchmark();
                        }
                        else
                        {
                            compareModel.ParentId = model.ConnectionOneId;
                            DataTable dt1 = model.ConnectionOneModel.ReportsTable;
                            DataTable dt2 = model.ConnectionTwoModel.ReportsTable;

                            // Matching runs only when both tables have rows; an empty table on
                            // either side leaves the paths set above. Column 0 of each row is read
                            // as the path and column 1 as the owner.
                            if (dt1.Rows.Count != 0 && dt2.Rows.Count != 0)
                            {
                                // The outer loop walks the larger table and the inner loop the
                                // smaller; equal counts go to the else branch. The break leaves
                                // only the inner loop, so the last outer row with a match sets the
                                // fields. For example, with "/A" and "/B" in table one and "/B "
                                // in table two, "/B" matches after Trim and ReportPath becomes
                                // "/B".
                                if (dt1.Rows.Count > dt2.Rows.Count)
                                {
                                    for (int reportcount = 0; reportcount < dt1.Rows.Count; reportcount++)
                                    {
                                        string path = model.ConnectionOneModel.ReportsTable.Rows[reportcount][0].ToString();
                                        string owner1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount][1].ToString();
                                        for (int reportcount1 = 0; reportcount1 < dt2.Rows.Count; reportcount1++)
                                        {
                                            // Any exception while reading a row of table two is
                                            // swallowed here, and the inner loop goes on to the
                                            // next row.
                                            try
                                            {
                                                string path1 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount1][0].ToString();
                                                string owner2 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount1][1].ToString();
                                                if (path.Trim() == path1.Trim())
                                                {
                                                    // Equal owners give the plain paths. Different
                                                    // owners append each side's owner in brackets: path
                                                    // "/B" with owners "o1" and "o2" gives ReportPath
                                                    // "/B(o1)" and ReportPath1 "/B(o2)". Owner is owner1
                                                    // in both cases.
                                                    if (owner1 == owner2)
                                                    {
                                                        compareModel.ReportPath = path;
                                                        compareModel.ReportPath1 = path1;
                                                        compareModel.CompleteReportPath = path;
                                                        compareModel.Owner = owner1;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        compareModel.ReportPath = path + "(" + owner1 + ")";
                                                        compareModel.ReportPath1 = path1 + "(" + owner2 + ")";
                                                        compareModel.CompleteReportPath = path + "(" + owner1 + ")";
                                                        compareModel.Owner = owner1;
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    continue;
                                                }



                                            }
                                            catch (Exception ex)
                                            { }
                                        }
                                    }
                                }
                                else
                                {
                                    // This is the mirror of the branch above when connection two
                                    // has as many or more rows.
                                    for (int reportcount = 0; reportcount < dt2.Rows.Count; reportcount++)
                                    {
                                        // Here path comes from table two and path1 from table one,
                                        // so ReportPath takes connection two's row while Owner is
                                        // still connection one's owner. There is no inner try, so
                                        // a failing row read ends the method through the outer
                                        // catch.
                                        string path = model.ConnectionTwoModel.ReportsTable.Rows[reportcount][0].ToString();
                                        string owner2 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount][1].ToString();
                                        for (int reportcount1 = 0; reportcount1 < dt1.Rows.Count; reportcount1++)
                                        {
                                            string path1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount1][0].ToString();
                                            if (path.Trim() == path1.Trim())
                                            {
                                                // The owner of connection one is read only after the
                                                // paths match, from the matching row of table one.
                                                string owner1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount1][1].ToString();
                                                if (owner1 == owner2)
                                                {
                                                    compareModel.ReportPath = path;
                                                    compareModel.ReportPath1 = path1;
                                                    compareModel.CompleteReportPath = path;
                                                    compareModel.Owner = owner1; break;
                                                }
                                                else
                                                {
                                                    compareModel.ReportPath = path + "(" + owner1 + ")";
                                                    compareModel.ReportPath1 = path1 + "(" + owner2 + ")";
                                                    compareModel.CompleteReportPath = path + "(" + owner1 + ")";
                                                    compareModel.Owner = owner1; break;
                                                }
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        // Every drill-down gets an entry here unless it was already added above.
                        if (!collection.Contains(compareModel))
                        {
                            collection.Add(compareModel);
                        }
                    }
                }
                return collection;
            }
            catch (Exception ex)
            {
                // Any failure, including one while attaching or matching, returns an empty
                // collection, and the exception is neither logged nor rethrown.
                return new UpgradeCompareModelCollection();
            }

        }

        /// <summary>
        /// Finds the node with the given id anywhere below the given node, depth first; null when none has it.
        /// </summary>
        private static BIModel FindPageById(BIModel node, int id)
        {
            // Each child is tested and then searched into before its next sibling, so a match deep
            // under an earlier child is returned ahead of a direct match in a later child. The
            // starting node itself is never compared.
            foreach (BIModel child in node.Children)
            {
                if (child.Id == id)
                    return child;
                BIModel found = FindPageById(child, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Builds compare entries for a selector drill-down fetch, one per returned model, with the
        /// same field copying and table path matching as GetDrillDownReports. Unlike that method,
        /// it does not remove the entry's own report, attaches nothing to the catalog tree, does
        /// not set Id or ParentId, and has no catch, so a failure reaches the caller. A null list
        /// gives an empty collection.
        /// </summary>
        public async Task<UpgradeCompareModelCollection> GetDrillDownSelectorReports(BIModel biConnectionOne, BIModel biConnectionTwo, UpgradeCompareModel model, int drilldown)
        {
            var list = await model.GetDrillDownSelectorReports(biConnectionOne, biConnectionTwo, drilldown);
            UpgradeCompareModelCollection collection = new UpgradeCompareModelCollection();
            if (list != null)
            {
                foreach (BIModel sLicerSheeet in list)
                {
                    var compareModel = new UpgradeCompareModel();
                    compareModel.ConnectionOneModel = biConnectionOne;
                    compareModel.ConnectionTwoModel = biConnectionTwo;
                    compareModel.DataSource = BIConnectionOne.DataSource;
                    compareModel.ReportPath = sLicerSheeet.ReportPath;
                    compareModel.Owner = sLicerSheeet.Owner;
                    compareModel.CatalogNode = sLicerSheeet;
                    compareModel.Type = sLicerSheeet.Type;
                    compareModel.Name = sLicerSheeet.Name;

                    compareModel.LastModifiedDate = sLicerSheeet.LastModifiedDate;
                    compareModel.LastDeployedDate = sLicerSheeet.LastDeployedDate;
                    compareModel.CreatedDate = sLicerSheeet.CreatedDate;
                    // LastProcessedDate is the local time of this call in short date and time
                    // format, not a value taken from the model.
                    compareModel.LastProcessedDate = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    if (string.IsNullOrEmpty(compareModel.LastProcessedDate))
                    {
                        compareModel.LastProcessedDate = "-";
                    }
                    // The CreatedDate copied above is replaced by PostedDate unless PostedDate is
                    // an empty string.
                    compareModel.CreatedDate = sLicerSheeet.PostedDate != "" ? sLicerSheeet.PostedDate : sLicerSheeet.CreatedDate;

                    // Owner takes the matching connection's owner, and connection two wins when
                    // both users match because it is assigned last.
                    if (sLicerSheeet.ActualUserName == BIConnectionOne.ActualUserName)
                    {
                        compareModel.Owner = BIConnectionOne.Owner;
                        compareModel.ConnectionOneOwner = BIConnectionOne.Owner;
                    }
                    if (sLicerSheeet.ActualUserName == compareModel.ConnectionTwoModel.ActualUserName)
                    {
                        compareModel.Owner = BIConnectionTwo.Owner;
                        compareModel.ConnectionTwoOwner = BIConnectionTwo.Owner;
                    }

                    // Tableau uses RepoPath for CompleteReportPath; every other source uses
                    // ReportPath for both paths.
                    if (sLicerSheeet.DataSource == "Tableau")
                    {

                        compareModel.CompleteReportPath = sLicerSheeet.RepoPath;
                        compareModel.ReportPath = sLicerSheeet.ReportPath;
                    }
                    else
                    {
                        compareModel.CompleteReportPath = sLicerSheeet.ReportPath;
                        compareModel.ReportPath = sLicerSheeet.ReportPath;
                    }

                    // PowerBI and PBIC entries get the file name of ReportPath as DisplayName, and
                    // no other source sets DisplayName in this method.
                    if (sLicerSheeet.DataSource == "PowerBI" || sLicerSheeet.DataSource == "PBIC")
                    {
                        var sDisplayname = Path.GetFileName(sLicerSheeet.ReportPath);
                        compareModel.DisplayName = sDisplayname;
                        if (sLicerSheeet.Children != null)
                        {
                            collection.Add(compareModel);
                        }
                    }
                    else
                    {
                        // For other sources this only logs, except that a null Children with a
                        // SelectorModel is given an empty BIModelCollection.
                        if (sLicerSheeet.Children != null)
                        {
                            if (sLicerSheeet.Children.Count == 0)
                            {
                                Logger4Net.Write(LogLevel.Debug, "Model has no Children reports");
                            }
                        }
                        else if (sLicerSheeet.SelectorModel != null)
                        {
                            Logger4Net.Write(LogLevel.Debug, "Selectors found in the model");
                            sLicerSheeet.Children = new BIModelCollection();
                        }
                        else
                        {
                            Logger4Net.Write(LogLevel.Debug, "Model has no Children reports or Selector reports");
                        }
                    }

                    if (compareModel.SelectorModel != null && compareModel.SelectorModel.SelectorsOnSheetHeader.Count() > 0)
                    {
                        collection.Add(compareModel);
                        await compareModel.CreateSelectorsBenchmark();
                    }
                    else
                    {
                        // This is the same path and owner matching as in GetDrillDownReports.
                        // When no row matches, ReportPath keeps the sheet's own path.
                        DataTable dt1 = model.ConnectionOneModel.ReportsTable;
                        DataTable dt2 = model.ConnectionTwoModel.ReportsTable;

                        if (dt1.Rows.Count != 0 && dt2.Rows.Count != 0)
                        {
                            if (dt1.Rows.Count > dt2.Rows.Count)
                            {
                                // The outer loop walks the larger table and the last outer row
                                // with a match sets the fields, as in GetDrillDownReports.
                                for (int reportcount = 0; reportcount < dt1.Rows.Count; reportcount++)
                                {
                                    string path = model.ConnectionOneModel.ReportsTable.Rows[reportcount][0].ToString();
                                    string owner1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount][1].ToString();
                                    for (int reportcount1 = 0; reportcount1 < dt2.Rows.Count; reportcount1++)
                                    {
                                        try
                                        {
                                            string path1 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount1][0].ToString();
                                            string owner2 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount1][1].ToString();
                                            if (path.Trim() == path1.Trim())
                                            {
                                                if (owner1 == owner2)
                                                {
                                                    compareModel.ReportPath = path;
                                                    compareModel.ReportPath1 = path1;
                                                    compareModel.CompleteReportPath = path;
                                                    compareModel.Owner = owner1;
                                                    break;
                                                }
                                                else
                                                {
                                                    compareModel.ReportPath = path + "(" + owner1 + ")";
                                                    compareModel.ReportPath1 = path1 + "(" + owner2 + ")";
                                                    compareModel.CompleteReportPath = path + "(" + owner1 + ")";
                                                    compareModel.Owner = owner1;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                continue;
                                            }



                                        }
                                        catch (Exception ex)
                                        { }
                                    }
                                }
                            }
                            else
                            {
                                // Without an inner try in this branch, a failing row read
                                // propagates out of the method to the caller.
                                for (int reportcount = 0; reportcount < dt2.Rows.Count; reportcount++)
                                {
                                    string path = model.ConnectionTwoModel.ReportsTable.Rows[reportcount][0].ToString();
                                    string owner2 = model.ConnectionTwoModel.ReportsTable.Rows[reportcount][1].ToString();
                                    for (int reportcount1 = 0; reportcount1 < dt1.Rows.Count; reportcount1++)
                                    {
                                        string path1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount1][0].ToString();
                                        if (path.Trim() == path1.Trim())
                                        {
                                            string owner1 = model.ConnectionOneModel.ReportsTable.Rows[reportcount1][1].ToString();
                                            if (owner1 == owner2)
                                            {
                                                compareModel.ReportPath = path;
                                                compareModel.ReportPath1 = path1;
                                                compareModel.CompleteReportPath = path;
                                                compareModel.Owner = owner1; break;
                                            }
                                            else
                                            {
                                                compareModel.ReportPath = path + "(" + owner1 + ")";
                                                compareModel.ReportPath1 = path1 + "(" + owner2 + ")";
                                                compareModel.CompleteReportPath = path + "(" + owner1 + ")";
                                                compareModel.Owner = owner1; break;
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // The entry is added here unless it was already added earlier for PowerBI or
                    // selectors.
                    if (!collection.Contains(compareModel))
                    {
                        collection.Add(compareModel);
                    }
                }
            }
            return collection;
        }
    }
}
