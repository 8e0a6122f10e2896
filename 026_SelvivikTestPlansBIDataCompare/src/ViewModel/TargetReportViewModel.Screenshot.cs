/*
 * Prepares the target report for comparison and steers the embedded Chromium browser through it,
 * in one async handler that acts only for an Action category. For Tableau sources it walks the
 * connected user's model tree down to the sheets of the chosen project, workbook and view, and
 * merges them into the selectable worksheet list. For other sources it lets the user pick filters
 * in a modal dialog, stores them on the TargetBIReportModel, and then either re-enters itself at
 * once or points the browser at a report URL. Each navigation first registers this same method as
 * ClientWindow_Navigated, so the work continues when the page finishes loading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Views.PowerBI;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Microsoft.Practices.Prism.Commands;
using Selvivik.Common.Data;
using Selvivik.Controls.Browser;
using Selvivik.Controls.Browser.CefControl;
using System.Diagnostics.Tracing;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    //inherit view model base
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
		/// <summary>
		/// Being async void, no caller can await it or catch what it throws; dataset failures are
		/// caught inside and written to the model instead.
		/// </summary>
		private async void CaptureTargetSreenshot(object category)
		{
			// Any other category type leaves the browser and the model untouched.
			if (category is Selvivik.Entities.Action)
			{
				byte[] source_screenshot;
				byte[] target_screenshot;
				// The login request handler is wired only while the browser reports that
				// authentication is needed; otherwise it is cleared, so no handler stays attached
				// from an earlier call.
				if (Selvivik.Controls.Browser.CefApp.cefBrowser.AuthenticationRequired)
				{
					CefApp.cefBrowser.ClientWindowLogin_Requested = LogIntoTargetReportLogin;
				}
				else
				{
					CefApp.cefBrowser.ClientWindowLogin_Requested = null;
				}
				BIModel target_roleBIModel = new BIModel();
				// The Tableau branch only rebuilds the worksheet list; it starts no navigation.
				if (captureModel.Source_BI_Server_root.ReportType.Equals(ReportType.Tableau))
				{
					// FirstOrDefault yields null when no user matches BICONN_ID_ONE; the capture
					// then stops with a message.
					target_roleBIModel = captureModel.UserCollection_One.Where((BIModel u) => u.ActualUserName == captureModel.BICONN_ID_ONE.ActualUserName).FirstOrDefault();
					if (target_roleBIModel == null)
					{
						// Restores the cursor saved in original_cursor before giving up.
						window_object.Cursor = original_cursor;
						MessageBox.Show("Please select a valid connection", "Info");
						return;
					}
					// Narrows the user's tree in two steps: project roots whose Project_Id matches
					// the source, then the workbooks beneath them whose Workbook_id matches.
					// FindItem is called with the Children selector at each level.
					List<BIModel> list = target_roleBIModel.Children.FindItem((BIModel p) => p.Children).Where((BIModel p) => p.ModelType.Equals(BIModelType.Project_Root)).Where((BIModel p) => p.Project_Id.Equals(captureModel.Source_Project_Id)).ToList()
						.FindItem((BIModel p) => p.Children)
						.Where((BIModel p) => p.ModelType.Equals(BIModelType.V_Workbook) && p.Workbook_id.Equals(captureModel.Source_Workbook_id))
						.ToList();
					// Same walk one step deeper: views matching Source_View_id, then every sheet
					// beneath them. An empty result leaves the worksheet list unchanged.
					List<BIModel> res_views_sheets = list.FindItem((BIModel p) => p.Children).Where((BIModel p) => p.ModelType.Equals(BIModelType.V_View)).Where((BIModel p) => p.View_id.Equals(captureModel.Source_View_id)).ToList()
						.FindItem((BIModel p) => p.Children)
						.Where((BIModel p) => p.ModelType.Equals(BIModelType.V_Sheet))
						.ToList();
					try
					{
						// If any worksheet is already selected, the stored target filters are
						// dropped before the list is extended; a null or empty collection is left
						// as it is.
						if ((from d in WorksheetsList_n
							where d.Selected
							select d.Name).Any() && ((TargetBIReportModel)captureModel).TargetFilterCollection != null && ((TargetBIReportModel)captureModel).TargetFilterCollection.Count != 0)
						{
							((TargetBIReportModel)captureModel).TargetFilterCollection.Clear();
						}
						if (res_views_sheets != null && res_views_sheets.Count > 0)
						{
							for (int i = 0; i < res_views_sheets.Count; i++)
							{
								// Names are compared ignoring case, so a sheet named "Sales" is
								// not added again when "SALES" is already listed.
								if (WorksheetsList_n.Where((VizObject w) => w.Name.Equals(res_views_sheets[i].Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
								{
									WorksheetsList_n.Add(new VizObject
									{
										Name = res_views_sheets[i].Name
									});
								}
							}
						}
						// Every worksheet, old or newly added, ends up selected.
						WorksheetsList_n.ToList().ForEach(delegate(VizObject w)
						{
							w.Selected = true;
						});
					}
					finally
					{
						// Runs even if the list update throws, so the cursor is restored either
						// way.
						window_object.Cursor = original_cursor;
					}
				}
				else
				{
					// Keeps "Default_Filters" as the last entry of TargetFilterCollection_n: it is
					// appended when the collection is empty or ends with another name, so [A]
					// becomes [A, Default_Filters] while [A, Default_Filters] stays as it is.
					if (!((TargetBIReportModel)captureModel).TargetFilterCollection_n.Any() || !((TargetBIReportModel)captureModel).TargetFilterCollection_n[((TargetBIReportModel)captureModel).TargetFilterCollection_n.Count - 1].Name.Equals("Default_Filters", StringComparison.InvariantCultureIgnoreCase))
					{
						((TargetBIReportModel)captureModel).TargetFilterCollection_n.Add(new TableauFilter
						{
							Name = "Default_Filters"
						});
					}
					PBIReport binType = new PBIReport();
					PBIPage binPage = new PBIPage();
					PBIVisual binVisual = new PBIVisual();
					// Cleared first; every path below that loads a page or re-enters sets it
					// again.
					CefApp.cefBrowser.ClientWindow_Navigated = null;
					if (Selvivik.Controls.Browser.CefApp.cefBrowser.Navigated)
					{
						// The Navigated_Once handler is dropped too; the paths below set only
						// ClientWindow_Navigated.
						CefApp.cefBrowser.Navigated_Once = null;
						if (((TargetBIReportModel)captureModel).BIO_INFOs.Any())
						{
							ObservableCollection<PowerBIFilter> list3 = null;
							ObservableCollection<DataSetTables> list4 = null;
							// With Test_slicers_n set, the dialog is skipped and the stored
							// filters are bound as they are.
							if (!Test_slicers_n)
							{
								PBIReport refreshedReport = binType;
								PBIPage refreshedPage = binPage;
								PBIVisual refreshedVisual = binVisual;
								PBIFilterWindow_All dlgTargetPBIFiltersWindow = new PBIFilterWindow_All();
								bool? filtersOk;
								if (((TargetBIReportModel)captureModel).TargetFilterCollection_n.Count.Equals(0))
								{
									DispatcherHelper.DoEvents();
									try
									{
										// Datasets are always fetched in this branch; a failure
										// sets Status to "Error", copies the message into
										// ExecutionInfo and ErrorMessage, restores the cursor and
										// ends the call.
										await GetDatasets(((TargetBIReportModel)captureModel).BIO_INFOs);
									}
									catch (Exception ex)
									{
										((TargetBIReportModel)captureModel).Status = "Error";
										((TargetBIReportModel)captureModel).ExecutionInfo = ex.Message;
										((TargetBIReportModel)captureModel).ErrorMessage = ex.Message;
										window_object.Cursor = original_cursor;
										return;
									}
									dlgTargetPBIFiltersWindow = new PBIFilterWindow_All(target_filters_collection, filters, target_role, useReportVisualFilters, useReportFilters, useReportPageFilters, useVisualFilters, useOptionFilters, useOptionSlider, useOptionLovSelect, useOptionFilterPane, useOptionList, useOptionOthers, override_state, category, report_pages, useOptionTabs, "target");
									wnd_Dlg = dlgTargetPBIFiltersWindow;
									dlgTargetPBIFiltersWindow.Title = "Target Mapped Report Filters";
									dlgTargetPBIFiltersWindow.TargetReportViewModel = this;
									Selvivik.Entities.SettingsModel settings = SettingsOptions.LoadSettingsOptions();
									// When saved settings ask for ReplaceDate and the dialog
									// starts with selected filters, the values in its filter tree
									// are rewritten from those settings before it is shown.
									if (settings != null && settings.ReplaceDate && dlgTargetPBIFiltersWindow.ViewModel.SelectedFiltersRoot.Count > 0)
									{
										UpdateFilterViewModelValues(dlgTargetPBIFiltersWindow.ViewModel.Filters_Tree_s, settings);
									}
								}
								else if (((TargetBIReportModel)captureModel).TargetFilterCollection.Count.Equals(0))
								{
									DispatcherHelper.DoEvents();
									// Unlike the branch above, datasets are fetched only when none
									// are already held on the model.
									if (captureModel.BIO_Datasets == null)
									{
										try
										{
											await GetDatasets(((TargetBIReportModel)captureModel).BIO_INFOs);
										}
										catch (Exception ex)
										{
											((TargetBIReportModel)captureModel).Status = "Error";
											((TargetBIReportModel)captureModel).ExecutionInfo = ex.Message;
											((TargetBIReportModel)captureModel).ErrorMessage = ex.Message;
											window_object.Cursor = original_cursor;
											return;
										}
									}
									dlgTargetPBIFiltersWindow = new PBIFilterWindow_All(target_filters_collection, filters, target_role, useReportVisualFilters, useReportFilters, useReportPageFilters, useVisualFilters, useOptionFilters, useOptionSlider, useOptionLovSelect, useOptionFilterPane, useOptionList, useOptionOthers, override_state, category, report_pages, useOptionTabs, "target");
									wnd_Dlg = dlgTargetPBIFiltersWindow;
									dlgTargetPBIFiltersWindow.Title = "Target Mapped Report Filters";
									dlgTargetPBIFiltersWindow.TargetReportViewModel = this;
									Selvivik.Entities.SettingsModel settings = SettingsOptions.LoadSettingsOptions();
									if (settings != null && settings.ReplaceDate && dlgTargetPBIFiltersWindow.ViewModel.SelectedFiltersRoot.Count > 0)
									{
										UpdateFilterViewModelValues(dlgTargetPBIFiltersWindow.ViewModel.Filters_Tree_s, settings);
									}
								}
								else
								{
									// Existing target filters mean no dataset fetch and no date
									// replacement; only the first "Default_Filters" entry, if any,
									// is removed from TargetFilterCollection.
									if (((TargetBIReportModel)captureModel).TargetFilterCollection.Any((TableauFilter f) => f.Name == "Default_Filters"))
									{
										((TargetBIReportModel)captureModel).TargetFilterCollection.Remove(((TargetBIReportModel)captureModel).TargetFilterCollection.Where((TableauFilter f) => f.Name == "Default_Filters").FirstOrDefault());
									}
									dlgTargetPBIFiltersWindow = new PBIFilterWindow_All(target_filters_collection, filters, target_role, useReportVisualFilters, useReportFilters, useReportPageFilters, useVisualFilters, useOptionFilters, useOptionSlider, useOptionLovSelect, useOptionFilterPane, useOptionList, useOptionOthers, override_state, category, report_pages, useOptionTabs, "target");
									wnd_Dlg = dlgTargetPBIFiltersWindow;
									dlgTargetPBIFiltersWindow.Title = "Target Mapped Report Filters";
									dlgTargetPBIFiltersWindow.TargetReportViewModel = this;
								}
								// ShowDialog returns a nullable bool; only an explicit true
								// continues, while false or null just restores the cursor.
								filtersOk = dlgTargetPBIFiltersWindow.ShowDialog();
								if (filtersOk == true)
								{
									list3 = dlgTargetPBIFiltersWindow.ViewModel.SelectedFiltersRoot;
									// Datasets are derived from the chosen filters; if any come
									// back, the filter list is replaced by the result of mapping
									// them back together with the original filters.
									list4 = GetDatasetsFromPBIFilters(list3);
									get_datasets = false;
									if (list4.Count > 0)
									{
										list3 = GetFiltersFromDatasets(list4, list3);
									}
									// A null list means nothing to apply: the stored filters are
									// cleared and the browser reloads ExecutedStringUrl instead.
									if (list3 != null)
									{
										((TargetBIReportModel)captureModel).TargetFilterCollection_n.Clear();
										foreach (PowerBIFilter sel in list3)
										{
											((TargetBIReportModel)captureModel).TargetFilterCollection_n.Add(sel);
										}
										// Registered before either path, so the next completed
										// navigation calls back into this method.
										CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
										if (Selvivik.Controls.Browser.CefApp.cefBrowser.Navigated)
										{
											// Page already loaded: filters are saved and bound for
											// the target side, an empty placeholder is appended to
											// Target_images, and the method re-enters at once with
											// the same category.
											SaveAndBindReportFilters("target");
											captureModel.Target_images.Add(string.Empty);
											CaptureTargetSreenshot(category);
										}
										else
										{
											// Otherwise the first BIO_INFO's ScreenShotReportURL
											// is recorded as Target_Executed_URL and loaded; an
											// empty URL is still recorded but starts no
											// navigation.
											string filter_url_n_ = captureModel.BIO_INFOs[0].ScreenShotReportURL;
											captureModel.Target_Executed_URL = filter_url_n_;
											if (!string.IsNullOrEmpty(filter_url_n_))
											{
												CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
												CefApp.cefBrowser.Address = filter_url_n_;
											}
										}
									}
									else
									{
										((TargetBIReportModel)captureModel).TargetFilterCollection_n.Clear();
										DispatcherHelper.DoEvents();
										CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
										CefApp.cefBrowser.Address = base.ExecutedStringUrl;
									}
								}
								else
								{
									// Dialog cancelled: no filters change and no page loads.
									window_object.Cursor = original_cursor;
								}
							}
							else
							{
								// Continues exactly as after an accepted dialog on a loaded page.
								SaveAndBindReportFilters("target");
								captureModel.Target_images.Add(string.Empty);
								CaptureTargetSreenshot(category);
							}
						}
						else
						{
							string filter_url = captureModel.BIO_INFOs[0].ScreenShotReportURL;
							captureModel.Target_Executed_URL = filter_url;
							if (!string.IsNullOrEmpty(filter_url))
							{
								CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
								CefApp.cefBrowser.Address = filter_url;
							}
						}
					}
					else if (string.IsNullOrEmpty(captureModel.Target_Executed_URL))
					{
						// Before the page has loaded, the first BIO_INFO's URL is used only when
						// no Target_Executed_URL was recorded yet; otherwise the model's own
						// ScreenShotReportURL is tried.
						string filter_url2 = captureModel.BIO_INFOs[0].ScreenShotReportURL;
						captureModel.Target_Executed_URL = filter_url2;
						if (!string.IsNullOrEmpty(filter_url2))
						{
							CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
							CefApp.cefBrowser.Address = filter_url2;
						}
					}
					else if (!string.IsNullOrEmpty(((TargetBIReportModel)captureModel).ScreenShotReportURL))
					{
						// When this URL is empty too, the call ends without loading anything and
						// with ClientWindow_Navigated left cleared.
						string filter_url3 = ((TargetBIReportModel)captureModel).ScreenShotReportURL;
						captureModel.Target_Executed_URL = filter_url3;
						if (!string.IsNullOrEmpty(filter_url3))
						{
							CefApp.cefBrowser.ClientWindow_Navigated = CaptureTargetSreenshot;
							CefApp.cefBrowser.Address = filter_url3;
						}
					}
				}
			}
		}
	}
}
