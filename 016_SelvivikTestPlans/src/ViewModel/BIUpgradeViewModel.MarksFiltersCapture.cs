/*
 * Captures the current Tableau report's marks and filters through a browser session and stores
 * them back on reportTestCase. It adjusts a cloned connection model's content URL from the report
 * path, decodes the saved filter and mark selections from UTF-8 JSON, and keeps only the selected
 * entries. It then builds capture steps, runs them through TableauDataService, and applies the
 * returned marks and filters inside a dispatched action. Exceptions raised in the try block are
 * logged and not rethrown.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows;

namespace Selvivik.TestPlans.ViewModel {
    public partial class BIUpgradeViewModel : SchedulerViewModelBase {
        private void CaptureMarksFilters(byte[] filters, byte[] marks, int row_count) {
            try {
                // Later changes to the URL and browser go to the object returned by Clone, not to
                // the connModel field.
                BIModel connModel = (BIModel)this.connModel.Clone();
                // Drops the last path segment, so "a/sheets/b/c" becomes "a/sheets/b".
                connModel.tableau_content_url = reportTestCase.ReportPath.Substring(0, reportTestCase.ReportPath.LastIndexOf('/'));
                string sheetName = string.Empty;
                if (reportTestCase.ModelType != BIModelType.Tableau_Datasource) {
                    sheetName = HttpUtility.UrlEncode(reportTestCase.ReportPath.Split('/').Last());
                }
                else {
                    // For datasource models the whole path is the content URL, and sheetName stays
                    // empty in the options string.
                    connModel.tableau_content_url = reportTestCase.ReportPath;
                }
                // Points just past the word "sheets": for "x/sheets/a/b" the index is 2 + 6 = 8,
                // giving remaining "/a/b".
                int last_index_of_sheet = connModel.tableau_content_url.IndexOf("sheets") + 6;
                var remaining = connModel.tableau_content_url.Substring(last_index_of_sheet, connModel.tableau_content_url.Length - last_index_of_sheet);
                // "/a/b" splits into "", "a" and "b", so three parts trim the URL to "x/sheets/a".
                if (remaining.Split('/').Length == 3) {
                    connModel.tableau_content_url = connModel.tableau_content_url.Substring(0, connModel.tableau_content_url.LastIndexOf('/'));
                }
                string options = reportTestCase.Parameters + "&sheetName=" + sheetName + "&maxrows=" + row_count + "&capture=yes:y:y";

                string connselctedBrowser = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MarksFiltersSeleniumBrowserType"].ToString();

                // Enum.Parse throws if the configured name is not a Browser member; the catch
                // below logs it.
                Browser selectedBrowser = (Browser)Enum.Parse(typeof(Browser), connselctedBrowser);
                connModel.SelectedBrowser = selectedBrowser;

                var finalFilters = new List<TableauFilter>();
                var finalMarks = new List<TableauMark>();

                var ds = new TableauDataService();

                // Null or empty input leaves finalFilters empty, so no filters are passed to the
                // capture steps.
                if (filters != null && filters.Length > 0) {
                    string filterString = Encoding.UTF8.GetString(filters);
                    var orgFilters = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filterString, new FilterValueConverter());
                    if (orgFilters != null) {
                        finalFilters = orgFilters.Where(f => f.Selected).ToList();
                    }
                    // Each kept filter's values are narrowed to the selected ones.
                    foreach (var finalFilter in finalFilters) {
                        finalFilter.FilterValues = new ObservableCollection<IFilterValue>(finalFilter.FilterValues.Where(f => f.Selected).ToList());
                    }
                }
                if (marks != null && marks.Length > 0) {
                    string markString = Encoding.UTF8.GetString(marks);
                    var orgMarks = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(markString, new MarkValueConverter());
                    if (orgMarks != null) {
                        finalMarks = orgMarks.Where(m => m.Selected).ToList();
                    }
                }
                // The last path segment names the sheet for the steps; datasource models with
                // children use the first child's path instead.
                var last_slash = reportTestCase.ReportPath.Split('/').Last();
                if (reportTestCase.ModelType == BIModelType.Tableau_Datasource && reportTestCase.Children.Count > 0) {
                    last_slash = reportTestCase.Children[0].ReportPath.Split('/').Last();
                }
                var step = ds.PrepareSeleniumStepsForCapture(last_slash, reportTestCase.Dashboard, finalMarks, finalFilters, Settings.GetFilters);

                Is_BusyModel.SetBusyIndicator(true, "Capturing ...");

                object reportData = ds.GetSheetDataFromViz(connModel, options, step);

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // A result that is not a Dictionary<string, object>, including null, leaves
                    // MarksData and FiltersData unchanged.
                    var dict = reportData as Dictionary<string, object>;
                    if (dict == null) {
                        return;
                    }
                    if (dict.ContainsKey("Marks")) {
                        dynamic markReportData = dict["Marks"];
                        if (markReportData != null) {
                            // markReportData is dynamic, so GetBytes is bound at runtime and the
                            // value has to be a string.
                            reportTestCase.MarksData = Encoding.UTF8.GetBytes(markReportData);
                        }
                    }
                    if (dict.ContainsKey("Filters")) {
                        dynamic filterReportData = dict["Filters"];
                        if (filterReportData != null) {
                            var allFilters = new List<TableauFilter>();
                            // The returned filter JSON is parsed with the same converter used for
                            // the saved selections.
                            List<TableauFilter> orgFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filterReportData, new FilterValueConverter());
                            foreach (var filter in orgFilters) {
                                // Removes duplicate names, keeping the first: two "Region" filters
                                // leave one.
                                if (allFilters.Where(f => f.Name == filter.Name).Count() == 0) {
                                    allFilters.Add(filter);
                                }
                            }
                            var ftr = JsonConvert.SerializeObject(allFilters);
                            // An empty list serializes as "[]" and is stored as empty bytes
                            // instead.
                            if (ftr.Trim() == "[]") {
                                ftr = string.Empty;
                            }
                            reportTestCase.FiltersData = Encoding.UTF8.GetBytes(ftr);
                        }
                    }
                });
            }
            catch (Exception ex) {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
    }
}
