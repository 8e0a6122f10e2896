/*
 * Imports a plain-text list of report links, one per line, into the current test plan, then
 * benchmarks it when enabled and runs it. Import first checks the session for the current BI type.
 * It then reads each line according to that type and builds ReportModel entries, optionally
 * expanding each one into one entry per selector combination. Every entry is appended both to
 * ReportModelCollection and to a local list. That local list drives the rest: if it is empty
 * nothing runs. Errors while reading lines end the import with a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common.Helper;
using Microsoft.Win32;
using System.Security.Permissions;
using Selvivik.Common.Logging;
using fh = Selvivik.Common.Helper;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Code between awaits continues on the context it was called from. Slow service calls,
        /// report discovery and execution are pushed to the thread pool with Task.Run while the
        /// busy indicator shows progress. Being async void, it cannot be awaited by its caller, and
        /// its result is seen only through the two collections and the indicator.
        /// </summary>
        private async void Import()
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            // Set filter for file extension and default file extension 
            openDialog.FileName = "Import";
            openDialog.DefaultExt = ".txt";
            // String.Format produces "Documents (.txt)|*.txt", so the dialog lists only .txt
            // files.
            openDialog.Filter = String.Format("Documents ({0})|*{0}", ".txt");
            Nullable<bool> result = openDialog.ShowDialog();
            // ShowDialog returns bool?, so comparing with true treats both a cancel (false) and a
            // null result as no choice. The method then ends before any busy state has been set.
            if (result != true)
            {
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // Starts true, so a BI type not listed in the checks below skips the session check and
            // goes on to read the file.
            bool isConnected = true;
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                isConnected = await BIServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel });
            else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                isConnected = await SAPBOServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel });
            else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                isConnected = await CognosServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel });
            else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                isConnected = await TableauServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel }, false);
            else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                isConnected = await BIPublisherServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel });
            else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                isConnected = await MicroStrategyServiceContext.Instance.CheckBISession(new List<Selvivik.Entities.BIModel> { BIModel });

            // A failed session check clears the indicator that this method set and ends the import
            // before the file is opened.
            if (!isConnected)
            {
                Is_BusyModel.SetBusyIndicator(false);
                return;
            }

            // Only OBIEE gets a user cookie here, built with Settings.TimeOut. BI Publisher lines
            // are parsed by the same branch below but receive no cookie at this point.
            if (BIModel != null && BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                await Cookie_Container.CreateUsersCookie(new List<Selvivik.Entities.BIModel> { BIModel }, Settings.TimeOut, false);

            Is_BusyModel.SetBusyIndicator(true, "Processing ...");
            // collection holds only what this run imports, while this.ReportModelCollection can
            // also hold earlier entries. The ReportLocation dedup checks, the empty check and
            // benchmarking all use collection.
            Selvivik.CommonControls.Model.Report.ReportModelCollection collection = new Selvivik.CommonControls.Model.Report.ReportModelCollection();

            string[] lines = File.ReadAllLines(openDialog.FileName);
            int lineCount = 0;
            try
            {
                // The file is read line by line here. An exception raised while reading or
                // handling a line, and not caught locally, reaches the outer catch, which stops
                // the whole import rather than skipping that line.
                using (StreamReader sr = new StreamReader(openDialog.FileName))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        lineCount++;
                        // Blank lines and lines that start with "--" after trimming are skipped as
                        // comments, so "   -- nightly set" is ignored.
                        if (String.IsNullOrEmpty(line.ToString().Trim()) || line.ToString().Trim().StartsWith("--"))
                            continue;

                        // A fresh collection for each line; each branch below replaces it with its
                        // own parser's result.
                        KeyValCollection kvCollection = new KeyValCollection();

                        // OBIEE and BI Publisher share one parser, one key set and the same
                        // Go/Dashboard dispatch.
                        if (BIModel.BI_Type.softwareType == BISoftware.OBIEE || BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                        {
                            kvCollection = HttpWebUtility.ParseUrl(line, true);
                            // The first pair's value must contain a '?', and the text after the
                            // first '?' names the action. For the value "x?Go," the split gives
                            // "Go,", and the trailing comma is then cut, leaving "Go". A value
                            // without '?' makes the index throw, which ends the import through the
                            // outer catch.
                            string display = kvCollection[0].Value.ToString().Split('?')[1].Trim();
                            if (display.EndsWith(","))
                                display = display.Substring(0, display.Length - 1);
                            // An action that is empty after trimming skips only this line, unlike
                            // a missing Path or PortalPath, which ends the whole import.
                            if (string.IsNullOrEmpty(display.Trim()))
                                continue;

                            // ToUpper makes the match case-insensitive: "Go" and "go" both pick
                            // this branch and "dashboard" picks the next one. Any other action
                            // adds nothing for the line.
                            if (display.ToUpper() == "GO")
                            {
                                // Keys are matched exactly and case-sensitively. An absent key
                                // gives null from FirstOrDefault.
                                string reportPath = kvCollection.Where(kv => kv.Key == "Path").Select(kv => kv.Value).FirstOrDefault();
                                string Selected_format = kvCollection.Where(kv => kv.Key == "Format").Select(kv => kv.Value).FirstOrDefault();
                                string modelType = kvCollection.Where(kv => kv.Key == "ModelType").Select(kv => kv.Value).FirstOrDefault();
                                string dashboard = kvCollection.Where(kv => kv.Key == "Dashboard").Select(kv => kv.Value).FirstOrDefault();
                                string page = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                string reportName = kvCollection.Where(kv => kv.Key == "Name").Select(kv => kv.Value).FirstOrDefault();

                                if (string.IsNullOrEmpty(reportPath))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                    {

                                    });
                                    // This return leaves the whole method, not just this line.
                                    // Later lines are not read. Entries that earlier lines already
                                    // added to this.ReportModelCollection stay there, but they are
                                    // not benchmarked or executed and no change notification is
                                    // raised. The outer finally still clears the busy indicator.
                                    return;
                                }

                                // The entry starts with BenchmarkResult "Create" and an empty
                                // BenchmarkUpdate. It takes the user collection mapped to the
                                // current BI model.
                                Selvivik.CommonControls.Model.Report.ReportModel importModel = new Selvivik.CommonControls.Model.Report.ReportModel()
                                {
                                    TestPlan = TestPlan,
                                    ReportPath = reportPath,
                                    Parameters = kvCollection.DashboardParameters,
                                    BIModel = BIModel,
                                    BenchmarkResult = "Create",
                                    BenchmarkUpdate = string.Empty,
                                    UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping),
                                    SelectedFormat = Selected_format,
                                    Dashboard = dashboard,
                                    Page = page,
                                    Name = reportName
                                };
                                try
                                {
                                    // A null ModelType makes ToString throw, and an unknown name
                                    // makes Enum.Parse throw. Both fall back to Report. Enum.Parse
                                    // is case-sensitive here, so "tableauview" also becomes
                                    // Report, while numeric text such as "1" parses to that
                                    // underlying value.
                                    importModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                }
                                catch
                                {
                                    importModel.ModelType = BIModelType.Report;
                                }

                                // BIModel is swapped for the entry of UserCollection that equals
                                // this.BIModel by ==. If none matches, FirstOrDefault leaves it
                                // null.
                                importModel.BIModel = importModel.UserCollection.Where(bimodel => bimodel == this.BIModel).FirstOrDefault();
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                                // Selectors are discovered only when Settings.SelectorCombinations
                                // is on, and discovery runs on the thread pool. With it off,
                                // SelectorModel_Collection keeps whatever the new model starts
                                // with.
                                if (Settings.SelectorCombinations)
                                {
                                    await System.Threading.Tasks.Task.Run(() =>
                                    {
                                        importModel.DiscoverSelectorModelCollection();
                                    });
                                }

                                // A model with selectors is replaced by its generated combinations
                                // and is not added itself. If no selector model yields a
                                // combination, this line adds no selector-based entries, though
                                // related reports found below are still added.
                                if (importModel.SelectorModel_Collection != null && importModel.SelectorModel_Collection.Count > 0)
                                {
                                    foreach (SelectorModel sz_model in importModel.SelectorModel_Collection)
                                    {
                                        // Serializing the whole selector collection to XML and
                                        // deserializing it gives a detached copy. Each generated
                                        // entry gets its own copy from this same string, so
                                        // selecting a view or column on one clone cannot change
                                        // importModel or any other clone.
                                        string serialized = XmlHelper.Serialize(importModel.SelectorModel_Collection);
                                        SelectorModelCollection m_SelectorModelCollection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                        // Three cases for each selector model: views only, columns
                                        // only, or both. A selector model with neither kind yields
                                        // no entries.
                                        if (sz_model.ColumnViewSelector_Collection == null || sz_model.ColumnViewSelector_Collection.Count <= 0)
                                        {
                                            if (sz_model.ViewSelector_Collection != null && sz_model.ViewSelector_Collection.Count > 0)
                                            {
                                                // The loop enumerates the detached copy, so it stays
                                                // independent of the objects that are changed on
                                                // each clone.
                                                SelectorModel vz_model = m_SelectorModelCollection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                ViewSelectorCollection collectionViews = new ViewSelectorCollection(vz_model.ViewSelector_Collection);
                                                // One entry per view: views A, B and C give three
                                                // entries, each with exactly that one view selected
                                                // and every other view cleared.
                                                foreach (ViewSelector itemd in collectionViews)
                                                {
                                                    // The clone's selector collection is then replaced
                                                    // by a fresh copy from serialized, so its flags can
                                                    // be set without touching the others.
                                                    Selvivik.CommonControls.Model.Report.ReportModel tempReport = importModel.Clone();
                                                    tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                    SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                    List<ViewSelector> views = szModel.ViewSelector_Collection.ToList();
                                                    views.ForEach(child => { child.Is_Selected = false; });
                                                    // The view is found by Name on the clone's copy. If
                                                    // two views share a name, only the first one is
                                                    // selected.
                                                    szModel.ViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault().Is_Selected = true;
                                                    // ExtractAndProcessSelectors is called only after
                                                    // the selection flags on this clone are final.
                                                    tempReport.ExtractAndProcessSelectors();
                                                    // Each entry goes into both lists. The local one
                                                    // decides dedup, benchmarking and the empty check.
                                                    this.ReportModelCollection.Add(tempReport);
                                                    collection.Add(tempReport);
                                                }
                                            }
                                        }
                                        else if (sz_model.ViewSelector_Collection == null || sz_model.ViewSelector_Collection.Count <= 0)
                                        {
                                            if (sz_model.ColumnViewSelector_Collection != null && sz_model.ColumnViewSelector_Collection.Count > 0)
                                            {
                                                SelectorModel mv_SelectorModel = m_SelectorModelCollection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                // The columns-only case walks three levels: column,
                                                // child and grandchild. One entry is added for each
                                                // full path, so a column with two children that each
                                                // have three grandchildren adds six. A column or
                                                // child without children adds none.
                                                ColumnViewSelectorCollection collectionCols = new ColumnViewSelectorCollection(mv_SelectorModel.ColumnViewSelector_Collection);
                                                foreach (ColumnViewSelector itemd in collectionCols)
                                                {
                                                    // tempReport only supplies the column's children
                                                    // from its own copy. The entries actually added are
                                                    // the childReport clones.
                                                    Selvivik.CommonControls.Model.Report.ReportModel tempReport = importModel.Clone();
                                                    tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                    SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                    ColumnViewSelector columnSelector = szModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault();
                                                    foreach (ColumnViewSelector itemd_child in columnSelector.Child_Collection)
                                                    {
                                                        // The matching child is looked up on itemd, which
                                                        // comes from the enumeration copy, and its
                                                        // grandchildren drive the innermost loop.
                                                        ColumnViewSelector childSelector = itemd.Child_Collection.Where(child => child.Name == itemd_child.Name).FirstOrDefault();
                                                        foreach (ColumnViewSelector itemd_child_child in childSelector.Child_Collection)
                                                        {
                                                            Selvivik.CommonControls.Model.Report.ReportModel childReport = importModel.Clone();
                                                            childReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                            SelectorModel childModel = childReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                            List<ColumnViewSelector> cols = childModel.ColumnViewSelector_Collection.ToList();
                                                            // Before each level is changed, Is_Selected_Old
                                                            // records every sibling's current Is_Selected. The
                                                            // chosen column, child and grandchild are then set
                                                            // selected. Other siblings are not cleared, so any
                                                            // that were already selected stay selected.
                                                            cols.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                            ColumnViewSelector column = childModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault();
                                                            column.Is_Selected = true;
                                                            List<ColumnViewSelector> children = column.Child_Collection.ToList();
                                                            children.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                            ColumnViewSelector childColumn = column.Child_Collection.Where(child => child.Name == itemd_child.Name).FirstOrDefault();
                                                            childColumn.Is_Selected = true;
                                                            List<ColumnViewSelector> grandChildren = childColumn.Child_Collection.ToList();
                                                            grandChildren.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                            ColumnViewSelector grandChildColumn = childColumn.Child_Collection.Where(child => child.Name == itemd_child_child.Name).FirstOrDefault();
                                                            grandChildColumn.Is_Selected = true;
                                                            // The selectors the child entry keeps are a fresh
                                                            // copy taken from childReport's collection at this
                                                            // point.
                                                            string childSerialized = XmlHelper.Serialize(childReport.SelectorModel_Collection);
                                                            childReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(childSerialized);
                                                            childReport.ExtractAndProcessSelectors();
                                                            this.ReportModelCollection.Add(childReport);
                                                            collection.Add(childReport);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The both-kinds case pairs every selected column with
                                            // every view: two selected columns and three views
                                            // give six entries. Columns whose Is_Selected is not
                                            // true are skipped.
                                            foreach (var itemd in sz_model.ColumnViewSelector_Collection.Where(item => item.Is_Selected == true).SelectMany(column => sz_model.ViewSelector_Collection.Select(view => new { Column = column, View = view })))
                                            {
                                                Selvivik.CommonControls.Model.Report.ReportModel tempReport = importModel.Clone();
                                                tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                List<ViewSelector> views = szModel.ViewSelector_Collection.ToList();
                                                // Views are cleared so that only the paired view is
                                                // selected. Columns keep their prior flags, saved
                                                // into Is_Selected_Old, and the paired column is set
                                                // selected on top of them.
                                                views.ForEach(child => { child.Is_Selected = false; });
                                                szModel.ViewSelector_Collection.Where(child => child.Name == itemd.View.Name).FirstOrDefault().Is_Selected = true;
                                                List<ColumnViewSelector> cols = szModel.ColumnViewSelector_Collection.ToList();
                                                cols.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                szModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Column.Name).FirstOrDefault().Is_Selected = true;
                                                tempReport.ExtractAndProcessSelectors();
                                                this.ReportModelCollection.Add(tempReport);
                                                collection.Add(tempReport);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without selectors, the parsed model itself is added once.
                                    this.ReportModelCollection.Add(importModel);
                                    collection.Add(importModel);
                                }

                                int drilldown = 0;
                                // GetReportDetails(0) runs on the thread pool and returns reports
                                // related to importModel. Any report whose ReportLocation already
                                // appears in collection, including entries from earlier lines, is
                                // dropped. Two new reports that share one location are both kept,
                                // because collection2 itself is not checked.
                                Selvivik.CommonControls.Model.Report.ReportModelCollection reportCollection = await System.Threading.Tasks.Task.Run(() => importModel.GetReportDetails(drilldown));
                                Selvivik.CommonControls.Model.Report.ReportModelCollection collection2 = new Selvivik.CommonControls.Model.Report.ReportModelCollection();
                                foreach (Selvivik.CommonControls.Model.Report.ReportModel mdoel in reportCollection)
                                {
                                    if (collection.Where(model => model.ReportLocation == mdoel.ReportLocation).FirstOrDefault() == null)
                                        collection2.Add(mdoel);
                                }
                                // collection2 is added to both lists through the collection
                                // overload of Add.
                                this.ReportModelCollection.Add(collection2);
                                collection.Add(collection2);
                            }
                            else if (display.ToUpper() == "DASHBOARD")
                            {
                                // A dashboard line needs PortalPath. Without it the whole import
                                // ends, as it does for a missing Path.
                                string dashboard = kvCollection.Where(kv => kv.Key == "PortalPath").Select(kv => kv.Value).FirstOrDefault();
                                if (string.IsNullOrEmpty(dashboard))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                    {

                                    });
                                    return;
                                }
                                string page = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                string Selected_format = kvCollection.Where(kv => kv.Key == "Format").Select(kv => kv.Value).FirstOrDefault();

                                // Unlike the Go branch, this model sets no TestPlan, Name or
                                // ModelType, and it uses PortalPath as both ReportPath and
                                // Dashboard.
                                Selvivik.CommonControls.Model.Report.ReportModel importModel = new Selvivik.CommonControls.Model.Report.ReportModel()
                                {
                                    ReportPath = dashboard,
                                    BIModel = BIModel,
                                    Dashboard = dashboard,
                                    Page = page,
                                    Parameters = kvCollection.DashboardParameters,
                                    UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping)
                                };
                                try
                                {
                                    // An unmatched or absent Format leaves SelectedFormat null.
                                    // The default format is used only when the lookup throws, for
                                    // example when FormatCollection is null.
                                    importModel.SelectedFormat = importModel.FormatCollection.Where(format => format == Selected_format).FirstOrDefault();
                                }
                                catch
                                {
                                    importModel.SelectedFormat = importModel.FormatCollection.Where(format => format == this.Settings.DefaultFormat).FirstOrDefault();
                                }

                                Is_BusyModel.SetBusyIndicator(true, "Loading Reports...");
                                // The page's reports are fetched once on the thread pool. Each one
                                // then goes through the same selector expansion as in the Go
                                // branch, but no related-report lookup or ReportLocation dedup
                                // follows.
                                Selvivik.CommonControls.Model.Report.ReportModelCollection ReportCollection = await System.Threading.Tasks.Task.Run(() => importModel.GetReportDetails());
                                Is_BusyModel.SetBusyIndicator(true, "Loading Reports...");
                                foreach (Selvivik.CommonControls.Model.Report.ReportModel ReportModel_r in ReportCollection)
                                {
                                    if (Settings.SelectorCombinations)
                                    {
                                        await System.Threading.Tasks.Task.Run(() =>
                                        {
                                            ReportModel_r.DiscoverSelectorModelCollection();
                                        });
                                    }
                                    if (ReportModel_r.SelectorModel_Collection != null && ReportModel_r.SelectorModel_Collection.Count > 0)
                                    {
                                        foreach (SelectorModel sz_model in ReportModel_r.SelectorModel_Collection)
                                        {
                                            // A detached copy per selector model again, so each
                                            // clone of ReportModel_r gets its own selector
                                            // objects.
                                            string serialized = XmlHelper.Serialize(ReportModel_r.SelectorModel_Collection);
                                            SelectorModelCollection m_SelectorModelCollection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                            if (sz_model.ColumnViewSelector_Collection == null || sz_model.ColumnViewSelector_Collection.Count <= 0)
                                            {
                                                if (sz_model.ViewSelector_Collection != null && sz_model.ViewSelector_Collection.Count > 0)
                                                {
                                                    SelectorModel vz_model = m_SelectorModelCollection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                    ViewSelectorCollection collectionViews = new ViewSelectorCollection(vz_model.ViewSelector_Collection);
                                                    foreach (ViewSelector itemd in collectionViews)
                                                    {
                                                        // Cloning ReportModel_r rather than importModel
                                                        // keeps each combination tied to the page report it
                                                        // came from.
                                                        Selvivik.CommonControls.Model.Report.ReportModel tempReport = ReportModel_r.Clone();
                                                        tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                        SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                        List<ViewSelector> views = szModel.ViewSelector_Collection.ToList();
                                                        views.ForEach(child => { child.Is_Selected = false; });
                                                        szModel.ViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault().Is_Selected = true;
                                                        tempReport.ExtractAndProcessSelectors();
                                                        this.ReportModelCollection.Add(tempReport);
                                                        collection.Add(tempReport);
                                                    }
                                                }
                                            }
                                            else if (sz_model.ViewSelector_Collection == null || sz_model.ViewSelector_Collection.Count <= 0)
                                            {
                                                if (sz_model.ColumnViewSelector_Collection != null && sz_model.ColumnViewSelector_Collection.Count > 0)
                                                {
                                                    SelectorModel mv_SelectorModel = m_SelectorModelCollection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                    ColumnViewSelectorCollection collectionCols = new ColumnViewSelectorCollection(mv_SelectorModel.ColumnViewSelector_Collection);
                                                    foreach (ColumnViewSelector itemd in collectionCols)
                                                    {
                                                        Selvivik.CommonControls.Model.Report.ReportModel tempReport = ReportModel_r.Clone();
                                                        tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                        SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                        ColumnViewSelector columnSelector = szModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault();
                                                        foreach (ColumnViewSelector itemd_child in columnSelector.Child_Collection)
                                                        {
                                                            ColumnViewSelector childSelector = itemd.Child_Collection.Where(child => child.Name == itemd_child.Name).FirstOrDefault();
                                                            foreach (ColumnViewSelector itemd_child_child in childSelector.Child_Collection)
                                                            {
                                                                Selvivik.CommonControls.Model.Report.ReportModel childReport = ReportModel_r.Clone();
                                                                childReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                                SelectorModel childModel = childReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                                List<ColumnViewSelector> cols = childModel.ColumnViewSelector_Collection.ToList();
                                                                cols.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                                ColumnViewSelector column = childModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Name).FirstOrDefault();
                                                                column.Is_Selected = true;
                                                                List<ColumnViewSelector> children = column.Child_Collection.ToList();
                                                                children.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                                ColumnViewSelector childColumn = column.Child_Collection.Where(child => child.Name == itemd_child.Name).FirstOrDefault();
                                                                childColumn.Is_Selected = true;
                                                                List<ColumnViewSelector> grandChildren = childColumn.Child_Collection.ToList();
                                                                grandChildren.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                                ColumnViewSelector grandChildColumn = childColumn.Child_Collection.Where(child => child.Name == itemd_child_child.Name).FirstOrDefault();
                                                                grandChildColumn.Is_Selected = true;
                                                                string childSerialized = XmlHelper.Serialize(childReport.SelectorModel_Collection);
                                                                childReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(childSerialized);
                                                                childReport.ExtractAndProcessSelectors();
                                                                this.ReportModelCollection.Add(childReport);
                                                                collection.Add(childReport);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                foreach (var itemd in sz_model.ColumnViewSelector_Collection.Where(item => item.Is_Selected == true).SelectMany(column => sz_model.ViewSelector_Collection.Select(view => new { Column = column, View = view })))
                                                {
                                                    Selvivik.CommonControls.Model.Report.ReportModel tempReport = ReportModel_r.Clone();
                                                    tempReport.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(serialized);
                                                    SelectorModel szModel = tempReport.SelectorModel_Collection.Where(SzModel => SzModel.Name == sz_model.Name).FirstOrDefault();
                                                    List<ViewSelector> views = szModel.ViewSelector_Collection.ToList();
                                                    views.ForEach(child => { child.Is_Selected = false; });
                                                    szModel.ViewSelector_Collection.Where(child => child.Name == itemd.View.Name).FirstOrDefault().Is_Selected = true;
                                                    List<ColumnViewSelector> cols = szModel.ColumnViewSelector_Collection.ToList();
                                                    cols.ForEach(child => { child.Is_Selected_Old = child.Is_Selected; });
                                                    szModel.ColumnViewSelector_Collection.Where(child => child.Name == itemd.Column.Name).FirstOrDefault().Is_Selected = true;
                                                    tempReport.ExtractAndProcessSelectors();
                                                    this.ReportModelCollection.Add(tempReport);
                                                    collection.Add(tempReport);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A page report without selectors is added as it is.
                                        this.ReportModelCollection.Add(ReportModel_r);
                                        collection.Add(ReportModel_r);
                                    }
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        {
                            // Business Objects lines use the SAP parser. iDocID is required; the
                            // other four values are null when absent.
                            kvCollection = SAPHttpWebUtility.ParseUrl(line, true);
                            string docId = kvCollection.Where(kv => kv.Key == "iDocID").Select(kv => kv.Value).FirstOrDefault();
                            string sid_type = kvCollection.Where(kv => kv.Key == "sIDType").Select(kv => kv.Value).FirstOrDefault();
                            string report_type = kvCollection.Where(kv => kv.Key == "sType").Select(kv => kv.Value).FirstOrDefault();
                            string r_path = kvCollection.Where(kv => kv.Key == "sPath").Select(kv => kv.Value).FirstOrDefault();
                            string Selected_format = kvCollection.Where(kv => kv.Key == "sOutputFormat").Select(kv => kv.Value).FirstOrDefault();

                            if (String.IsNullOrEmpty(docId))
                            {
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                {

                                });
                                return;
                            }

                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            // DownloadSAPBOReport receives only these strings and never the local
                            // collection, so Business Objects lines add nothing to it. A file of
                            // only such lines stops at the empty check below, with no benchmarking
                            // or execution.
                            await System.Threading.Tasks.Task.Run(new Action(() => DownloadSAPBOReport(docId, sid_type, report_type, r_path, Selected_format)));
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                        {
                            kvCollection = CognosHttpWebUtility.ParseUrl(line, true);
                            string docId = kvCollection.Where(kv => kv.Key == "ui.object").Select(kv => kv.Value).FirstOrDefault();
                            string Selected_format = kvCollection.Where(kv => kv.Key == "run.outputFormat").Select(kv => kv.Value).FirstOrDefault();

                            // The busy label is set before the docId check. A missing ui.object
                            // then ends the import, and the outer finally clears the indicator.
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                            if (String.IsNullOrEmpty(docId))
                            {
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                {

                                });
                                return;
                            }

                            Selvivik.CommonControls.Model.Report.ReportModel reportModel = new Selvivik.CommonControls.Model.Report.ReportModel();
                            // Authentication finishes before the download starts. Both run on the
                            // thread pool and share the same reportModel.
                            await System.Threading.Tasks.Task.Run(new Action(() => AuthenticateCognos(reportModel)));
                            int drilldown = 0;
                            // Task.Run given a Func that returns a Task unwraps it, so
                            // cognosReports is the ReportModelCollection itself. Results are then
                            // deduplicated by ReportLocation, as in the Go branch.
                            var cognosReports = await System.Threading.Tasks.Task.Run<Selvivik.CommonControls.Model.Report.ReportModelCollection>(new System.Func<System.Threading.Tasks.Task<Selvivik.CommonControls.Model.Report.ReportModelCollection>>(() => DownloadCognosReports(reportModel, docId, Selected_format, drilldown)));
                            Selvivik.CommonControls.Model.Report.ReportModelCollection collection2 = new Selvivik.CommonControls.Model.Report.ReportModelCollection();
                            foreach (Selvivik.CommonControls.Model.Report.ReportModel mdoel in cognosReports)
                            {
                                if (collection.Where(model => model.ReportLocation == mdoel.ReportLocation).FirstOrDefault() == null)
                                    collection2.Add(mdoel);
                            }
                            this.ReportModelCollection.Add(collection2);
                            collection.Add(collection2);
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            kvCollection = new KeyValCollection();
                            string[] urlParts = line.ToString().Split(new string[] { "views" }, StringSplitOptions.RemoveEmptyEntries);
                            if (urlParts.Length > 1)
                            {
                                // Only the text before the first '?' is kept, so the example
                                // becomes "/Sales/Overview".
                                string viewPath = urlParts[1].Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                                // A path without "/sheets/" loses its leading slashes, passes
                                // through ReplaceFirst with "/" and "/sheets/", and gets one
                                // leading '/' back before the namespace prefix is added.
                                if (!viewPath.Contains("/sheets/"))
                                    viewPath = String.Concat("/", ReplaceFirst(viewPath.TrimStart(new char[] { '/' }), "/", "/sheets/"));
                                viewPath = String.Concat(BIModel.Bi_namespace_display, "/", viewPath.TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' }));

                                string pageName = string.Empty;
                                try
                                {
                                    // Page is the last path segment, e.g. "Overview". If
                                    // GetFileName throws on characters that are invalid in a path,
                                    // no Page key is added and page below is null.
                                    pageName = Path.GetFileName(viewPath);
                                    kvCollection.Add(new KeyVal() { Key = "Page", Value = pageName });
                                }
                                catch
                                {
                                }
                                KeyVal portalPath = new KeyVal();
                                portalPath.Key = "PortalPath";
                                portalPath.Value = viewPath;
                                kvCollection.Add(portalPath);

                                // This branch only runs for Tableau, so the check below always
                                // holds. The '/' appended here is trimmed away again together with
                                // any trailing '\'.
                                string dashboard = kvCollection.Where(kv => kv.Key == "PortalPath").Select(kv => kv.Value).FirstOrDefault() + "/";
                                string page = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                                    dashboard = dashboard.TrimEnd(new char[] { '/' }).TrimEnd(new char[] { '\\' });

                                // No TestPlan, UserCollection or ModelType is set here, unlike the
                                // parsed-link path below.
                                Selvivik.CommonControls.Model.Report.ReportModel reportModel = new Selvivik.CommonControls.Model.Report.ReportModel()
                                {
                                    ReportPath = dashboard,
                                    BIModel = BIModel,
                                    Dashboard = dashboard,
                                    Page = page,
                                    Parameters = kvCollection.DashboardParameters
                                };
                                try
                                {
                                    string dashboardName = kvCollection.Where(kv => kv.Key == "PortalPath").Select(kv => kv.Value).FirstOrDefault();
                                    reportModel.Dashboard = dashboardName;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string pageValue = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                    reportModel.Page = pageValue;
                                }
                                catch
                                {
                                }

                                // GetReportDetails expands the view path into report entries. The
                                // whole result goes to this.ReportModelCollection in one Add,
                                // while collection receives each entry singly.
                                Selvivik.CommonControls.Model.Report.ReportModelCollection viewReports = await System.Threading.Tasks.Task.Run(() => reportModel.GetReportDetails());
                                this.ReportModelCollection.Add(viewReports);
                                foreach (Selvivik.CommonControls.Model.Report.ReportModel model in viewReports)
                                {
                                    collection.Add(model);
                                }
                            }
                            else
                            {
                                // Lines without "views" are parsed as key/value links.
                                kvCollection = TableauHttpWebUtility.ParseUrl(line, true);
                                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                                string reportPath = kvCollection.Where(kv => kv.Key == "Path").Select(kv => kv.Value).FirstOrDefault();
                                string contentUrl = kvCollection.Where(kv => kv.Key == "ContentUrl").Select(kv => kv.Value).FirstOrDefault();
                                string projectId = kvCollection.Where(kv => kv.Key == "ProjectId").Select(kv => kv.Value).FirstOrDefault();
                                string workbookId = kvCollection.Where(kv => kv.Key == "WorkbookId").Select(kv => kv.Value).FirstOrDefault();
                                string userId = kvCollection.Where(kv => kv.Key == "UserId").Select(kv => kv.Value).FirstOrDefault();
                                string viewId = kvCollection.Where(kv => kv.Key == "ViewId").Select(kv => kv.Value).FirstOrDefault();
                                string siteId = kvCollection.Where(kv => kv.Key == "SiteId").Select(kv => kv.Value).FirstOrDefault();
                                string reportCuid = kvCollection.Where(kv => kv.Key == "CUID").Select(kv => kv.Value).FirstOrDefault();
                                string modelType = kvCollection.Where(kv => kv.Key == "ModelType").Select(kv => kv.Value).FirstOrDefault();
                                string page = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                string Selected_format = kvCollection.Where(kv => kv.Key == "Format").Select(kv => kv.Value).FirstOrDefault();

                                // The first segment of ContentUrl is replaced by Bi_namespace when
                                // both exist: "siteA/Sales/Overview" with namespace "siteB"
                                // becomes "siteB/Sales/Overview". A value without '/', or an empty
                                // namespace, leaves it unchanged.
                                if (!string.IsNullOrEmpty(contentUrl) && contentUrl.Contains("/") && !string.IsNullOrEmpty(BIModel.Bi_namespace))
                                    contentUrl = String.Concat(BIModel.Bi_namespace, contentUrl.Substring(contentUrl.IndexOf("/")));

                                // Path is required. Without it the whole import ends, not just
                                // this line.
                                if (string.IsNullOrEmpty(reportPath))
                                {
                                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                    {

                                    });
                                    return;
                                }

                                Selvivik.CommonControls.Model.Report.ReportModel reportModel = new Selvivik.CommonControls.Model.Report.ReportModel();
                                reportModel.TestPlan = TestPlan;
                                reportModel.ReportPath = reportPath;
                                reportModel.BIModel = this.BIModel;
                                reportModel.Page = page;
                                // Parameters come from TableauParameters here, not from
                                // DashboardParameters as in the OBIEE branch.
                                reportModel.Parameters = kvCollection.TableauParameters;
                                reportModel.Project_Id = projectId;
                                reportModel.Workbook_id = workbookId;
                                reportModel.Tab_User_id = userId;
                                reportModel.View_id = viewId;
                                reportModel.SiteId = siteId;
                                reportModel.sap_Report_CUID = reportCuid;
                                reportModel.tableau_content_url = contentUrl;
                                try
                                {
                                    string dashboardName = kvCollection.Where(kv => kv.Key == "Dashboard").Select(kv => kv.Value).FirstOrDefault();
                                    reportModel.Dashboard = dashboardName;
                                }
                                catch
                                {
                                }
                                try
                                {
                                    string pageValue = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                                    reportModel.Page = pageValue;
                                }
                                catch
                                {
                                }
                                reportModel.UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);

                                try
                                {
                                    // A missing or unknown ModelType falls back to TableauView, so
                                    // such a link is added as a single entry.
                                    reportModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                                }
                                catch
                                {
                                    reportModel.ModelType = BIModelType.TableauView;
                                }

                                // As in the OBIEE branch, BIModel becomes null when no user entry
                                // equals this.BIModel.
                                reportModel.BIModel = reportModel.UserCollection.Where(bimodel => bimodel == this.BIModel).FirstOrDefault();
                                try
                                {
                                    // An unmatched Format leaves SelectedFormat null.
                                    // DefaultFormat is used only if the lookup throws.
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => format == Selected_format).FirstOrDefault();
                                }
                                catch
                                {
                                    reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => format == this.Settings.DefaultFormat).FirstOrDefault();
                                }

                                // A view keeps the configured result set. Other model types turn
                                // Crosstab into Summary and keep any other value unchanged, so a
                                // workbook set to Crosstab runs as Summary.
                                if (reportModel.ModelType == BIModelType.TableauView)
                                    reportModel.Data_ResultSet = Settings.Data_ResultSet;
                                else
                                    reportModel.Data_ResultSet = Settings.Data_ResultSet == ResultDataType.Crosstab ? ResultDataType.Summary : Settings.Data_ResultSet;

                                // A workbook is expanded into its reports by GetReportDetails on
                                // the thread pool. Any other type is added as a single entry.
                                if (reportModel.ModelType == BIModelType.TableauWorkbook)
                                {
                                    Selvivik.CommonControls.Model.Report.ReportModelCollection workbookReports = await System.Threading.Tasks.Task.Run(() => reportModel.GetReportDetails());
                                    this.ReportModelCollection.Add(workbookReports);
                                    collection.Add(workbookReports);
                                }
                                else
                                {
                                    this.ReportModelCollection.Add(reportModel);
                                    collection.Add(reportModel);
                                }
                            }
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            // MicroStrategy links are read with the same key names as the parsed
                            // Tableau links.
                            kvCollection = MicroHttpWebUtility.ParseUrl(line, true);
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                            string reportPath = kvCollection.Where(kv => kv.Key == "Path").Select(kv => kv.Value).FirstOrDefault();
                            string contentUrl = kvCollection.Where(kv => kv.Key == "ContentUrl").Select(kv => kv.Value).FirstOrDefault();
                            string projectId = kvCollection.Where(kv => kv.Key == "ProjectId").Select(kv => kv.Value).FirstOrDefault();
                            string workbookId = kvCollection.Where(kv => kv.Key == "WorkbookId").Select(kv => kv.Value).FirstOrDefault();
                            string userId = kvCollection.Where(kv => kv.Key == "UserId").Select(kv => kv.Value).FirstOrDefault();
                            string viewId = kvCollection.Where(kv => kv.Key == "ViewId").Select(kv => kv.Value).FirstOrDefault();
                            string siteId = kvCollection.Where(kv => kv.Key == "SiteId").Select(kv => kv.Value).FirstOrDefault();
                            string reportCuid = kvCollection.Where(kv => kv.Key == "CUID").Select(kv => kv.Value).FirstOrDefault();
                            string modelType = kvCollection.Where(kv => kv.Key == "ModelType").Select(kv => kv.Value).FirstOrDefault();
                            string page = kvCollection.Where(kv => kv.Key == "Page").Select(kv => kv.Value).FirstOrDefault();
                            string Selected_format = kvCollection.Where(kv => kv.Key == "Format").Select(kv => kv.Value).FirstOrDefault();

                            try
                            {
                                // A missing Page defaults to the last segment of Path:
                                // "Reports/Sales/Monthly" gives "Monthly". Path.GetFileName
                                // returns null for a null Path, and any exception is ignored,
                                // leaving page as it was.
                                if (string.IsNullOrEmpty(page))
                                    page = Path.GetFileName(reportPath);
                            }
                            catch
                            {
                            }

                            if (string.IsNullOrEmpty(reportPath))
                            {
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                                {

                                });
                                return;
                            }

                            Selvivik.CommonControls.Model.Report.ReportModel reportModel = new Selvivik.CommonControls.Model.Report.ReportModel()
                            {
                                TestPlan = TestPlan,
                                ReportPath = reportPath,
                                BIModel = BIModel,
                                Page = page,
                                Parameters = HttpUtility.UrlDecode(kvCollection.TableauParameters),
                                Project_Id = projectId,
                                Workbook_id = workbookId,
                                Tab_User_id = userId,
                                View_id = viewId,
                                SiteId = siteId,
                                sap_Report_CUID = reportCuid,
                                tableau_content_url = contentUrl
                            };
                            reportModel.UserCollection = Selvivik.Data.TreeModelData.Instance.GetUserCollection(this.BIModel.Mapping);

                            try
                            {
                                reportModel.ModelType = (BIModelType)Enum.Parse(typeof(BIModelType), modelType.ToString());
                            }
                            catch
                            {
                                // A missing or unknown ModelType falls back to Report.
                                reportModel.ModelType = BIModelType.Report;
                            }

                            reportModel.BIModel = reportModel.UserCollection.Where(bimodel => bimodel == this.BIModel).FirstOrDefault();
                            try
                            {
                                reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => format == Selected_format).FirstOrDefault();
                            }
                            catch
                            {
                                reportModel.SelectedFormat = reportModel.FormatCollection.Where(format => format == this.Settings.DefaultFormat).FirstOrDefault();
                            }

                            // Folders and subfolders are parsed but not added, so a link to one
                            // contributes nothing.
                            if (reportModel.ModelType != BIModelType.Folder && reportModel.ModelType != BIModelType.SubFolder)
                            {
                                this.ReportModelCollection.Add(reportModel);
                                collection.Add(reportModel);
                            }
                        }
                    }
                }
                // When this run produced no entries, the indicator is cleared on the dispatcher
                // and the method ends. Nothing is benchmarked or executed, and no
                // ReportModelCollection change is raised.
                if (collection.Count <= 0)
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        this.Is_BusyModel.SetBusyIndicator(false);
                    });
                    return;
                }
#region GenerateGradebookModel

                try
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");


                    // Benchmarking runs only when the global AutoBenchmarkOrVerify flag is set,
                    // and it covers only this run's entries, passed as a list snapshot.
                    if (Selvivik.Data.TreeModelData.Instance.AutoBenchmarkOrVerify)
                    {
                        await BenchmarkSelectedModels(collection.ToList(), true);
                    }

#region execution

                    // Execution starts only after the awaited benchmarking has finished, and it
                    // runs on the thread pool.
                    await System.Threading.Tasks.Task.Run(() => TestPlan.ExecuteAndRenderGridView());

#endregion
                }
                catch (OperationCanceledException OCe)
                {
                    // Cancellation is logged at Debug with the plan name, followed by the
                    // exception. Neither this catch nor the next rethrows, so benchmarking and
                    // execution errors never reach the outer catch or show a message box.
                    Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                    Logger4Net.WriteException(OCe);
                }
                catch (Exception Ex)
                {
                    // Any other failure during benchmarking or execution is written to the log
                    // only.
                    Logger4Net.WriteException(Ex);
                }
                finally
                {
                    // The change notification is raised whether execution succeeded, was cancelled
                    // or failed, so listeners see the new entries after every import that got this
                    // far.
                    OnPropertyChanged(() => ReportModelCollection);
                    Is_BusyModel.SetBusyIndicator(false);
                }
#endregion
            }
            catch (Exception ex)
            {
                // Reading and parsing errors end here. On the dispatcher, defaultWindow.EndProcess
                // is called and the exception message is shown with the caption "PowerBI Menu" and
                // OK and Cancel buttons; the button chosen is not read.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    defaultWindow.EndProcess();
                    MessageBox.Show(Application.Current.MainWindow, ex.Message, "PowerBI Menu", MessageBoxButton.OKCancel, MessageBoxImage.Error);

                });
            }
            finally
            {
                // Clears the indicator on every exit from the outer try, including the early
                // returns inside the line loop and the empty-collection return.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
