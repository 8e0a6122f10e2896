/*
 * Builds test cases from a BI model and then captures, evaluates and times each one in turn.
 * Capture and data evaluation run through the model's own methods. The results are added to the
 * test case collection, and the test plan is saved at the end. A failure inside one item is caught
 * and recorded on that item, so the loop goes on to the next case. A failure outside the loop is
 * logged and shown in an exception window. The busy indicator is cleared in every case by the
 * outer finally.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Security;
using Telerik.Windows.Documents.Spreadsheet;
using Selvivik.CommonControls;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public async void CreateTestCases(object param)
		{
			try
			{
				Logger4Net.Write(LogLevel.Debug, "Capture Clicked.");
                // The exception detail list is replaced on the dispatcher before any capture
                // starts, so details left from an earlier click do not remain.
                ApplicationDispatcher.Instance.Dispatch(delegate 
				{
					ExceptionDetailCollection = new ObservableCollection<ReportRunDetail>();
					OnPropertyChanged(() => ExceptionDetailCollection);

                });

				int compareRowsCount = this.Settings.CompareRowsCount;
				// A zero or negative setting falls back to the MaxRowsCount config value; if that
				// value does not parse, TryParse leaves the count at 0.
				if (compareRowsCount <= 0)
					int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out compareRowsCount);

				if (param is BIModel)
				{
					bool result = false;

					var model = (BIModel)param;
					Logger4Net.Write(LogLevel.Debug, "Entry Creating testcases.");
					// Test case generation from the model runs on a worker task, so the awaiting
					// caller is not blocked while it walks the model.
					ReportModelCollection collection = await Task.Run(async() => await TestCaseFactory.Instance.GetTestCasesRecursively(model));
					ReportModelCollection _collection = collection;
					Logger4Net.Write(LogLevel.Debug, "Exit Creating TestCases.");
					foreach (var item in _collection)
					{
						try
						{
							item.final_status = EStatus.Running;
							if(item.ModelType == BIModelType.CrystalReport)
							{
								Logger4Net.Write(LogLevel.Debug, "ENtry Fetching worksheets.");
	                            await Task.Run(() => item.FetchCrystalReportParameters());
								// For formats other than PDF, progress starts at "(0 / n)" with n
								// the sheet count, and each sheet is prepared before capture.
								if (!item.SelectedFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
								{
									item.ProgressMessage = string.Format("(0 / {0})", item.SheetModelCollection.Count);
									item.SheetModelCollection.ToList().ForEach(PrepareSheetForCapture);
								}
								Logger4Net.Write(LogLevel.Debug, "Exit Fetching worksheets.");
								item.LoadWorksheetList();
	                        }

							else if(item.ModelType == BIModelType.Tableau)
							{
								bool IAGetAllFilters = false;
								Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"].ToString(), out IAGetAllFilters);
								// When GetAllFiltersForWorksheetOnCapture parses as true, the
								// worksheet list is loaded on the dispatcher and errors from it
								// are swallowed; otherwise it is loaded directly on this path.
								if (IAGetAllFilters)
								{
									try
									{
										ApplicationDispatcher.Instance.Dispatch(() => {
		                                    try
		                                    {
												item.LoadWorksheetList();
												
		                                    }
		                                    catch { }
		                                });
									}
									catch { }
								}
								else item.LoadWorksheetList();
							}
							// With GlobalFilters on, only the first worksheet stays selected;
							// otherwise all are selected. For example, with three worksheets and
							// GlobalFilters on, only index 0 ends up selected.
							if(item.Properties.WorksheetsList.Count() > 0)
							{
								item.Properties.WorksheetsList.ToList().ForEach(o =>o.Selected = false);
								if(this.Settings.GlobalFilters)
									item.Properties.WorksheetsList[0].Selected = true;
								else item.Properties.WorksheetsList.ToList().ForEach(o => o.Selected = true);
							}
							
							item.CreateParameterCollection();
							item.PostCallBack = new Common.DelegateFactory.PostMessageDelegate(item.PostMessage);
	                        bool EvaluateGDVSExcel = true;
							bool CreateGDVSFile = true;
							// PDF output turns off both parallel sheet capture and CSV creation,
							// which later sends the item down the PDF download branch.
							if (item.SelectedFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
							{
								EvaluateGDVSExcel = false;
								CreateGDVSFile = false;
							}

							item.BenchmarkStartTime = DateTime.Now;
							
	                        // The capture returns a pair: Item1 tells whether it succeeded, and
	                        // Item2 holds the captured filter names that are passed on to
	                        // Read_Capture_Response.
	                        var capture_result = await CaptureTableau_Marks_Filters(item, parallel_sheet_capture: CreateGDVSFile, validate_gdvs: true, create_gdvs: true, create_csv: EvaluateGDVSExcel, GetFilters_for_CurruntWorkbookOnly: Settings.GetFilters, GetAppliedfiltersOnly: Settings.GetAppliedfiltersOnly);
							// result is overwritten for each item, so the save after the loop
							// depends on the latest item whose capture call returned.
							result = capture_result.Item1;

	                        if (capture_result.Item1)
							{
								this.AddToTestCaseCollection(new ReportModelCollection(item));
								var sheetName = GetSheetName(item);
								Read_Capture_Response(item, parallel_sheet_capture: CreateGDVSFile, validate_gdvs: true, create_gdvs: true, dictCapturedFilterNames: capture_result.Item2, SelectedBrowser: item.BIModel.SelectedBrowser, CapturedSheetName: sheetName);
								if (item.ModelType == BIModelType.Tableau)
									item.CreateRunSettings();
								if (EvaluateGDVSExcel)
								{
	                                
									item.BenchmarkEndTime = DateTime.Now;
									// Each sheet in DATA format gets its run settings before its
									// data is processed; afterwards its final status is taken from
									// its Access value.
									foreach (ReportModel worksheets in item.SheetModelCollection)
	                                {
	                                    if(worksheets.SelectedFormat.ToUpper().Equals("DATA"))
	                                        worksheets.CreateRunSettings();
	                                    item.ProcessReportData(worksheets);
	                                   worksheets.final_status = worksheets.Access;
									}
									
									Is_BusyModel.SetBusyIndicator(true, "Evaluating data ...");
									item.EvaluateCsvData();

								}
								else
								{
	                                
								    // PDF path: the Tableau URL is downloaded on a worker task,
								    // then the PDF and Excel data are evaluated, and only then is
								    // the end time stamped.
								    var tableauPdfUrl = item.GetTableauUrl(item.BIModel);
								    Is_BusyModel.SetBusyIndicator(true, "Downloading data ...");
								
								    await Task.Run(() => DownloadTableauPdf(tableauPdfUrl, Is_BusyModel));

	                                Is_BusyModel.SetBusyIndicator(true, "Evaluating data ...");
									item.EvaluatePdfAndExcelData();
									item.BenchmarkEndTime = DateTime.Now;
	                                
	                            }
								this.ReloadBenchmarkFinalStatus(item);
							}
							else
							{
								// A failed capture still stamps an end time, so the duration
								// calculation below has both timestamps to work with.
								item.BenchmarkEndTime = DateTime.Now;
							}
							if (_window != null)
							{
								this._window.PreviewClosed += delegate
								{
								};
							}
						}
						catch (Exception c)
						{
							// Any error for this item is recorded on the item itself, and the loop
							// moves on to the next test case.
							item.BenchmarkEndTime = DateTime.Now;
							item.final_status = EStatus.Error;
							item.Message = c.Message;
						}
						finally
						{
							bool TryToCloseBrowserOnCaptureCompletion = false;

							// The browser is closed and released only when
							// CloseBrowserAfterCapture parses as true. The reference is then
							// cleared so the same control is not closed twice.
							Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out TryToCloseBrowserOnCaptureCompletion);


							if (TryToCloseBrowserOnCaptureCompletion)
							{
								if (item.BrowserControl != null)
								{
									((dynamic)item.BrowserControl).Close();
									((dynamic)item.BrowserControl).Dispose();
									item.BrowserControl = null;
								}
							}
						}

						if (item.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
						{
							TimeSpan durationToExclude = item.tableauDurationToExclude;
							// The duration is taken as the gap between the run time and the
							// excluded time. For example, a 50 s run with 20 s excluded gives
							// 30.00, and a 15 s run with 20 s excluded gives 5.00.
							TimeSpan runDuration = item.BenchmarkEndTime.Value - item.BenchmarkStartTime.Value;
							if (runDuration > durationToExclude)
								item.BenchmarkRunDuration = runDuration.Subtract(durationToExclude).TotalSeconds;
							else
								item.BenchmarkRunDuration = durationToExclude.Subtract(runDuration).TotalSeconds;
							item.BenchmarkRunDuration = Math.Round(item.BenchmarkRunDuration, 2);
							OnPropertyChanged(() => item.BenchmarkRunDuration);
						}

					}

					if (result)
					{
						// The plan is flagged as having unsaved data before it is saved on a
						// worker task.
						this.TestPlan.Has_UnsavedData = true;
						await Task.Run(async() => 
                            await this.SettingsModel.TestModel.data_model_base.Save(this.TestPlan, true, true, true, true, true, mark_testplan_as_modified: false, null, false, false));
					}
					
				}
			}
            catch (Exception ex)
            {
            	Logger4Net.WriteException(ex);
            	ApplicationDispatcher.Instance.Dispatch(delegate
            	{
            		string exceptionDetails = TestCaseConstants.GetExceptionDetails(ex);
            		ExceptionWindow exceptionWindow = new ExceptionWindow();
            		// Single line breaks in the exception details are doubled, so each line stands
            		// apart in the window text.
            		exceptionWindow.ExceptionTb.Text = ((exceptionDetails == null) ? null : exceptionDetails.Replace("\n", "\n\n"));
            		exceptionWindow.Show();
            	});
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
         }

    }
}
