/*
 * Lets the user pick BI reports and turns each pick into compare models that are then benchmarked,
 * verified and configured. LoadReports first checks the connections. A Tableau report passed in
 * directly only has its marks and filters fetched. Otherwise a ReportsBrowser dialog is opened on
 * the passed model's first connection or on BIConnectionOne. BIConnectionOne's software type and
 * the default format decide how the browsed reports become UpgradeCompareModel entries. Power BI
 * pages pass through a tick-box grid and are multiplied per selector choice, Tableau in DATA
 * format becomes TableauData models, and all others are copied field by field. The collection is
 * then put in debug mode, optionally benchmarked and verified, and passed to ProcessConfiguration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Data;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Behaviors;
using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Newtonsoft.Json;
using System.Windows.Controls;
namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// param is null when browsing from BIConnectionOne; otherwise it is an
        /// UpgradeCompareModel, or an UpgradeRunModel whose Model property holds the compare model.
        /// </summary>
        private async System.Threading.Tasks.Task LoadReports(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // When CheckConnections returns false nothing else runs, and the outer finally
                // clears the busy indicator.
                bool checkConnection = await CheckConnections();
                if (checkConnection)
                {
                    if (param != null || param is UpgradeCompareModel || param is UpgradeRunModel)
                    {
                        UpgradeCompareModel model;

                        // A run model is unwrapped to its compare model; any other non-null param
                        // is cast directly, and a failed cast is caught and logged by the outer
                        // handler.
                        if (param is UpgradeRunModel rModel)
                        {
                            model = rModel.Model;
                        }
                        else
                        {
                            model = (UpgradeCompareModel)param;
                        }


                        // Tableau reports passed in never reach the browser. PDF format only shows
                        // a message, other formats start GetMarksFilterAsync, and the return still
                        // runs the outer finally.
                        if (model.ConnectionOneModel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            if (model.SelectedFormat == "PDF")
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    MessageBox.Show("Tableau does not support extracting marks and filters data for tableau content type - PDF");
                                });
                            }
                            else
                            {
                                GetMarksFilterAsync(model, model.ConnectionOneModel, model.MarksData, model.FiltersData);
                            }
                            return;
                        }
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    if (param != null && !(param is UpgradeCompareModel || param is UpgradeRunModel)) return;
                    ReportsBrowser browser = new ReportsBrowser();
                    UpgradeCompareModel newModel;
                    if (param is UpgradeRunModel)
                    {
                        UpgradeRunModel model = (UpgradeRunModel)param;
                        newModel = model.Model;
                    }
                    else
                    {
                        newModel = (UpgradeCompareModel)param;
                    }

                    // The param itself is also handed to the browser, so it can tell a fresh
                    // browse (null) from one started on an existing model.
                    browser.BindViewModel((param != null) ? newModel.ConnectionOneModel : this.BIConnectionOne, param);

                    var _bool = browser.ShowDialog();

                    // Only a dialog that returned true and still has a ViewModel leads to loading;
                    // cancelling the browser ends the method here.
                    if (_bool.Value && browser.ViewModel != null)
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        ConfigurationHelper.SetCultureSettings();
                        UpgradeCompareModelCollection modelCollection = new UpgradeCompareModelCollection();
                        UpgradeCompareModelCollection reportModels_r = browser.ViewModel.Collection;

                        // The branch is picked by BIConnectionOne's software type, not by the
                        // connections of the browsed models.
                        if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            UpgradeCompareModelCollection rP_Collection = new UpgradeCompareModelCollection();
                            UpgradeCompareModelCollection reportModels = new UpgradeCompareModelCollection();
                            foreach (var upgradeModel in reportModels_r)
                            {
                                // Each browsed model is put into a one-item collection on a worker
                                // thread, and that collection is passed to reportModels.Add.
                                var _model = await System.Threading.Tasks.Task.Run(() => new UpgradeCompareModelCollection() { upgradeModel });
                                reportModels.Add(_model);
                            }

                            // Proceed with displaying the selection grid view.
                            List<DataRecord> records = new List<DataRecord>();
                            // The header list names four columns, while each record built below
                            // carries six properties, Type and Software Type included.
                            List<string> _headers = new List<string>();
                            _headers.Add("Id");
                            _headers.Add("Page");
                            _headers.Add("Dashboard");
                            _headers.Add("Parameters");
                            // Records are numbered from 1 in browse order, so three pages get Ids
                            // 1, 2 and 3.
                            int _pageId = 0;
                            foreach (var _model in reportModels)
                            {
                                _pageId += 1;
                                var pRecord = new DataRecord(new List<Property> { new Property("Id", _pageId), new Property("Page", _model.Name), new Property("Dashboard", _model.Dashboard), new Property("Parameters", _model.Parameters), new Property("Type", _model.ModelType), new Property("Software Type", _model.ConnectionOneModel.BI_Type.softwareType) }.ToArray());
                                // SourceModel links the grid row back to its model so the Closed
                                // handler can recover ticked models without a lookup.
                                pRecord.SourceModel = _model;
                                records.Add(pRecord);
                            }
                            // The list is created above and so is never null; an empty one shows
                            // the message and returns, and the outer finally clears the busy
                            // indicator.
                            if (records != null && records.Count == 0)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show("No Reports to load ...", "Selvivik BI", MessageBoxButton.OK, MessageBoxImage.Information));
                                return;
                            }
                            ItemSelectorGridView itemSelectorGridView = new ItemSelectorGridView(_headers, records);
                            // With the main window as owner, the grid dialog stays modal over it.
                            itemSelectorGridView.Owner = Application.Current.MainWindow;
                            var data = itemSelectorGridView;
                            // The Closed handler runs before ShowDialog returns. That means
                            // rP_Collection is already filled when the loop below reads it.
                            // Records not ticked or with no SourceModel are skipped, and an empty
                            // grid adds nothing.
                            data.Closed += (sender, e) =>
                            {
                                if (data.ViewModel.DataRecordCollection == null || data.ViewModel.DataRecordCollection.Count <= 0)
                                    return;
                                foreach (var record in data.ViewModel.DataRecordCollection)
                                {
                                    if (record == null || !record.Selected || record.SourceModel == null)
                                        continue;

                                    rP_Collection.Add((UpgradeCompareModel)record.SourceModel);
                                }
                            };
                            itemSelectorGridView.ShowDialog();

                            // Only ticked rows reach this loop, so closing the grid with nothing
                            // ticked leaves modelCollection empty in the Power BI branch.
                            foreach (var reportModel_r in rP_Collection)
                            {
                                // Selectors are extracted from the report only when the
                                // SelectorCombinations setting is on. When it is off, any
                                // SelectorModel_Collection the report already has is used as it
                                // is.
                                if (this.Settings.SelectorCombinations)
                                {
                                    await System.Threading.Tasks.Task.Run(() => reportModel_r.ExtractSelectors());
                                }

                                // A report without selectors is added once, unchanged, by the else
                                // branch at the end of this loop.
                                if (reportModel_r.SelectorModel_Collection != null && reportModel_r.SelectorModel_Collection.Count > 0)
                                {
                                    foreach (var sz_model in reportModel_r.SelectorModel_Collection)
                                    {
                                        // The whole selector collection is serialized once per
                                        // selector model. Each clone below rebuilds its selectors
                                        // from this string, so selecting on a clone leaves
                                        // reportModel_r and the other clones untouched.
                                        String jsonString = XmlHelper.Serialize(reportModel_r.SelectorModel_Collection);
                                        SelectorModelCollection filteredReports = XmlHelper.Deserialize<SelectorModelCollection>(jsonString);

                                        // Three cases follow: only view selectors, only column
                                        // selectors, or both kinds, which build a cross product.
                                        if (sz_model.ColumnViewSelector_Collection == null || sz_model.ColumnViewSelector_Collection.Count <= 0)
                                        {
                                            if (sz_model.ViewSelector_Collection != null && sz_model.ViewSelector_Collection.Count > 0)
                                            {
                                                // ss is this selector model's entry in the
                                                // deserialized copy; its view selectors drive the
                                                // loop. Example: views A, B and C give three clones,
                                                // each with exactly one view selected.
                                                SelectorModel ss = filteredReports.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                ViewSelectorCollection childItems = new ViewSelectorCollection(ss.ViewSelector_Collection);
                                                foreach (var item in childItems)
                                                {
                                                    
                                                        var r = reportModel_r.Clone();
                                                        r.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(jsonString);
                                                        SelectorModel s = r.SelectorModel_Collection.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                        // All views in the clone are cleared first, then the
                                                        // one whose trimmed name matches item is selected,
                                                        // so exactly one stays selected if a match exists.
                                                        s.ViewSelector_Collection.ToList().ForEach(p => p.Is_Selected = false);  s.ViewSelector_Collection.Where(x => x.Name.Trim() == item.Name.Trim()).FirstOrDefault().Is_Selected = true;
                                                        // Selectors are processed on the clone before
                                                        // Parameters is copied from the source report.
                                                        r.ExtractAndProcessSelectors();
                                                        r.Parameters = reportModel_r.Parameters;
                                                        modelCollection.Add(r);
                                                }
                                            }
                                        }
                                        else if (sz_model.ViewSelector_Collection == null || sz_model.ViewSelector_Collection.Count <= 0)
                                        {
                                            // Column selectors have three levels, column, child
                                            // and grandchild, and one model is added per
                                            // grandchild.
                                            if (sz_model.ColumnViewSelector_Collection != null || sz_model.ColumnViewSelector_Collection.Count > 0)
                                            {
                                                SelectorModel ss = filteredReports.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                ColumnViewSelectorCollection childItems = new ColumnViewSelectorCollection(ss.ColumnViewSelector_Collection);
                                                foreach (var itemd in childItems)
                                                {
                                                    
                                                        var r = reportModel_r.Clone();
                                                        r.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(jsonString);
                                                        SelectorModel s = r.SelectorModel_Collection.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                        // The column is matched to itemd by name, ignoring
                                                        // case. Its children drive the middle loop, while
                                                        // the grandchildren come from itemd's matching
                                                        // child.
                                                        ColumnViewSelector mainTable = s.ColumnViewSelector_Collection.Where(p => p.Column_name.Equals(itemd.Column_name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                                        foreach (var itemd_child in mainTable.Child_Collection)
                                                        {
                                                            // Unlike the column match above, the child match is
                                                            // exact and case-sensitive. Example: column X with
                                                            // child P (grandchildren 1 and 2) and child Q
                                                            // (grandchild 3) gives three models.
                                                            ColumnViewSelector childTable = itemd.Child_Collection.Where(x => x.Column_name == itemd_child.Column_name).FirstOrDefault();
                                                            foreach (var itemd_child_child in childTable.Child_Collection)
                                                            {
                                                                // Each grandchild gets a fresh clone and a fresh
                                                                // selector copy from jsonString, so selections made
                                                                // for one grandchild do not carry over to the next.
                                                                var r_child = reportModel_r.Clone();
                                                                r_child.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(jsonString);
                                                                SelectorModel s_child = r_child.SelectorModel_Collection.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                                // The column, its child and its grandchild are selected in r_child's own
                                                                // selectors, so the copy below keeps all three choices.
                                                                s_child.ColumnViewSelector_Collection.ToList().ForEach(p => p.Is_Selected = false); ColumnViewSelector c_child = s_child.ColumnViewSelector_Collection.Where(x => x.Column_name == itemd.Column_name).FirstOrDefault(); c_child.Is_Selected = true;
                                                                c_child.Child_Collection.ToList().ForEach(p => p.Is_Selected = false); ColumnViewSelector cc_child = c_child.Child_Collection.Where(x => x.Column_name == itemd_child.Column_name).FirstOrDefault(); cc_child.Is_Selected = true;
                                                                cc_child.Child_Collection.ToList().ForEach(p => p.Is_Selected = false); cc_child.Child_Collection.Where(x => x.Column_name == itemd_child_child.Column_name).FirstOrDefault().Is_Selected = true;
                                                                string selectorsXml = XmlHelper.Serialize(r_child.SelectorModel_Collection);
                                                                // After this line, r_child holds a copy of its own
                                                                // selector collection, built from the serialized XML
                                                                // of r_child.
                                                                r_child.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(selectorsXml);
                                                                r_child.ExtractAndProcessSelectors();
                                                                r_child.Parameters = reportModel_r.Parameters;
                                                                modelCollection.Add(r_child);
                                                            }
                                                        }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Only column selectors that have children are paired
                                            // with every view selector. Example: two such columns
                                            // and three views give six clones; columns without
                                            // children are left out.
                                            var _mainTable = sz_model.ColumnViewSelector_Collection.Where(p => p.Child_Collection != null && p.Child_Collection.Count > 0).SelectMany(c => sz_model.ViewSelector_Collection.Select(v => new { itemP = c, item = v }));
                                            foreach (var item in _mainTable)
                                            {

                                                    var r = reportModel_r.Clone();
                                                    r.SelectorModel_Collection = XmlHelper.Deserialize<SelectorModelCollection>(jsonString);
                                                    SelectorModel s = r.SelectorModel_Collection.Where(p => p.Id == sz_model.Id).FirstOrDefault();
                                                    // The view is matched by trimmed name, ignoring
                                                    // case, and the column by exact name; each clone
                                                    // ends with one view and one column selected.
                                                    s.ViewSelector_Collection.ToList().ForEach(p => p.Is_Selected = false);s.ViewSelector_Collection.Where(p => p.Name.Trim().Equals(item.item.Name.Trim(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault().Is_Selected = true;
                                                    s.ColumnViewSelector_Collection.ToList().ForEach(p => p.Is_Selected = false);s.ColumnViewSelector_Collection.Where(x => x.Column_name == item.itemP.Column_name).FirstOrDefault().Is_Selected = true;
                                                    r.ExtractAndProcessSelectors();
                                                    r.Parameters = reportModel_r.Parameters;
                                                    modelCollection.Add(r);
                                                
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    modelCollection.Add(reportModel_r);
                                }
                            }

                        }
                        else if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU && this.Settings.DefaultFormat.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var reportModel_r in reportModels_r)
                            {
                                // ConnectionTwoModel is also set on the browsed model itself, not
                                // only on the new model built below.
                                reportModel_r.ConnectionTwoModel = this.BIConnectionTwo;
                                // The cloned connection becomes a TableauData model named after
                                // the page, with ReportPath as both content URL and Paths.
                                var tModel = (BIModel)reportModel_r.ConnectionOneModel.Clone();
                                tModel.Name = reportModel_r.Page;
                                tModel.ModelType = BIModelType.TableauData;
                                tModel.tableau_content_url = reportModel_r.ReportPath;
                                tModel.Paths = reportModel_r.ReportPath;
                                // View_id is the last path segment after splitting on slashes with
                                // empty parts removed; for "site/views/Book/Sheet" it is "Sheet".
                                // An empty path gives no segments and leaves View_id as cloned.
                                string[] views = tModel.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (views.Length > 0)
                                    tModel.View_id = views[views.Length - 1];

                                // The new compare model pairs the cloned Tableau connection with
                                // BIConnectionTwo and is added as a one-item collection built on a
                                // worker thread.
                                var _newModel = await System.Threading.Tasks.Task.Run(() => new UpgradeCompareModelCollection() { new UpgradeCompareModel() { ConnectionOneModel = tModel, ConnectionTwoModel = this.BIConnectionTwo } });
                                modelCollection.Add(_newModel);
                            }
                        }
                        else
                        {
                            // Other software types, and Tableau in a format other than DATA, copy
                            // the browsed fields into a new model field by field.
                            foreach (var reportModel_r in reportModels_r)
                            {
                                reportModel_r.ConnectionTwoModel = this.BIConnectionTwo;
                                var model = (BIModel)reportModel_r.ConnectionOneModel.Clone();
                                UpgradeCompareModel _model = new UpgradeCompareModel();
                                _model.TestPlan = this.TestPlan;
                                _model.ReportPath = reportModel_r.ReportPath;
                                _model.Name = reportModel_r.Name;
                                _model.ConnectionOneModel = model;
                                // The second connection is the entry of the browsed model's
                                // UserCollectionTwo that equals BIConnectionTwo, or null if there
                                // is none.
                                _model.ConnectionTwoModel = reportModel_r.UserCollectionTwo.Where(p => p == BIConnectionTwo).FirstOrDefault();
                                _model.Dashboard = reportModel_r.Dashboard;
                                _model.Page = reportModel_r.Page;
                                _model.Parameters = reportModel_r.Parameters;
                                // ModelType is set to TableauData here for every software type
                                // that reaches this branch.
                                _model.ModelType = BIModelType.TableauData;
                                _model.tableau_content_url = reportModel_r.ReportPath;
                                string[] views = _model.tableau_content_url.Split(new string[] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (views.Length > 0)
                                    _model.View_id = views[views.Length - 1];

                                // This replaces the clone assigned above with the
                                // UserCollectionOne entry of the same name, or null when no name
                                // matches.
                                _model.ConnectionOneModel = _model.UserCollectionOne.Where(p => p.Name == model.Name).FirstOrDefault();
                                _model.SelectedFormat = this.Settings.DefaultFormat;
                                modelCollection.Add(_model);
                            }

                        }


                        try
                        {
                            // IsDebugMode is set on the dispatcher thread for every model before
                            // any benchmark or verification starts.
                            ApplicationDispatcher.Instance.Dispatch(() => modelCollection.ToList().ForEach(p => p.IsDebugMode = true));
                            // With AutoBenchmarkOrVerify on, Tableau models are benchmarked before
                            // all models are verified. ProcessConfiguration runs afterwards either
                            // way.
                            if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                            {
                                if (this.BIConnectionOne.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    await BenchmarkModels(modelCollection.ToList());
                                }
                                await Verify(modelCollection.ToList(), true);
                            }
                            // ProcessConfiguration runs on a worker thread with a snapshot list,
                            // so later changes to modelCollection do not affect it.
                            await System.Threading.Tasks.Task.Run(() => ProcessConfiguration(modelCollection.ToList()));
                        }
                        catch (OperationCanceledException)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                System.Windows.MessageBox.Show("Cancelled Successfully...", "BI",
                                MessageBoxButton.OK, MessageBoxImage.Information);
                            });
                        }
                        catch (Exception ex)
                        {
                            // Other failures in this stage show a generic message rather than
                            // reaching the outer logging handler.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                this.Is_BusyModel.SetBusyIndicator(false);
                                MessageBox.Show("Error occured while Benchmark or verifiying, please try again"); 
                            });
                        }
                        finally
                        {
                            // Clears the indicator through the dispatcher; the outer finally
                            // clears it again directly once the method leaves the outer try.
                            ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the inner try, such as the connection check, the dialogs or
                // model building, are only logged, with no message to the user.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
