/*
 * Starts benchmark creation for dashboards in the BI regression view model, for both
 * prompt/dashboard benchmarks and selector benchmarks. Each public entry point follows the same
 * sequence: show the busy indicator, apply culture settings, then check the BI session with the
 * service context for the model's BI software type. For OBIEE it also refreshes the user cookie,
 * then marks the model as in progress before handing off to the model's own benchmark or
 * extraction methods. Every method is async void, so callers cannot await them, and errors are
 * caught and logged inside. The finally blocks clear the busy indicator and raise a change
 * notification for DashboardCollection.
 */
#region Using Directives

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO.Packaging;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.InteropServices.ComTypes;

#endregion Using Directives

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
	{
		#region Fields

		#endregion Fields

		/// <summary>
		/// Entry point for the selectors action. A full re-creation runs only when the model's
		/// selector result reads exactly "Create". In every case except an early return, the method
		/// ends by showing the selector data through ViewSelectorsData.
		/// </summary>
		public async void CreateSelectors(object item)
		{
			try
			{
				this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");

				DashboardModel model = item as DashboardModel;
				if (model == null)
					return;

				if (model.Selectors_benchmarkResult == "Create")
				{
					ConfigurationHelper.SetCultureSettings();

					this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

					// Starts as true, so a software type not listed below skips the connection
					// check and still proceeds.
					bool session = true;
					if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						session = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
					else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
						session = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
					else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
						session = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>(){model.BIModel});
					else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
						session = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
					else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
						session = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
					else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
						session = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });

					// A failed session check returns before ViewSelectorsData runs, but the
					// finally block still clears the busy indicator.
					if (session)
					{
						if (model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
							await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.BIModel }, this.Settings.TimeOut);
						this.Is_BusyModel.SetBusyIndicator(true, "Creating ...");
						model.IsDirty = true;
						model.Selectors_benchmarkResult = "Waiting....";
						// Concatenating with an empty string turns a null message into an empty
						// string.
						model.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217") + "";
						// Clearing the stored client state forces CreateSelectorsBenchmark to
						// rebuild it through DashboardClientXML for OBIEE instead of reusing stale
						// state.
						model.ClientStateXML = string.Empty;
						// CreateSelectorsBenchmark contains no await, so it runs to completion
						// before this call returns. The selectors are therefore extracted before
						// ViewSelectorsData reads them.
						CreateSelectorsBenchmark(model);
					}
					else
						return;
					
				}
				ViewSelectorsData(model);
			}			
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator(false);
			}
		}

		/// <summary>
		/// Creates a dashboard/prompt benchmark for a model that is already known. The model's
		/// prompt status is left as Waiting while the overall status is Creating.
		/// </summary>
		public async void CreateDashboardBenchmark(DashboardModel model)
		{
			this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
			ConfigurationHelper.SetCultureSettings();
			try
			{
				ConfigurationHelper.SetCultureSettings();
				this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
				bool session = true;
				// As in CreateSelectors, the session flag stays true for software types without a
				// check here.
				if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
					session = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					session = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
					session = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
					session = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
					session = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					session = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });

				// When the session check fails, nothing on the model changes, and the finally
				// block only refreshes the collection and clears the busy indicator.
				if (session)
				{
					if (model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.BIModel }, this.Settings.TimeOut);
					this.Is_BusyModel.SetBusyIndicator(true, "Creating ...");
					model.Settings = this.Settings;
					model.final_status = EStatus.Creating;
					model.Prompt_benchmark_status = EStatus.Waiting;
					model.IsDirty = true;
					model.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217") + "";
					model.Prompt_BenchmarkResult = "Creating....";

					// Only_Dashboard takes precedence over Only_Prompts. If both are true the run
					// type is OnlyDashboard, and if neither is true it is Default.
					if (Settings.Only_Dashboard == true)
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
					else if (Settings.Only_Prompts == true)
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
					else
						model.DashboardBenchmarkType = DashBoardRunTypes.Default;

					// The benchmark runs on the model itself. ReloadBenchmarkFinalStatus is called
					// only after this returns.
					model.DashboardPrompts_Benchmark();

					ReloadBenchmarkFinalStatus(model);
				}
			}
			catch (Exception ex)
			{
				model.Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + ex.Message;
				Logger4Net.WriteException(ex);
				// Any exception raised after the model is resolved marks it CREATE_ERROR, and the
				// looked-up message plus the exception text are appended to its Messages.
				model.final_status = EStatus.CREATE_ERROR;
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
				});
			}
			finally
			{
				// Raised on success, failure or a failed session check, so the bound dashboard
				// list re-reads the model's changed status fields.
				OnPropertyChanged(() => DashboardCollection);
				Is_BusyModel.SetBusyIndicator(false);
			}
		}

		/// <summary>
		/// Extracts selectors for a single model, with no session check of its own. It relies on
		/// the caller to have checked the connection. OBIEE and MicroStrategy are the only branches
		/// that extract anything; for any other type the model is just marked dirty.
		/// </summary>
		public async void CreateSelectorsBenchmark(DashboardModel model)
		{
			this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
			ConfigurationHelper.SetCultureSettings();
			model.Settings = this.Settings;
			model.Selectors_benchmarkResult = "Creating....";
			model.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217") + "";
			try
			{
				if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
				{
					// Client state is built only when it is missing, so a value already stored on
					// the model is reused.
					if (string.IsNullOrEmpty(model.ClientStateXML))
					{
						try
						{
							model.ClientStateXML = model.DashboardClientXML();
						}
						catch (Exception ex)
						{
							// A failure while building client state is logged and swallowed, so
							// ExtractSelectors still runs with whatever ClientStateXML holds.
							Logger4Net.WriteException(ex);
						}
						finally
						{
							OnPropertyChanged(() => DashboardCollection);
						}
					}
					model.ExtractSelectors();
				}
				else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
				{
					model.ExtractMicroSelectors();
				}
				model.IsDirty = true;
			}
			catch (Exception ex)
			{
				model.Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + ex.Message;
				Logger4Net.WriteException(ex);
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
				});
			}
			finally
			{
				// This clears the busy indicator even when the method is called from
				// CreateSelectors, whose own finally clears it again afterwards.
				OnPropertyChanged(() => DashboardCollection);
				Is_BusyModel.SetBusyIndicator(false);
			}
		}

		/// <summary>
		/// Entry point for creating a dashboard benchmark from a bound item. It mirrors
		/// CreateDashboardBenchmark, except that the prompt status is set to Creating rather than
		/// Waiting.
		/// </summary>
		public async void CreateBenchmark(object item)
		{
			// A null item returns before the busy indicator is shown. An item that is not a
			// DashboardModel returns inside the try block, so the finally still runs.
			if (item == null)
				return;
			DashboardModel model = item as DashboardModel;
			try
			{

				if (model == null)
					return;
				ConfigurationHelper.SetCultureSettings();
				this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
				bool session = true;
				if (model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
					session = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					session = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
					session = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
					session = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
					session = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });
				else if (model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					session = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { model.BIModel });

				if (session)
				{
					if (model != null && model.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
						await Cookie_Container.CreateUsersCookie(new List<BIModel>() { model.BIModel }, this.Settings.TimeOut);
					this.Is_BusyModel.SetBusyIndicator(true, "Creating ...");
					model.Settings = this.Settings;
					model.final_status = EStatus.Creating;
					// Unlike CreateDashboardBenchmark, the prompt status starts as Creating here.
					model.Prompt_benchmark_status = EStatus.Creating;
					model.IsDirty = true;
					model.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217") + "";
					model.Prompt_BenchmarkResult = "Creating....";

					// Same precedence as above: Only_Dashboard wins over Only_Prompts, and
					// anything else falls back to Default.
					if (Settings.Only_Dashboard == true)
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyDashboard;
					else if (Settings.Only_Prompts == true)
						model.DashboardBenchmarkType = DashBoardRunTypes.OnlyPrompts;
					else
						model.DashboardBenchmarkType = DashBoardRunTypes.Default;

					model.DashboardPrompts_Benchmark();

					ReloadBenchmarkFinalStatus(model);
				}
				
			}
			catch (Exception ex)
			{
				model.Messages += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + ex.Message;
				Logger4Net.WriteException(ex);
				// Failure marks the whole model CREATE_ERROR, while the prompt status keeps
				// whatever was last assigned.
				model.final_status = EStatus.CREATE_ERROR;
				ApplicationDispatcher.Instance.Dispatch(() =>
				{
				});
			}
			finally
			{
				OnPropertyChanged(() => DashboardCollection);
				Is_BusyModel.SetBusyIndicator(false);
			}
		}
	}
}
