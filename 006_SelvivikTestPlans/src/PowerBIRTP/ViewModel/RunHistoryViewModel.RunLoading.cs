/*
 * Loads a test plan's run history into this view model and opens the comparison results of a
 * single run. LoadData finds the chosen run by Id and loads its test cases, first loading stress
 * figures off the UI thread for stress runs. It then resets the status filters and selects the
 * first result. InitializeRunHistory and LoadRunHistories both load the history and then expand
 * and select the first entry of the selected run; InitializeRunHistory first reads the plan,
 * connection and settings from the current step. Run_History_Data_Load_ opens a result grid dialog
 * for report runs, or writes PDFs and starts an external compare tool for query and native runs.
 * Each method turns the busy indicator and busy cursor on first and turns them off in its finally
 * block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
	public partial class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// The run is looked up by Id in ReportsRunHistoryCollection rather than used directly. If
		/// no entry matches, nothing is loaded, but the finally block still clears the busy state.
		/// </summary>
		private async Task LoadData(PBITestCaseRunHistory Sel_runHistory)
		{
			BusyModel.SetBusyIndicator(true, "Loading ...");
			// Stays true for the whole load and is reset only in the finally block, so it also
			// covers a failed load.
			this.BusyModel.IsStillLoadingData = true;

			var plan = this.Test_Plan;

			var args = new CommonEventArgs();
			args.Data = this.Test_Plan;
			args.IsBusy = true;

			// Paired with the busy-cursor event with IsBusy = false in the finally block; both
			// carry the same Test_Plan as sender and data.
			EventsHandler.RaiseOnBusyCursorChanged(plan, args);

			try
			{
				// Culture settings are applied before any run data is read or parsed.
				ConfigurationHelper.SetCultureSettings();
				Logger4Net.Write(LogLevel.Error, "Report Load Run History.");
				PBITestCaseRunHistory runHistory = null;
				// FirstOrDefault gives null when no run has the selected Id, which skips all of
				// the loading below.
				runHistory = ReportsRunHistoryCollection.Where(r => r.Id == Sel_runHistory.Id).FirstOrDefault();
				if (runHistory != null)
				{
					// A stress run's figures per report are loaded off the UI thread; every run's
					// report, page and visual results are the rows its report runs saved.
					if (Test_Plan.IsStressRun)
					{
						await Task.Run(() => { DBHelper.LoadRunTestCases_Stress(BIModel, runHistory); });
						// Raises a change notification after the stress figures are loaded, so
						// bindings on SelectedRunHistory read them again.
						OnPropertyChanged(() => SelectedRunHistory);
					}
					// Runs for stress and non-stress runs alike, after the stress load has
					// finished.
					DBHelper.LoadRunTestCases(BIModel, runHistory);
					if (runHistory != null)
					{
						// The status filters go back to "all", so the newly loaded collection is
						// shown without filtering.
						this.Is_All_Checked = true;
						this.Is_Pass_Checked = false;
						this.Is_Fail_Checked = false;
						this.Is_Warning_Checked = false;
						this.Is_Error_Checked = false;
						this.Is_Running_Checked = false;

						// Wraps runHistory.Collection in a new model collection for the grid,
						// replacing the previous History_collection.
						History_collection = new PBITestCaseRunModelCollection(runHistory.Collection);
						// The run's reports are shown first.
						Change_Grid_Selection(History_collection.FirstOrDefault());
						TabSelectedIndex = 0;
					}
				}
				if (Test_Plan.IsStressRun)
				{
					// Runs whenever the plan is a stress run, even if no matching run was found
					// above.
					ApplicationDispatcher.Instance.Dispatch(() => { UpdateStressIndicator(); });
				}
			}
			catch (System.Exception ex)
			{
				// The exception is logged through the dispatcher and not rethrown, so the awaiting
				// caller sees the task complete normally.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					Logger4Net.WriteException(ex);
				});
			}
			finally
			{
				this.BusyModel.IsStillLoadingData = false;
				BusyModel.SetBusyIndicator(false);

				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}

		/// <summary>
		/// This is async void, so every exception has to be handled here. The catch block logs it
		/// and the finally block always clears the busy state.
		/// </summary>
		private async void InitializeRunHistory()
		{
			try
			{
				// Subscribes to plan-close events before any loading starts, so the handler is
				// attached even when the early return below is taken.
				EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
				BusyModel.SetBusyIndicator(true, "Loading ...");

				var plan = this.Test_Plan;

				var args = new CommonEventArgs();
				args.Data = this.Test_Plan;
				args.IsBusy = true;

				EventsHandler.RaiseOnBusyCursorChanged(plan, args);

				int saveTimer = 0;
				int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out saveTimer);

				// Without a step or its parameters there is nothing to load. Returning here still
				// runs the finally block, so the busy indicator is cleared.
				if (CurrentStep == null || CurrentStep.Parameters == null)
				{
					return;
				}

				// The as casts give null if a parameter holds another type. A null Test_Plan then
				// throws on the next line and the catch block logs it.
				Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
				BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection) as BIModel;
				Settings.LoadSettings(Test_Plan.Settings.ToString());

				// Awaited on the calling context, so the selection below runs only after the
				// history is loaded.
				await LoadRunHistory();

				if (this.SelectedRunHistory != null && this.SelectedRunHistory.Collection.Count > 0)
				{
					Change_Grid_Selection(this.SelectedRunHistory.Collection[0]);
					this.SelectedRunHistory.Collection[0].IsExpanded = true;
					this.SelectedRunHistory.Collection[0].IsSelected = true;
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				BusyModel.SetBusyIndicator(false);

				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}

		/// <summary>
		/// Performs the same load as InitializeRunHistory but runs LoadRunHistory on the thread
		/// pool. The grid selection is then applied through the dispatcher.
		/// </summary>
		private async void LoadRunHistories()
		{
			try
			{
				BusyModel.SetBusyIndicator(true, "Loading ...");

				var plan = this.Test_Plan;

				var args = new CommonEventArgs();
				args.Data = this.Test_Plan;
				args.IsBusy = true;

				EventsHandler.RaiseOnBusyCursorChanged(plan, args);

				// Task.Run unwraps the async lambda, so this await waits for LoadRunHistory itself
				// to finish, not just for it to start.
				await Task.Run(async () =>
				{
					await LoadRunHistory();
				});

				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					if (this.SelectedRunHistory != null)
					{
						if (this.SelectedRunHistory.Collection.Count > 0)
						{
							Change_Grid_Selection(this.SelectedRunHistory.Collection[0]);
							this.SelectedRunHistory.Collection[0].IsExpanded = true;
							this.SelectedRunHistory.Collection[0].IsSelected = true;
						}
					}
				});
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				BusyModel.SetBusyIndicator(false);

				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}

		/// <summary>
		/// Items that are not a PBITestCaseBaseRunModel do nothing except toggle the busy state.
		/// </summary>
		public async void Run_History_Data_Load_(object item)
		{
			try
			{
				BusyModel.SetBusyIndicator(true, "Loading ...");

				var plan = this.Test_Plan;

				var args = new CommonEventArgs();
				args.Data = this.Test_Plan;
				args.IsBusy = true;

				EventsHandler.RaiseOnBusyCursorChanged(plan, args);

				PBITestCaseBaseRunModel run = item as PBITestCaseBaseRunModel;
				if (run != null)
				{
					if (run.ModelType.Equals(BIModelType.Report))
					{
						RadWindow window = new RadWindow();
						window.Header = "Results";
						window.Height = 700;
						window.Width = 900;
						window.Owner = Application.Current.MainWindow;
						window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						window.ResizeMode = ResizeMode.CanResize;
						// A sum of zero across all six counts means the run has no stored
						// comparison yet. For example, with every count at 0 and TcRunId 0, the
						// data is compared and inserted with SaveTestCaseRun. With a non-zero
						// TcRunId, the existing row is updated instead.
						if (run.KEY_DATA_DIFF_Count + run.MATCHED_VAL_Count + run.ONLY_IN_SRC_Count + run.ONLY_IN_TGT_Count + run.DUPLICATE_SOURCE_CNT + run.DUPLICATE_TARGET_CNT == 0)
						{
							run.CompareReportData();
							if (run.TcRunId == 0)
								DBHelper.SaveTestCaseRun(run, run.Model.BIModel, Test_Plan);
							else
								DBHelper.UpdateTestCaseRun(run, run.Model.BIModel, Test_Plan);
						}
						RunResultView run_history_View = new RunResultView(run, Test_Plan);
						run_history_View.HorizontalAlignment = HorizontalAlignment.Stretch;
						run_history_View.VerticalAlignment = VerticalAlignment.Stretch;
						window.Content = run_history_View;
						// ShowDialog blocks until the results window is closed, and only then does
						// the finally block clear the busy state.
						window.ShowDialog();
					}
					else if (run.ModelType.Equals(BIModelType.DIRECTQUERY) || run.ModelType.Equals(BIModelType.POWERBITONATIVE) || run.ModelType.Equals(BIModelType.PURENATIVE))
					{
						string path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "diffpdf.exe");
						// Both compare modes need diffpdf.exe to be present; if it is missing,
						// only an error is logged.
						if (File.Exists(path))
						{
							// An empty path from CreatePdfFile means that side's PDF could not be
							// written. The matching message is logged and no viewer opens.
							string benchmarkfile = run.CreatePdfFile(run.BenchmarkData);
							string targetfile = run.CreatePdfFile(run.TargetData);
							string errormsg = String.Empty;
							if (string.IsNullOrEmpty(benchmarkfile))
							{
								errormsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV223").ToString();
								Logger4Net.Write(LogLevel.Error, errormsg);
							}
							else if (string.IsNullOrEmpty(targetfile))
							{
								errormsg = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV224").ToString();
								Logger4Net.Write(LogLevel.Error, errormsg);
							}
							else
							{
								string appCompareType = ConfigSharedData.Instance.ConfigSettings["DiffPDFApperanceString"].ToString();
								string textCompareType = ConfigSharedData.Instance.ConfigSettings["DiffPDFTextString"].ToString();
								string parentpath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "comparepdfcmd");
								string pathr = Path.Combine(parentpath, "comparepdfcmd.exe");
								string reportcomparepath = Path.Combine(ConfigurationHelper.AppDirectory, @"Report");
								// A new GUID folder is used for each compare, so the output PDFs
								// listed afterwards belong only to this comparison.
								string loadreportPath = Path.Combine(reportcomparepath, Guid.NewGuid().ToString());
								if (!Directory.Exists(loadreportPath))
								{
									Directory.CreateDirectory(loadreportPath);
								}
								// The Appearance setting selects the appearance compare string;
								// any other setting selects the text compare string.
								string compareType = (Settings.PdfCompare == EPDFCompare.Appearance) ? appCompareType : textCompareType;
								bool useDiffPdf = false;
								// If UseDiffPDF does not parse, useDiffPdf stays false and the
								// built-in viewer path below is taken.
								bool.TryParse(ConfigSharedData.Instance.ConfigSettings["UseDiffPDF"].ToString(), out useDiffPdf);
								if (useDiffPdf)
								{
									await Task.Run(() =>
									{
										ProcessStartInfo info = new ProcessStartInfo();
										info.WorkingDirectory = ConfigurationHelper.ExecutingDirectory;
										info.FileName = pathr;
										// Produces "\"<path>\" -c <type> \"<benchmark>\"
										// \"<target>\"", passing diffpdf.exe's path to
										// comparepdfcmd.exe.
										info.Arguments = "\"" + path + "\" -c " + compareType + " \"" + benchmarkfile + "\" \"" + targetfile + "\"";
										using (var process = new Process { StartInfo = info })
										{
											// The process is started and not waited on. Disposing
											// the Process object releases only its handle, so the
											// tool keeps running.
											process.Start();
										}
									});
								}
								else
								{
									string diffPdfOpacity = ConfigSharedData.Instance.ConfigSettings["DiffPdfOpacity"].ToString();
									double diffPdfOpacityNum = Convert.ToDouble(diffPdfOpacity);
									string diffPdfDPI = ConfigSharedData.Instance.ConfigSettings["DiffPdfDPI"].ToString();
									double diffPdfDPINum = Convert.ToDouble(diffPdfDPI);
									string diffPdfColor = ConfigSharedData.Instance.ConfigSettings["DiffPdfColor"].ToString();
									string ComparePdfCMDviewport = ConfigSharedData.Instance.ConfigSettings["ComparePdfCMDviewport"].ToString();
									// Builds, for example, "-c <type>  -opacity  0.5 -dpi 150
									// -viewport <v> -color <c> -s \"<folder>\"" followed by the
									// quoted benchmark and target paths.
									var argument1 = string.Format("{0} \"{1}\" \"{2}\"", "-c " + compareType + "  -opacity  " + diffPdfOpacityNum + " -dpi " + diffPdfDPINum + " -viewport " + ComparePdfCMDviewport + " -color " + diffPdfColor + " -s \"" + loadreportPath + "\" ", benchmarkfile, targetfile);
									await Task.Run(() =>
									{
										ProcessStartInfo info = new ProcessStartInfo();
										info.WorkingDirectory = parentpath;
										info.FileName = pathr;
										info.Arguments = argument1;
										using (var process = new Process { StartInfo = info })
										{
											process.Start();
											process.WaitForExit();
										}
									});
									// The compare process is waited on before this listing; when
									// no PDFs are found, no viewer opens.
									var Loadsummaryinfo = new DirectoryInfo(loadreportPath).GetFiles("*.pdf");
									if (Loadsummaryinfo.Count() > 0)
									{
										// Takes the first listed PDFs whose full paths contain
										// "New" and "Old". If either is missing, FullName is read
										// from null and the resulting exception goes to the catch
										// below.
										var NewReport = Loadsummaryinfo.Where(x => x.FullName.Contains("New")).FirstOrDefault().FullName;
										var OldReport = Loadsummaryinfo.Where(x => x.FullName.Contains("Old")).FirstOrDefault().FullName;

										// The "New" file is passed first and the "Old" file
										// second; the labels set below name side A as the
										// benchmark and side B as the run.
										DiffPDFViwer_zoom diffpdf = new DiffPDFViwer_zoom(NewReport, OldReport, Settings.PdfCompare.ToString());
										diffpdf.Src_Path = benchmarkfile;
										diffpdf.Trg_Path = targetfile;
										RadWindow window = new RadWindow();
										diffpdf.Report_A = "Benchmark Result";
										diffpdf.Report_B = "Run Result";
										window.Header = "PDF Differences";
										window.Height = 700;
										window.Width = 1200;
										window.Owner = Application.Current.MainWindow;
										window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
										window.ResizeMode = ResizeMode.CanResize;
										window.Content = diffpdf;
										window.ShowDialog();
									}
								}
							}
						}
						else
						{
							Logger4Net.Write(LogLevel.Error, "Diffpdf file is missing");
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged through the dispatcher and not rethrown, since no caller
				// can observe an async void failure.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					Logger4Net.WriteException(ex);
				});
			}
			finally
			{
				// The busy indicator is cleared through the dispatcher, while the busy-cursor
				// event is raised directly on the current thread.
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
					BusyModel.SetBusyIndicator(false);
				});

				EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
				{
					Data = Test_Plan,
					IsBusy = false
				});
			}
		}
	}
}
