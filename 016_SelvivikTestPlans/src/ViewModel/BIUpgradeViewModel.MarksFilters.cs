/*
 * Captures the marks and filters of a Tableau view for one compare test case and writes the
 * results back onto that test case. The connection is cloned and its content URL is derived from
 * the report path. The stored selected marks and filters become Selenium steps through
 * TableauDataService. The capture then runs on a worker thread, and the results are stored back
 * through the UI dispatcher. A busy indicator covers the whole run, and any exception is logged
 * and shown in an alert.
 */
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Callers cannot await this method, so completion shows only through the busy indicator
        /// and the updated MarksData and FiltersData on reportTestCase.
        /// </summary>
        public async void GetMarksFilterAsync(UpgradeCompareModel reportTestCase,BIModel connModel,byte[] marks,byte[] filters )
        {
            int row_count = this.Settings.CompareRowsCount;
            // A non-positive settings value falls back to the MaxRowsCount config entry; if that
            // fails to parse, TryParse leaves row_count at 0.
            if (row_count <= 0)
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out row_count);
            try
            {
                Is_BusyModel.SetBusyIndicator(true,"Checking Connection ...");
                Is_BusyModel.SetBusyIndicator(true, "Preparing for Capture ...");
                // The work is awaited, so an exception thrown inside it is rethrown here and
                // reaches the catch below.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // A clone is used so that the content URL and browser changes below do not
                    // alter the test case's own connection model.
                    BIModel connModel1 = (BIModel)reportTestCase.ConnectionOneModel.Clone();
                    connModel1.tableau_content_url = reportTestCase.ReportPath;
                    if (reportTestCase.ModelType != Entities.BIModelType.TableauSite)
                        connModel1.tableau_content_url = reportTestCase.ReportPath.Substring(0, reportTestCase.ReportPath.LastIndexOf('/'));

                    // Adding 6 skips past "sheets". For "site/sheets/Book/View", content_url is
                    // "/Book/View", which splits into three parts, so "/View" is dropped and
                    // "site/sheets/Book" remains.
                    int idx = connModel1.tableau_content_url.IndexOf("sheets") + 6;
                    string content_url = connModel1.tableau_content_url.Substring(idx, connModel1.tableau_content_url.Length - idx);
                    if (content_url.Split('/').Length == 3)
                        connModel1.tableau_content_url = connModel1.tableau_content_url.Substring(0, connModel1.tableau_content_url.LastIndexOf('/'));

                    string sheetName = string.Empty;
                    // Site models keep an empty sheetName, so the parameters carry "&sheetName="
                    // with no value.
                    if (reportTestCase.ModelType != Entities.BIModelType.TableauSite)
                        sheetName = HttpUtility.UrlEncode(reportTestCase.ReportPath.Split('/').Last());

                    string parameters = reportTestCase.Parameters + "&sheetName=" + sheetName + "&maxrows=" + row_count + "&capture=yes:y:n";
                    string browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
                    string MarksFiltersBrowserType = ConfigSharedData.Instance.ConfigSettings["MarksFiltersSeleniumBrowserType"].ToString();
                    // Enum.Parse throws if the config value is not a Browser member, and the catch
                    // below reports that.
                    Selvivik.Common.Browser enumBrowserType = (Selvivik.Common.Browser)Enum.Parse(typeof(Selvivik.Common.Browser), MarksFiltersBrowserType);
                    connModel1.SelectedBrowser = enumBrowserType;
                    TableauDataService service = new TableauDataService();

                    var filtersCollection = new ObservableCollection<TableauFilter>();
                    string filtersJson = string.Empty;
                    // FiltersData holds UTF-8 JSON; a null or empty array leaves the collection
                    // empty, and a JSON null yields null, which the check below handles.
                    if (reportTestCase.FiltersData != null && reportTestCase.FiltersData.Length > 0)
                    {
                        filtersJson = System.Text.Encoding.UTF8.GetString(reportTestCase.FiltersData);
                        filtersCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(filtersJson, new FilterValueConverter());
                    }
                    List<TableauFilter> selectedFilters = new List<TableauFilter>();
                    if (filtersCollection != null)
                    {
                        selectedFilters = filtersCollection.Where(f => f.Selected).ToList();
                    }
                    foreach (TableauFilter f in selectedFilters)
                    {
                        // Each selected filter is narrowed to its selected values; this changes
                        // only the deserialized objects, not the stored bytes.
                        f.FilterValues = new ObservableCollection<IFilterValue>(f.FilterValues.Where(v => v.Selected).ToList());
                    }
                    var marksCollection = new ObservableCollection<TableauMark>();
                    string marksJson = string.Empty;
                    if (reportTestCase.MarksData != null && reportTestCase.MarksData.Length > 0)
                    {
                        marksJson = System.Text.Encoding.UTF8.GetString(reportTestCase.MarksData);
                        marksCollection = JsonConvert.DeserializeObject<ObservableCollection<TableauMark>>(marksJson, new MarkValueConverter());
                    }

                    List<TableauMark> selectedMarks = new List<TableauMark>();
                    if (marksCollection != null)
                    {
                        selectedMarks = marksCollection.Where(m => m.Selected).ToList();
                    }

                    string sheetNameMM = reportTestCase.ReportPath.Split('/').Last(); ;
                    // For a site with children, the steps target the first child's sheet rather
                    // than the site path's last segment.
                    if (reportTestCase.ModelType == Entities.BIModelType.TableauSite && reportTestCase.Children.Count > 0)
                        sheetNameMM = reportTestCase.Children[0].ReportPath.Split('/').Last();

                    DataTable capture_steps = service.PrepareSeleniumStepsForCapture(sheetNameMM, reportTestCase.Dashboard, selectedMarks, selectedFilters,
                        Settings.GetFilters);
                    Is_BusyModel.SetBusyIndicator(true, "Capturing ...");
                    // The result must be a Dictionary<string, object> to be used; any other value
                    // leaves the test case unchanged.
                    object reportData = service.GetSheetDataFromViz(connModel1, parameters, capture_steps, false,LogCallBack);
                    
                    // Writes to reportTestCase are routed through the application dispatcher
                    // instead of being made on the worker thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Dictionary<string, object> data = reportData as Dictionary<string, object>;
                        if (data == null)
                            return;
                        if (data.ContainsKey("Marks"))
                        {
                            dynamic datas = data["Marks"];
                            if (datas != null)
                                reportTestCase.MarksData = Encoding.UTF8.GetBytes(datas);
                        }
                        if (data.ContainsKey("Filters"))
                        {
                            dynamic filtersData = data["Filters"];
                            if (filtersData != null)
                            {
                                List<TableauFilter> uniqueFilters = new List<TableauFilter>();
                                List<TableauFilter> capturedFilters = JsonConvert.DeserializeObject<List<TableauFilter>>(filtersData, new FilterValueConverter());
                                foreach (TableauFilter filter in capturedFilters)
                                {
                                    // Only the first captured filter with a given Name is kept, so
                                    // later duplicates are dropped.
                                    if (uniqueFilters.Where(f => f.Name == filter.Name).Count() == 0)
                                        uniqueFilters.Add(filter);
                                }
                                string uniqueFiltersJson = JsonConvert.SerializeObject(uniqueFilters);
                                // An empty list serializes to "[]" and is stored as zero bytes,
                                // which the read path above treats as no filters.
                                if (uniqueFiltersJson.Trim() == "[]")
                                    uniqueFiltersJson = string.Empty;
                                reportTestCase.FiltersData = Encoding.UTF8.GetBytes(uniqueFiltersJson);
                            }
                        }
                    });
                    
                });
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                // The alert is raised through the dispatcher and is owned by the main window, so
                // it shows over the application.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = ex.Message,
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                });
            }
            finally
            {
                // The indicator is cleared whether the capture succeeded or failed.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
    
}
